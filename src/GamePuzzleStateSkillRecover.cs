/*
 * Adds nothing beyond the base per-frame death check.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public class GamePuzzleStateSkillRecover : GamePuzzleStateSkill
{
    protected override void Update()
    {
        base.Update();
    }
}
