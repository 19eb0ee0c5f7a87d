using UnityEngine;
using CitrusFramework;

/// <summary>
/// The view state of one piece: Init runs the piece's own DoInit, Idle waits (and starts a drop
/// when the model gives the piece dropping targets), Dropping moves the piece block by block along
/// its targets, DroppingOut sends a popped piece to its counter and ends it. Locked is the id the
/// model reports for a piece it holds.
/// Leaving Idle tells the piece, which marks the board busy for this frame.
/// </summary>
public class GamePuzzleNodeFSM
{
    public enum StateUniqueId
    {
        None = -1,
        Init = 0,
        Idle = 1,
        Dropping = 2,
        DroppingOut = 3,
        Locked = 4,
    }

    private GamePuzzleNode mNode;
    private StateUniqueId mState = StateUniqueId.None;
    private bool mInitStarted = false;
    private bool mDropOutDonePending = false;

    public GamePuzzleNodeFSM(GamePuzzleNode node)
    {
        mNode = node;
        mState = StateUniqueId.Init;
    }

    public bool IsInState(StateUniqueId id)
    {
        return mState == id;
    }

    public void DoIdle()
    {
        ChangeState(StateUniqueId.Idle);
    }

    public void DoDropOut()
    {
        ChangeState(StateUniqueId.DroppingOut);
    }

    /// <summary>
    /// A killed machine stays in None and ignores every later request and update.
    /// </summary>
    public void Kill()
    {
        mState = StateUniqueId.None;
    }

    public void Update()
    {
        switch (mState)
        {
            case StateUniqueId.Init:
                UpdateInit();
                break;
            case StateUniqueId.Idle:
                if (mNode.NodeInstance != null && mNode.NodeInstance.DroppingTargets.Count > 0)
                {
                    ChangeState(StateUniqueId.Dropping);
                }
                break;
            case StateUniqueId.Dropping:
                UpdateDropping();
                break;
            case StateUniqueId.DroppingOut:
                if (mDropOutDonePending)
                {
                    mDropOutDonePending = false;
                    mNode.OnDropOutDone();
                }
                break;
        }
    }

    private void ChangeState(StateUniqueId next)
    {
        if (mState == StateUniqueId.None || mState == next)
        {
            return;
        }
        StateUniqueId last = mState;
        mState = next;
        if (last == StateUniqueId.Idle)
        {
            mNode.OnLeavingIdle();
        }
        switch (next)
        {
            case StateUniqueId.Dropping:
                EnterDropping();
                break;
            case StateUniqueId.DroppingOut:
                EnterDroppingOut();
                break;
        }
    }

    private void UpdateInit()
    {
        if (mInitStarted || mNode.NodeInstance == null)
        {
            return;
        }
        mInitStarted = true;
        mNode.DoInit(delegate
        {
            if (mState == StateUniqueId.Init)
            {
                ChangeState(StateUniqueId.Idle);
            }
        });
    }

    #region Dropping
    private void EnterDropping()
    {
        if (mNode.DroppingVelocity <= 0.0f)
        {
            mNode.DroppingVelocity = GameMain.Instance.NodeStartVel;
        }
        mNode.OnMoveStart();
    }

    /// <summary>
    /// Speeds up by NodeDropAcc up to NodeDropMaxVel and moves toward the first target. Reaching
    /// it drops that target; a jump from a teleport entrance to an exit is made at once. With no
    /// target left the piece lands: row, bounce, landing sound, Idle.
    /// </summary>
    private void UpdateDropping()
    {
        PuzzleNodeInstance node = mNode.NodeInstance;
        if (node == null)
        {
            return;
        }
        GameMain main = GameMain.Instance;
        float dt = Time.deltaTime * main.PuzzleTimeScaler;
        mNode.DroppingVelocity = Mathf.Min(mNode.DroppingVelocity + main.NodeDropAcc * dt, main.NodeDropMaxVel);
        float step = mNode.DroppingVelocity * dt;

        while (node.DroppingTargets.Count > 0)
        {
            PuzzleBlockInstance target = node.DroppingTargets[0];
            Vector3 targetPos = target.SceneBlock.transform.position + mNode.GetStayingOffset();
            Vector3 pos = mNode.transform.position;
            float distance = (targetPos - pos).magnitude;
            if (distance > step)
            {
                mNode.transform.position = pos + (targetPos - pos) * (step / distance);
                mNode.SetRow();
                return;
            }
            step -= distance;
            mNode.transform.position = targetPos;
            node.DroppingTargets.RemoveAt(0);
            if (node.DroppingTargets.Count > 0 && IsTeleport(target, node.DroppingTargets[0]))
            {
                PuzzleBlockInstance exit = node.DroppingTargets[0];
                PlayTeleportFX(target, false);
                mNode.transform.position = exit.SceneBlock.transform.position + mNode.GetStayingOffset();
                PlayTeleportFX(exit, true);
                node.DroppingTargets.RemoveAt(0);
            }
        }

        mNode.SetRow();
        mNode.DroppingVelocity = 0.0f;
        mNode.OnMoveDone();
        mNode.DoDither();
        main.PlayLandSFX();
        ChangeState(StateUniqueId.Idle);
    }

    private static bool IsTeleport(PuzzleBlockInstance from, PuzzleBlockInstance to)
    {
        return from.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.In && to.SceneBlock.TelepotState == GamePuzzleBlock.Telepot.Out;
    }

    private static void PlayTeleportFX(PuzzleBlockInstance block, bool coming)
    {
        GamePuzzleTelepotBlock fx = block.SceneBlock.GetComponentInChildren<GamePuzzleTelepotBlock>();
        if (fx != null)
        {
            fx.PlayTelepotingFX(coming);
        }
    }
    #endregion

    /// <summary>
    /// The piece leaves its block, then flies to its target counter when that target still
    /// counts; otherwise it is done on the machine's next update, so a piece never ends inside the
    /// update that popped it.
    /// </summary>
    private void EnterDroppingOut()
    {
        GamePuzzleNode view = mNode;
        view.OnDropOutStart();
        Vector3 pos;
        if (view.NodeInstance != null && GameMain.Instance.GetTargetPosition(view.NodeInstance, out pos))
        {
            GameMain.Instance.FlyToTarget(pos, view.transform, delegate
            {
                if (view.NodeInstance != null)
                {
                    view.OnDropOutDone();
                }
            });
        }
        else
        {
            mDropOutDonePending = true;
        }
    }
}
