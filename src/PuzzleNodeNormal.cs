using System.Collections.Generic;

/// <summary>
/// Plain coloured piece: groups with same-coloured normals and can be turned into an item.
/// </summary>
public class PuzzleNodeNormal : PuzzleNodeInstance
{
    public PuzzleNodeNormal(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
    }

    public override bool IsNormalNode()
    {
        return true;
    }
}
