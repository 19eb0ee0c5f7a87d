/*
 * Models a four-cell plant: a root node plus three PuzzleSubNode cells placed in a line from the
 * root's block, running right for H1 and downward otherwise. HitPoint starts at 4 and, together
 * with dir and the item type, picks the one position along the line that may pop now. Requests
 * from the root and from the sub nodes both check that position before they reach base.Pop.
 * bHavePoppedThisTurn stops further pops once one has gone through, until OnPuzzleEnd clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PuzzleNodePlant : PuzzleNodeInstance
{
    bool bHavePoppedThisTurn;
    const int PlantLenght = 4;
    private ItemType type;
    public PuzzleScene.PuzzleDir dir = PuzzleScene.PuzzleDir.None;
    /// <summary>
    /// Sub nodes in order from the root outward; mSubNodes[i] was created with sub index i + 1.
    /// </summary>
    List<PuzzleSubNode> mSubNodes = new List<PuzzleSubNode>();
    public PuzzleNodePlant(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = PlantLenght;
        // H1 extends to the right and every other item type extends down. This direction places
        // the sub nodes and is also the default dir.
        var _dirRoot = key.Prop.Item == ItemType.H1 ? PuzzleScene.PuzzleDir.Right : PuzzleScene.PuzzleDir.Down;
        // A prop HitPoint of 4 or more keeps the growth direction; a smaller value is cast
        // straight to a direction.
        if (key.Prop.HitPoint >= PlantLenght)
        {
            dir = _dirRoot;
        }
        else
        {
            dir = (PuzzleScene.PuzzleDir)key.Prop.HitPoint;
        }
        type = key.Prop.Item;

        // Each step moves one block further along the growth direction, which gives sub indexes 1
        // to 3.
        var _block = block.GetCoordNeighbour(_dirRoot);
        for (int i = 1; i < PlantLenght; i++)
        {
            NodeKey _key = new NodeKey();
            _key.Prop.Type = NodeType.None;
            var _subInst = new PuzzleSubNode(_key, _block, this, i);
            _block.BindNode(_subInst);
            _block.Stay(_subInst);
            mSubNodes.Add(_subInst);
            _block = _block.GetCoordNeighbour(_dirRoot);
        }
    }

    /// <summary>
    /// PuzzleItem pops skip the position rule; every other method needs position 1, which is the
    /// root.
    /// </summary>
    public override bool CanPop(PuzzlePoppingMethod popMethod)
    {
        if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem)
        {
            return base.CanPop(popMethod);
        }
        return GetIndexFromHitPoint() == 1 && base.CanPop(popMethod);
    }
    /// <summary>
    /// Sub index i passes when the position is i + 1. Example: with dir Down and HitPoint 3 the
    /// position is 3, so only sub index 2 passes.
    /// </summary>
    public override bool CanPopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem)
        {
            return base.CanPop(popMethod);
        }
        return GetIndexFromHitPoint() == (index + 1) && base.CanPop(popMethod);
    }

    public override void Die()
    {
        foreach (var item in mSubNodes)
        {
            item.Die();
        }
        base.Die();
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
    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return this.Popable(popMethod);
    }

    public override bool ContinuousTo(PuzzleNodeInstance node)
    {
        return false;
    }

    public override bool CanBePopped()
    {
        return base.CanBePopped() && HitPoint == 1;
    }
    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        if (bHavePoppedThisTurn)
        {
            return;
        }
        bool bCanPop = false;
        if (GetIndexFromHitPoint() == 1)
        {
            bCanPop = true;
        }
        else if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item)
        {
            // 判定道具消除叶子条件
            PuzzleNodeInstance _testTarg = this;
            // At HitPoint 1 the root is the target; otherwise it is the sub node chosen by
            // GetAffectIndexFromPoint.
            if (this.HitPoint > 1)
            {
                _testTarg = mSubNodes[GetAffectIndexFromPoint()];
            }
            // The item pop counts only if one of its popped nodes stands on the target's
            // coordinates; popped nodes with no block are skipped.
            for (int i = 0; i < popMethod.PoppingGroup.PopList.Count; ++i)
            {
                var _node = popMethod.PoppingGroup.PopList[i];
                if (_node.StayingBlock != null && _node.StayingBlock.Coord.x == _testTarg.StayingBlock.Coord.x && _node.StayingBlock.Coord.y == _testTarg.StayingBlock.Coord.y)
                {
                    bCanPop = true;
                }
            }
        }
        if (bCanPop)
        {
            base.Pop(popMethod);
            bHavePoppedThisTurn = true;
        }
    }

    /// <summary>
    /// Uses the same position rule as CanPopFromSubNode, but here the turn flag is set before
    /// base.Pop runs.
    /// </summary>
    public override void PopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        if (GetIndexFromHitPoint() != index + 1)
        {
            return;
        }

        if (bHavePoppedThisTurn)
        {
            return;
        }

        bHavePoppedThisTurn = true;

        base.Pop(popMethod);
    }

    /// <summary>
    /// Offset 0 along the plant's axis (x for H1, y for V1) is the root, and offset k is
    /// mSubNodes[k - 1]. Example: H1 with x 2 returns the second sub node.
    /// </summary>
    public override PuzzleNodeInstance GetTouchPuzzleNode(int x, int y)
    {
        // 使用道具默认左下角
        if (x == 0 && type == ItemType.H1)
        {
            return this;
        }
        if (y == 0 && type == ItemType.V1)
        {
            return this;
        }
        // 虚拟方块的位置从根方块延伸，X 从左到右，Y 从下到上。
        else if (type == ItemType.H1)
        {
            return mSubNodes[x - 1];
        }
        return mSubNodes[y - 1];
    }

    /// <summary>
    /// Uses the same index formula as GetAffectIndexFromPoint, but a result outside the sub node
    /// list falls back to the root. Example for V1 with dir Down: HitPoint 1 gives -1, so the root
    /// is returned; HitPoint 4 gives 2, the farthest sub node.
    /// </summary>
    public override PuzzleNode GetEffectiveNode()
    {
        int mEffectiveIndex = 0;
        if (Item == ItemType.V1)
        {
            mEffectiveIndex = dir == PuzzleScene.PuzzleDir.Down ? HitPoint - 2 : 3 - HitPoint;
        }
        else
        {
            mEffectiveIndex = dir == PuzzleScene.PuzzleDir.Right ? HitPoint - 2 : 3 - HitPoint;
        }
        if (mEffectiveIndex < 0 || mEffectiveIndex >= mSubNodes.Count)
        {
            return this;
        }
        return mSubNodes[mEffectiveIndex];
    }

    public override bool IsOccupiedNode(int index = 0)
    {
        return HitPoint == index + 1;
    }

    public override void OnPuzzleEnd()
    {
        base.OnPuzzleEnd();
        bHavePoppedThisTurn = false;
    }

    /// <summary>
    /// Adds an offset in block sizes to the root block's local position and converts the result to
    /// world space through the block's parent. Example at position 3: V1 gets y = 0.5h - 2h =
    /// -1.5h, and other types get x = 2w and y = 0.5h.
    /// </summary>
    public override Vector3 GetPuzzleItemHitPoint()
    {
        var _index = GetIndexFromHitPoint();
        var _v = GameMain.Instance.GetBlockSize(0);
        if (Item == ItemType.V1)
        {
            return StayingBlock.SceneBlock.transform.parent.TransformPoint(StayingBlock.SceneBlock.transform.localPosition + new Vector3(0f, (0.5f * _v.y) - ((_index - 1) * _v.y), 0f));
        }
        return StayingBlock.SceneBlock.transform.parent.TransformPoint(StayingBlock.SceneBlock.transform.localPosition + new Vector3((_index - 1) * _v.x, 0.5f * _v.y, 0f));
    }

    public int GetAffectIndexFromPoint()
    {
        if (Item == ItemType.V1)
        {
            // This mirrors GetEffectiveNode: Down or Right gives HitPoint-2. Example: HitPoint 3
            // with Down gives sub node 1. The result is used directly as an mSubNodes index.
            return dir == PuzzleScene.PuzzleDir.Down ? (HitPoint - 2) : (3 - HitPoint);
        }
        return dir == PuzzleScene.PuzzleDir.Right ? (HitPoint - 2) : (3 - HitPoint);
    }

    /// <summary>
    /// Returns the 1-based position along the plant that may pop now. That is HitPoint, or 5 -
    /// HitPoint when dir is Up (V1) or Left (other types). Example: dir Up with HitPoint 4 gives 1,
    /// the root.
    /// </summary>
    public int GetIndexFromHitPoint()
    {
        if (Item == ItemType.V1)
        {
            return dir == PuzzleScene.PuzzleDir.Up ? 5 - HitPoint : HitPoint;
        }
        return dir == PuzzleScene.PuzzleDir.Left ? 5 - HitPoint : HitPoint;
    }

    /// <summary>
    /// With dir Down (V1) or Right (other types) this is true at HitPoint 4; with any other dir it
    /// is true at HitPoint 1.
    /// </summary>
    public bool IsSubNode()
    {
        if (Item == ItemType.V1)
        {
            return dir == PuzzleScene.PuzzleDir.Down ? HitPoint == 4 : HitPoint == 1;
        }
        return dir == PuzzleScene.PuzzleDir.Right ? HitPoint == 4 : HitPoint == 1;
    }

    public List<PuzzleSubNode> SubNodes { get { return mSubNodes; } }
}
