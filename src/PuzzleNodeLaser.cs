using System.Collections.Generic;

/// <summary>
/// Fixed laser: HitPoint holds its firing direction (1 up, 2 down, 3 left, 4 right). It is only
/// fired by the scene (a self pop) and stays on the board after firing.
/// </summary>
public class PuzzleNodeLaser : PuzzleNodeFixed
{
    public PuzzleNodeLaser(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
    }

    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
        return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.SelfPop;
    }

    /// <summary>
    /// HitPoint is a direction, so hits never change it.
    /// </summary>
    public override void DoDamage(int d)
    {
    }

    public override bool CanLockBelt()
    {
        return true;
    }
}
