/*
 * FSM state for the puzzle scene that applies belting on entry and then returns to Idle.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateBelting : PuzzleSceneState
{
    public PuzzleSceneStateBelting(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.Belting);
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        mOwner.UpdateBelting();
    }

    //Reason
    public override void Reason(IFSMHost host)
    {
        // Unconditional, so the state lasts only until its first reason check.
        mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Idle)), null);
    }
}
