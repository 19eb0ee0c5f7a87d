/*
 * A wildcard node that starts colourless and takes the value of any normal node it is chained to,
 * and it counts as normal only after that. It can be popped by any method except a player click.
 */
using System.Collections.Generic;

public class PuzzleNodeUniversal : PuzzleNodeInstance
{
    public PuzzleNodeUniversal(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        Value = NodeValue.None;
    }

	public override bool IsNormalNode()
	{
		return Value != NodeValue.None;
	}

	public override bool Popable(PuzzlePoppingMethod method)
	{
		return method.PoppingType != PuzzlePoppingMethod.ElimitateType.PlayerClick;
	}

	public override bool ContinuousTo(PuzzleNodeInstance node)
	{
        if (node.IsNormalNode())
        {
            Value = node.Value;
        }
		// Value is copied before the base check, so it changes even when the chain is refused.
		return base.ContinuousTo(node) && node.IsNormalNode();
	}
}
