/*
 * Start-of-turn state that, on entry, resets the turn info, bumps the level's player round counter
 * and begins the new turn; it defines no transition itself.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSceneStateStartTurn : PuzzleSceneState
{
    public PuzzleSceneStateStartTurn(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.StartTurn);
    }

    //Entering
    public override void DoBeforeEntering(IFSMHost host)
    {
        base.DoBeforeEntering(host);

        GameTutorialMain.Instance.CheckIsDeleyDone(GameTutorialMain.ON_PUZZLE_START);

        mOwner.GameTurnInfo.Reset();
        GameMain.Instance.Level.PlayerRoundCounter++;
        mOwner.UpdateNewTurn();
    }
}
