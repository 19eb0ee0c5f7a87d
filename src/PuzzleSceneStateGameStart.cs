/*
 * Opening state that waits for all blocks to be idle before allowing input.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateGameStart : PuzzleSceneState
{
    public PuzzleSceneStateGameStart(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.GameStart);
    }

    //Reason
    public override void Reason(IFSMHost host)
    {
        // Polled on each reason call; the state stays put while this is false.
        if (mOwner.GameFrameInfo.AllBlocksIdle)
        {
            mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.InputAllow)), null);
        }
    }
}
