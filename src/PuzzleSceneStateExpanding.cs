/*
 * State that expands only when the turn info says the current blocks call for it, then returns to
 * Idle.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateExpanding : PuzzleSceneState
{
    public PuzzleSceneStateExpanding(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.Expanding);
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        base.DoBeforeEntering(host);

        //update expanding
        if(mOwner.GameTurnInfo.CheckExpanding(mOwner.PuzzleBlocks))
        {
            mOwner.UpdateExpanding();
        }
    }

    //Reason
    public override void Reason(IFSMHost host)
    {
        mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Idle)), null);
    }
}
