using System.Collections.Generic;

/// <summary>
/// Mole (and elephant) in its hole: fixed, two hit points, hit by its neighbours' pops. Its view
/// counts the turns, takes the damage and steals pieces.
/// </summary>
public class PuzzleCharacterNodeMole : PuzzleNodeInstance
{
    private const int MoleHitPoint = 2;

    public PuzzleCharacterNodeMole(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        HitPoint = MoleHitPoint;
        Value = NodeValue.None;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return Popable(popMethod);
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

    public override bool CanLockBelt()
    {
        return true;
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }
}
