/*
 * End-of-turn state: on entry it resets the owner's triggers, runs end-turn logic and moves
 * straight on to Expanding.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateEndTurn : PuzzleSceneState
{
    public PuzzleSceneStateEndTurn(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.EndTurn);
    }

    /// <summary>
    /// Left empty because the transition already happens on entry.
    /// </summary>
    public override void Reason(IFSMHost host)
    {
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        base.DoBeforeEntering(host);
        mOwner.ResetTriggers();
        mOwner.OnEndTurn();
        mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Expanding)), null);
    }
}
