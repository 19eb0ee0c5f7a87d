/*
 * State that runs the owner's laser update once on entry and then returns to Idle.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateLaser : PuzzleSceneState
{
    public PuzzleSceneStateLaser(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.Laser);
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        mOwner.UpdateLaser();
    }

    //Reason
    public override void Reason(IFSMHost host)
    {
        // Unconditional, so the state ends at its first reason check.
        mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Idle)), null);
    }
}
