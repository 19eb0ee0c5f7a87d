/*
 * A colourless locker node that takes its HitPoint from the prop data and reports that it blocks
 * props.
 */
using System.Collections.Generic;

public class PuzzleNodePropBlocker : PuzzleLockerNodeNoneColor
{
    public PuzzleNodePropBlocker(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = key.Prop.HitPoint;
        this.Value = NodeValue.None;
    }

    public override bool CanBlockProp()
    {
        return true;
    }
}
