/*
 * State that runs the mole and elephant updates on entry, then returns to Idle.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateMoleShow : PuzzleSceneState
{
    public PuzzleSceneStateMoleShow(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.MoleShow);
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        mOwner.UpdateMole();
        mOwner.UpdateElephant();
    }

    //Reason
    public override void Reason(IFSMHost host)
    {
        // No condition is checked, so both updates happen once per visit.
        mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Idle)), null);
    }
}
