using System.Collections.Generic;

/// <summary>
/// Sleeping owl: the first hit wakes it, the last sends it away. An awake owl that is not hit
/// again before the turn ends falls back asleep with its hit points restored.
/// </summary>
public class PuzzleNodeOwl : PuzzleNodeFixed
{
    private const int OwlHitPoint = 2;

    public bool IsRecover;

    private int mMaxHitPoint;
    private bool bHitThisTurn;

    public PuzzleNodeOwl(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        HitPoint = key.Prop.HitPoint > 0 ? key.Prop.HitPoint : OwlHitPoint;
        mMaxHitPoint = HitPoint;
    }

    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        bHitThisTurn = true;
        base.Pop(popMethod);
    }

    public override void OnPuzzleEnd()
    {
        base.OnPuzzleEnd();
        if (!bHitThisTurn && HitPoint > 0 && HitPoint < mMaxHitPoint)
        {
            HitPoint = mMaxHitPoint;
            IsRecover = true;
        }
        bHitThisTurn = false;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return Popable(popMethod);
    }
}
