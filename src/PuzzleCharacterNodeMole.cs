using System.Collections.Generic;

/// <summary>
/// Mole (and elephant) in its hole: fixed, two hit points, hit by its neighbours' pops. Its view
/// counts the turns, takes the damage and steals pieces.
/// </summary>
public class PuzzleCharacterNodeMole : PuzzleNodeFixed
{
    private const int MoleHitPoint = 2;

    public PuzzleCharacterNodeMole(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        HitPoint = MoleHitPoint;
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return Popable(popMethod);
    }

    public override bool CanLockBelt()
    {
        return true;
    }
}
