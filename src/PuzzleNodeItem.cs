/*
 * Turns an item piece into a one-shot blast. On its first pop it is marked fired and, unless UseUp
 * merged it away, it gathers the pieces standing on the cells of its pattern into one pop group
 * and pops them. Once fired, Popable refuses it, so a chain that comes back to it cannot fire it a
 * second time. The pattern depends only on the Item kind, and a kind not listed below gives no
 * pattern and no blast.
 */
using System.Collections.Generic;

/// <summary>
/// Board item made from a large group: when it pops it blasts its pattern (a line, a cross, an
/// area, every piece of its colour, or the whole board); items caught in a blast fire in turn.
/// </summary>
public class PuzzleNodeItem : PuzzleNodeInstance
{
    /// <summary>
    /// Set on the first pop and never cleared; it both stops a repeat blast and makes Popable
    /// refuse the item afterwards.
    /// </summary>
    private bool mFired;
    private bool mUsedUp;

    public PuzzleNodeItem(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        HitPoint = 1;
    }

    /// <summary>
    /// Marks the item as merged into another one: it still pops but fires no blast.
    /// </summary>
    public void UseUp()
    {
        mUsedUp = true;
    }

    public override bool Popable(PuzzlePoppingMethod popMethod)
    {
        return !mFired && base.Popable(popMethod);
    }

    protected override void DoPop(PuzzlePoppingMethod method)
    {
        if (!mFired)
        {
            // Setting the flag before Blast means any pop that reaches this item again during its
            // own blast neither blasts nor passes Popable.
            mFired = true;
            if (!mUsedUp)
            {
                Blast();
            }
        }
        base.DoPop(method);
    }

    private void Blast()
    {
        PuzzlePatternGroup pattern = CreatePattern();
        if (pattern == null || StayingBlock == null)
        {
            return;
        }

        // One group of size 1, with the Item method and no colour, carries every hit piece; the
        // item's own cell is left out because this item is already popping.
        PuzzlePopGroup group = new PuzzlePopGroup(StayingBlock, 1, PuzzlePoppingMethod.ElimitateType.Item, NodeValue.None);
        foreach (PuzzleBlockInstance block in pattern.BlockList)
        {
            // Null blocks from the pattern and empty cells add nothing.
            if (block != null && block != StayingBlock && block.StayingNode != null)
            {
                group.PopList.Add(block.StayingNode);
            }
        }
        group.Pop(false);
    }

    private PuzzlePatternGroup CreatePattern()
    {
        switch (Item)
        {
            case ItemType.H1:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.Hor, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
            case ItemType.V1:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.Ver, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
            case ItemType.Merged_HV1:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.HV, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeUnimitedLine1);
            case ItemType.Merged_HV3:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.HV, PuzzlePatternGroup.Offset3, PuzzlePatternGroup.RangeUnlimitedLine3);
            case ItemType.Area3:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.Area, PuzzlePatternGroup.Offset3, PuzzlePatternGroup.RangeArea3);
            case ItemType.Merged_Area5:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.Area, PuzzlePatternGroup.Offset5, PuzzlePatternGroup.RangeArea5);
            case ItemType.All:
                // Only the colour-wide kind passes the item's own Value, so it takes the pieces of
                // that colour.
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.NodeColor, null, null, Value);
            case ItemType.Merged_All_All:
                return new PuzzlePatternGroup(StayingBlock, PuzzlePatternGroup.Pattern.All, null, null);
        }
        return null;
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        // Two items count as touching only when neither is locked; a non-item neighbour never
        // counts.
        return node != null && node.IsItemNode() && !IsInState(GamePuzzleNodeFSM.StateUniqueId.Locked) && !node.IsInState(GamePuzzleNodeFSM.StateUniqueId.Locked);
    }

    public override bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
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
}
