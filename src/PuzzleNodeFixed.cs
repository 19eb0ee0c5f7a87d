using System.Collections.Generic;

/// <summary>
/// A colourless piece that stays in its cell: it does not fall, join a group, hit its neighbours
/// or turn into an item. The mole, the laser, the owl and the extra cells of multi-cell pieces build
/// on it.
/// </summary>
public class PuzzleNodeFixed : PuzzleNodeInstance
{
    public PuzzleNodeFixed(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        Value = NodeValue.None;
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

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }
}
