using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// The states of the board's turn machine.
/// </summary>
public enum E_PUZZLE_SCENE_STATE
{
    GameStart = 0,
    Idle = 1,
    StartTurn = 2,
    EndTurn = 3,
    Expanding = 4,
    Belting = 5,
    Laser = 6,
    MoleShow = 7,
    Locked = 8,
}

/// <summary>
/// The transitions of the board's turn machine; each one leads to one state from any state.
/// </summary>
public enum E_PUZZLE_SCENE_TRANSITION
{
    InputAllow = 0,
    Idle = 1,
    StartTurn = 2,
    EndTurn = 3,
    Expanding = 4,
    Belting = 5,
    Laser = 6,
    MoleShow = 7,
    Lock = 8,
    Unlock = 9,
    GameStart = 10,
}

/// <summary>
/// One state of the board's turn machine. Reason does nothing unless a state overrides it, so a
/// state without its own Reason is left only by a transition made from outside.
/// </summary>
public class PuzzleSceneState
{
    protected PuzzleSceneInstance mOwner;
    protected PuzzleSceneFSM mFSM;

    public PuzzleSceneState(PuzzleSceneInstance scene)
    {
        mOwner = scene;
        mFSM = scene.FSM;
    }

    public virtual int GetUniqueId()
    {
        return -1;
    }

    /// <summary>
    /// Entry work shared by the states that call it: the board is counted as busy until the next
    /// frame's settle check, so no state sequence runs on a stale idle flag.
    /// </summary>
    public virtual void DoBeforeEntering(IFSMHost host)
    {
        mOwner.GameFrameInfo.AllBlocksIdle = false;
    }

    public virtual void Reason(IFSMHost host)
    {
    }
}

/// <summary>
/// The turn machine of one board: states by id, a table from transition to state, the current
/// state, and a Reason pass per frame.
/// </summary>
public class PuzzleSceneFSM
{
    public enum StateUniqueId
    {
        GameStart = E_PUZZLE_SCENE_STATE.GameStart,
        Idle = E_PUZZLE_SCENE_STATE.Idle,
        StartTurn = E_PUZZLE_SCENE_STATE.StartTurn,
        EndTurn = E_PUZZLE_SCENE_STATE.EndTurn,
        Expanding = E_PUZZLE_SCENE_STATE.Expanding,
        Belting = E_PUZZLE_SCENE_STATE.Belting,
        Laser = E_PUZZLE_SCENE_STATE.Laser,
        MoleShow = E_PUZZLE_SCENE_STATE.MoleShow,
        Locked = E_PUZZLE_SCENE_STATE.Locked,
    }

    private IFSMHost mHost;
    private Dictionary<int, PuzzleSceneState> mStates = new Dictionary<int, PuzzleSceneState>();
    private Dictionary<int, int> mTransitions = new Dictionary<int, int>();
    private PuzzleSceneState mCurrent;

    public PuzzleSceneFSM(IFSMHost host)
    {
        mHost = host;
    }

    public void AddState(PuzzleSceneState state)
    {
        mStates[state.GetUniqueId()] = state;
    }

    public void AddTransition(E_PUZZLE_SCENE_TRANSITION transition, E_PUZZLE_SCENE_STATE state)
    {
        mTransitions[(int)transition] = (int)state;
    }

    /// <summary>
    /// The transition of that id, or -1 when no state is registered for it.
    /// </summary>
    public int GetTransition(int id)
    {
        return mTransitions.ContainsKey(id) ? id : -1;
    }

    /// <summary>
    /// Moves to the transition's state and runs its entry. The state is current before its entry
    /// runs, so an entry that moves on at once leaves the machine in the later state.
    /// </summary>
    public void PerformTransition(int transition, object param)
    {
        int stateId;
        if (!mTransitions.TryGetValue(transition, out stateId))
        {
            GameDebug.LogError("No state for transition " + transition);
            return;
        }
        mCurrent = mStates[stateId];
        mCurrent.DoBeforeEntering(mHost);
    }

    public bool IsInState(StateUniqueId id)
    {
        return mCurrent != null && mCurrent.GetUniqueId() == (int)id;
    }

    public void Update()
    {
        if (mCurrent != null)
        {
            mCurrent.Reason(mHost);
        }
    }
}

/// <summary>
/// The resting state between the steps of a turn. Once every piece has settled it runs the next
/// step: after a tap or an item pick the end of turn (spreading), then the belts, the lasers and
/// the moles where the board has them, then the start of the next turn, which opens input again.
/// </summary>
public class PuzzleSceneStateIdle : PuzzleSceneState
{
    enum Step
    {
        Input,
        Belting,
        Laser,
        MoleShow,
        StartTurn,
    }

    private Step mStep = Step.Input;

    public PuzzleSceneStateIdle(PuzzleSceneInstance scene) : base(scene) { }

    public override int GetUniqueId()
    {
        return (int)(E_PUZZLE_SCENE_STATE.Idle);
    }

    public override void Reason(IFSMHost host)
    {
        if (!mOwner.GameFrameInfo.AllBlocksIdle)
        {
            return;
        }
        switch (mStep)
        {
            case Step.Input:
                if (mOwner.PlayerClicked != PuzzleSceneInstance.PlayerClickType.None)
                {
                    mStep = Step.Belting;
                    mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.EndTurn)), null);
                }
                break;
            case Step.Belting:
                mStep = Step.Laser;
                if (mOwner.HaveBelts())
                {
                    mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Belting)), null);
                }
                break;
            case Step.Laser:
                mStep = Step.MoleShow;
                if (mOwner.HaveNodes(PuzzleNodeInstance.NodeType.Laser))
                {
                    mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.Laser)), null);
                }
                break;
            case Step.MoleShow:
                mStep = Step.StartTurn;
                if (mOwner.HaveNodes(PuzzleNodeInstance.NodeType.Mole) || mOwner.HaveNodes(PuzzleNodeInstance.NodeType.Elephant))
                {
                    mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.MoleShow)), null);
                }
                break;
            case Step.StartTurn:
                mStep = Step.Input;
                mFSM.PerformTransition(mFSM.GetTransition((int)(E_PUZZLE_SCENE_TRANSITION.StartTurn)), null);
                break;
        }
    }
}
