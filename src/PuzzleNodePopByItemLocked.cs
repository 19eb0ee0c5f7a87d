/*
 * A colourless special node that cannot drop and never generates items. Popable accepts only Item
 * and PuzzleItem pops, so Skill pops and every other type are refused.
 */
using System.Collections.Generic;

public class PuzzleNodePopByItemLocked : PuzzleNodeInstance
{
    public PuzzleNodePopByItemLocked(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        Value = NodeValue.None;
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
    public override bool CanDrop()
    {
        return false;
    }
    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
		return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem;
    }
}
