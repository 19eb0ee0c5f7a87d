/*
 * A colourless special node that never generates items. Popable accepts only Item, PuzzleItem and
 * Skill pops and refuses every other popping type.
 */
using System.Collections.Generic;

public class PuzzleNodePopByItem : PuzzleNodeInstance
{
    public PuzzleNodePopByItem(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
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
    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
		return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Skill;
    }

}
