/*
 * Selects the puzzle blocks an effect centred on a trigger block should reach. The constructor
 * turns a Pattern plus paired offset and range arrays into a list of PatternFunc rules. Setup then
 * scans every block of scene 0 and adds each block that any rule accepts. After the scan the
 * trigger is removed or added to follow includeSelf. The static arrays are ready-made offset and
 * range sets for callers to pass in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PuzzlePatternGroup
{
    /// <summary>
    /// Rule that decides whether compareBlock belongs to the group built around baseBlock.
    /// </summary>
    public abstract class PatternFunc
    {
        // baseBlock 为中心
        public abstract bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock);
    }
    /// <summary>
    /// Accepts any block in the row mYOffset rows from the base block, whatever its column.
    /// </summary>
    public class PatternFuncHorizental : PatternFunc
    {
        int mYOffset;
        public PatternFuncHorizental(int yOffset = 0)
        {
            mYOffset = yOffset;
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            return baseBlock.Coord.y + mYOffset == compareBlock.Coord.y;
        }
    }

    /// <summary>
    /// Row rule that also requires the block to sit at one of the mRange column offsets from the
    /// base block.
    /// </summary>
    public class PatternFunHorizentalRanged : PatternFuncHorizental
    {
        int[] mRange;
        public PatternFunHorizentalRanged(int yOffset, int[] range) : base(yOffset)
        {
            mRange = range;
        }
        /// <summary>
        /// Builds length consecutive offsets centred on 0. Example: length 3 gives -1, 0, 1, and
        /// length 4 gives -2, -1, 0, 1, one more on the negative side.
        /// </summary>
        public PatternFunHorizentalRanged(int yOffset, int length) : base(yOffset)
        {
            mRange = new int[length];
            for (int i = 0; i < mRange.Length; i++)
            {
                mRange[i] = i - length / 2;
            }
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            bool bRet = false;
            foreach (var item in mRange)
            {
                if (baseBlock.Coord.x + item == compareBlock.Coord.x)
                {
                    bRet = true;
                    break;
                }
            }
            return base.Compare(baseBlock, compareBlock) && bRet;
        }
    }
    /// <summary>
    /// Accepts any block in the column mXOffset columns from the base block, whatever its row.
    /// </summary>
    public class PatternFuncVertical : PatternFunc
    {
        int mXOffset;
        public PatternFuncVertical(int offset = 0)
        {
            mXOffset = offset;
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            return baseBlock.Coord.x + mXOffset == compareBlock.Coord.x;
        }
    }

    /// <summary>
    /// Column rule limited to the mRange row offsets, which are built the same way as in the ranged
    /// row rule.
    /// </summary>
    public class PatternFunVerticalRanged : PatternFuncVertical
    {
        int[] mRange;
        public PatternFunVerticalRanged(int xOffset, int[] range) : base(xOffset)
        {
            mRange = range;
        }
        public PatternFunVerticalRanged(int xOffset, int length) : base(xOffset)
        {
            mRange = new int[length];
            for (int i = 0; i < mRange.Length; i++)
            {
                mRange[i] = i - length / 2;
            }
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            bool bRet = false;
            foreach (var item in mRange)
            {
                if (baseBlock.Coord.y + item == compareBlock.Coord.y)
                {
                    bRet = true;
                    break;
                }
            }
            return base.Compare(baseBlock, compareBlock) && bRet;
        }
    }

    /// <summary>
    /// Accepts only a block holding a Normal or LockedNormal node of the given value. An empty
    /// block or a None value never matches, and the base block is not read.
    /// </summary>
    public class PatternFuncColor : PatternFunc
    {
        PuzzleNodeInstance.NodeValue mValue;
        public PatternFuncColor(PuzzleNodeInstance.NodeValue value)
        {
            mValue = value;
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            var targetNode = compareBlock.StayingNode;
            if (targetNode == null)
            {
                return false;
            }
            return (targetNode.Type == PuzzleNodeInstance.NodeType.Normal || targetNode.Type == PuzzleNodeInstance.NodeType.LockedNormal) && mValue == targetNode.Value && mValue != PuzzleNodeInstance.NodeValue.None;
        }
    }
    public class PatternFuncAll : PatternFunc
    {
        public PatternFuncAll()
        {
        }
        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareBlock)
        {
            return true;
        }
    }
    public enum Pattern
    {
        Hor,
        Ver,
        HV,
        Area,
        NodeColor,
        All,
        Count
    }

    // offsets
    public static int[] Offset1 = new int[1];
    public static int[] Offset3 = new int[] { -1, 0, 1 };
    public static int[] Offset5 = new int[] { -2, -1, 0, 1, 2 };
    public static int[] Offset7 = new int[] { -3, -2, -1, 0, 1, 2, 3 };

    // ranges
    public static int[] RangeUnimitedLine1 = new int[1];
    /// <summary>
    /// Range arrays pair with offset arrays index by index, and a range of 0 means an unlimited
    /// line. RangeUnimitedLine1 and RangeUnlimitedLine3 hold only zeros, so they span whole rows or
    /// columns, while {3} or {5} limits one line to that many blocks centred on the trigger.
    /// </summary>
    public static int[] RangeLimitedLine1_3 = new int[] { 3 };
    public static int[] RangeLimitedLine1_5 = new int[] { 5 };
    public static int[] RangeUnlimitedLine3 = new int[3];

    /// <summary>
    /// Cross and area arrays give one length per offset. With Ver and Offset3, RangeCross3 keeps
    /// one block in columns -1 and +1 and three in column 0, which makes a plus shape; RangeArea3
    /// gives a 3x3 square.
    /// </summary>
    public static int[] RangeCross3 = new int[] { 1, 3, 1 };
    public static int[] RangeCross5 = new int[] { 1, 3, 5, 3, 1 };
    public static int[] RangeArea1 = new int[] { 1 };
    public static int[] RangeArea3 = new int[] { 3, 3, 3 };
    public static int[] RangeArea5 = new int[] { 5, 5, 5, 5, 5 };
    public static int[] RangeArea7 = new int[] { 7, 7, 7, 7, 7, 7, 7 };

    /// <summary>
    /// Block the patterns are centred on; BlockList collects the blocks they select.
    /// </summary>
    protected PuzzleBlockInstance mTrigger;
    public PuzzleNodeInstance.NodeValue Value;
    /// <summary>
    /// A block joins BlockList when any rule accepts it.
    /// </summary>
    protected List<PatternFunc> mPatterns = new List<PatternFunc>();
    public List<PuzzleBlockInstance> BlockList = new List<PuzzleBlockInstance>();
    protected bool mIncludeSelf = true;

    /// <summary>
    /// SetupPatterns must run before Setup because Setup reads mPatterns. Setup is virtual, so a
    /// subclass override runs here, before that subclass's own constructor body.
    /// </summary>
    public PuzzlePatternGroup(PuzzleBlockInstance trigger, Pattern pat, int[] offset, int[] range, PuzzleNodeInstance.NodeValue value = PuzzleNodeInstance.NodeValue.None, bool includeSelf = true)
    {
        mTrigger = trigger;
        mIncludeSelf = includeSelf;
        Value = value;

        SetupPatterns(pat, offset, range, value);
        Setup();
    }

    protected virtual void Setup()
    {
        var _blocks = GameMain.Instance.GetScene(0).PuzzleBlocks;
        for (int i = 0; i < _blocks.Count; i++)
        {
            var targetBlock = _blocks[i];
            for (int j = 0; j < mPatterns.Count; j++)
            {
                var pattern = mPatterns[j];
                if (pattern.Compare(mTrigger, targetBlock))
                {
                    BlockList.Add(targetBlock as PuzzleBlockInstance);
                    // The break keeps a block that several rules accept, such as the centre of an
                    // HV cross, from being added twice.
                    break;
                }
            }
        }
        if (mTrigger != null)
        {
            // includeSelf false removes the trigger even when a rule picked it. True adds it at
            // the end even when no rule did, for example a NodeColor group whose trigger holds a
            // different colour.
            if (BlockList.Contains(mTrigger) && mIncludeSelf == false)
            {
                BlockList.Remove(mTrigger);
            }
            else if (BlockList.Contains(mTrigger) == false && mIncludeSelf == true)
            {
                BlockList.Add(mTrigger);
            }
        }
    }

    /// <summary>
    /// A positive range gives a centred segment of that many columns; 0 or less gives the whole
    /// row.
    /// </summary>
    protected PatternFunc CreateHorLine(int offset, int range)
    {
        if (range > 0)
        {
            return new PatternFunHorizentalRanged(offset, range);
        }
        return new PatternFuncHorizental(offset);
    }
    /// <summary>
    /// A positive range limits the column to that many centred rows; 0 or less gives the whole
    /// column.
    /// </summary>
    protected PatternFunc CreateVerLine(int offset, int range)
    {
        if (range > 0)
        {
            return new PatternFunVerticalRanged(offset, range);
        }
        return new PatternFuncVertical(offset);
    }
    protected void SetupPatterns(Pattern pat, int[] offset, int[] range, PuzzleNodeInstance.NodeValue value)
    {
        // Offset and range must both be null or both be given with equal length. Otherwise no
        // pattern is set and the group holds at most the trigger.
        if ((offset != null && range != null && offset.Length != range.Length) || (offset == null && range != null) || (offset != null && range == null))
        {
            CitrusFramework.GameDebug.LogError("Offset not matching range when setting up Pattern");
            return;
        }
        // NodeColor and All ignore offset and range. Hor, Ver, HV and Area index both arrays, so
        // they need them to be non-null.
        switch (pat)
        {
            case Pattern.Hor:
                for (int i = 0; i < offset.Length; i++)
                {
                    mPatterns.Add(CreateHorLine(offset[i], range[i]));
                }
                break;
            case Pattern.Ver:
                for (int i = 0; i < offset.Length; i++)
                {
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                }
                break;
            // Adds a column rule and a row rule for each pair. Example: Offset1 with
            // RangeUnimitedLine1 selects the trigger's whole row and whole column.
            case Pattern.HV:
                for (int i = 0; i < offset.Length; i++)
                {
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                    mPatterns.Add(CreateHorLine(offset[i], range[i]));
                }
                break;
            // Builds column rules only. Paired with Offset5 and RangeArea5 it gives the 5x5 square
            // around the trigger, with each column limited to rows -2 to 2.
            case Pattern.Area:
                for (int i = 0; i < offset.Length; i++)
                {
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                }
                break;
            case Pattern.NodeColor:
                mPatterns.Add(new PatternFuncColor(value));
                break;
            case Pattern.All:
                mPatterns.Add(new PatternFuncAll());
                break;
        }
    }
}
