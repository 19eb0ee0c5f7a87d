/*
 * A special node whose HitPoint comes straight from the prop data. It cannot drop, never generates
 * items or pops neighbours, and joins no chain. A neighbour can pop it whenever Popable allows.
 */
using System.Collections.Generic;

public class PuzzleNodeSunFlower : PuzzleNodeInstance
{
    public PuzzleNodeSunFlower(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = key .Prop.HitPoint;
    }

    public override bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
    {
        return false;
    }

    public override bool CanDrop()
    {
        return false;
    }
    public override bool CanGenerateItem()
    {
        return false;
    }
    public override bool IsNormalNode()
    {
        return false;
    }
    public override bool IsSpeciallyNode()
    {
        return true;
    }
    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return this.Popable(popMethod);
    }
    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }
}
