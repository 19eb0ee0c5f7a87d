/*
 * Each frame, shows "Poi " plus the skill's remaining count, then runs the base death check.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public class GamePuzzleStateSkillPoison : GamePuzzleStateSkill
{
    protected override void Update()
    {
        UIUtility.SetText(transform, "Poi " + SkillState.Remaining().ToString());
        base.Update();
    }
}
