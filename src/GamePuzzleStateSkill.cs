/*
 * An abstract base that exposes State as a PuzzleStateSkill, which is null when State is null or
 * of another type.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleCombat;


public abstract class GamePuzzleStateSkill : GamePuzzleState
{

    public PuzzleStateSkill SkillState
    {
        get
        {
            return this.State as PuzzleStateSkill;
        }
    }
}
