using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills one extra cell of a multi-cell piece; every hit on it goes to the piece that holds it.
/// </summary>
public class PuzzleSubNode : PuzzleNodeFixed
{
    private PuzzleNodeInstance mHolder;
    private int mIndex;

    public PuzzleSubNode(NodeKey key, PuzzleBlock block, PuzzleNodeInstance holder, int idx)
        : base(key, block, null)
    {
        mHolder = holder;
        mIndex = idx;
    }

    public override bool CanPop(PuzzlePoppingMethod popMethod)
    {
        return mHolder.CanPopFromSubNode(popMethod, mIndex);
    }

    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
        return mHolder.Popable(popMethod);
    }

    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        mHolder.PopFromSubNode(popMethod, mIndex);
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return mHolder.PoppableByNeighbour(popMethod);
    }

    public override bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return mHolder.CanPoppedByNeighbour(popMethod);
    }

    public override void DoDamage(int d)
    {
        mHolder.DoDamage(d);
    }

    public override bool CanBePopped()
    {
        return mHolder.CanBePopped();
    }

    public override bool CanLockBelt()
    {
        return mHolder.CanLockBelt();
    }

    public override bool CanBlockProp()
    {
        return mHolder.CanBlockProp();
    }

    public override bool IsOccupiedNode(int index = 0)
    {
        return mHolder.IsOccupiedNode(mIndex);
    }

    public override PuzzleNode GetEffectiveNode()
    {
        return mHolder.GetEffectiveNode();
    }

    /// <summary>
    /// A tap on a sub cell is a tap on the piece that holds it.
    /// </summary>
    public override PuzzleNodeInstance GetTouchPuzzleNode(int x, int y)
    {
        return mHolder;
    }

    public override Vector3 GetPuzzleItemHitPoint()
    {
        return mHolder.GetPuzzleItemHitPoint();
    }

    /// <summary>
    /// The holder's turn reset runs once on the holder itself.
    /// </summary>
    public override void OnPuzzleEnd()
    {
    }

    /// <summary>
    /// Only frees the cell: the holder's view goes when the holder dies.
    /// </summary>
    public override void Die()
    {
        QuitBlock();
        StayingBlock = null;
    }
}
