using UnityEngine;

/// <summary>
/// A state riding on a node: a fence or jam that takes the hits until its lives run out, a bomb
/// that counts turns until the node is popped, and so on. It shows itself through a view spawned
/// under the node's view.
/// </summary>
public class PuzzleState
{
    public PuzzleNodeInstance.NodeState State;
    public int Life;
    public int Counter;

    private GamePuzzleState mView;
    private bool mViewMade;

    public PuzzleState(PuzzleNodeInstance.NodeState state, int life)
    {
        State = state;
        Life = life;
    }

    public virtual bool IsDead()
    {
        return Life <= 0;
    }

    /// <summary>
    /// A fence or jam keeps the node from popping while it lives.
    /// </summary>
    public virtual bool CanPopNode()
    {
        if (State == PuzzleNodeInstance.NodeState.Fence || State == PuzzleNodeInstance.NodeState.Jam)
        {
            return IsDead();
        }
        return true;
    }

    /// <summary>
    /// The node popped: the state goes with it.
    /// </summary>
    public virtual void OnNodePopped()
    {
        Life = 0;
    }

    /// <summary>
    /// Takes a hit meant for the node.
    /// </summary>
    public virtual void Pop(PuzzlePoppingMethod method)
    {
        Life -= method != null ? method.Damage : 1;
        if (mView != null)
        {
            mView.Pop();
        }
    }

    /// <summary>
    /// Counts the turns the state has lived through.
    /// </summary>
    public virtual void OnTurnEnd()
    {
        Counter++;
    }

    /// <summary>
    /// Spawns the state's view ("PuzzleState/&lt;State&gt;") under the node's view, once.
    /// </summary>
    public void AttachView(GamePuzzleNode node)
    {
        if (mViewMade || IsDead())
        {
            return;
        }
        mViewMade = true;
        GameObject go = GameMain.Instance.LoadObject("PuzzleState/" + State.ToString());
        if (go == null)
        {
            return;
        }
        go.transform.SetParent(node.transform, false);
        mView = go.GetComponent<GamePuzzleState>();
        if (mView != null)
        {
            mView.State = this;
        }
    }
}
