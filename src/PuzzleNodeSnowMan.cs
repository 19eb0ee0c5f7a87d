/*
 * Models a four-hit snowman that covers its root block and three sub node blocks: to the right,
 * below that, and below the root. Every sub node pop goes to the root's Pop. CanPop turns false
 * after a Pop until OnPuzzleEnd clears bHavePoppedThisTurn, and CanBePopped passes to the base
 * check only at HitPoint 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleNodeSnowMan : PuzzleNodeInstance
{
    const int SnowManHitPoint = 4;
    private ItemType type;
    bool bHavePoppedThisTurn;
    List<PuzzleSubNode> mSubNodes = new List<PuzzleSubNode>();
    public PuzzleNodeSnowMan(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        this.HitPoint = SnowManHitPoint;

        var _block = block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Right);

        this.AddSubNode(_block, this, 1);
        _block = _block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);

        this.AddSubNode(_block, this, 2);
        _block = _block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Left);

        this.AddSubNode(_block, this, 3);
    }

    /// <summary>
    /// Gives each sub node index idx and this snowman as owner, binds it to its block, has it stay
    /// there, and keeps it so that Die can remove it.
    /// </summary>
    private void AddSubNode(PuzzleBlock block, PuzzleNode holder, int idx)
    {
        NodeKey _key = new NodeKey();
        _key.Prop.Type = NodeType.None;
        var _subInst = new PuzzleSubNode(_key, block, this, idx);
        block.BindNode(_subInst);
        block.Stay(_subInst);
        this.mSubNodes.Add(_subInst);
    }

    public override bool CanPopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        return this.CanPop(popMethod);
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

    /// <summary>
    /// The index of the sub node that was hit is not used; every hit goes to the root.
    /// </summary>
    public override void PopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        Pop(popMethod);
    }

    public override void OnPuzzleEnd()
    {
        base.OnPuzzleEnd();
        bHavePoppedThisTurn = false;
    }


    /// <summary>
    /// Marks the turn as used after base.Pop; only CanPop reads the flag.
    /// </summary>
    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        base.Pop(popMethod);
        bHavePoppedThisTurn = true;
    }

    public override bool CanPop(PuzzlePoppingMethod popMethod)
    {
        return base.CanPop(popMethod) && bHavePoppedThisTurn == false;
    }

    /// <summary>
    /// Aims at the point half a block right of the root block, converted to world space.
    /// </summary>
    public override Vector3 GetPuzzleItemHitPoint()
    {
        return StayingBlock.SceneBlock.transform.parent.TransformPoint(StayingBlock.SceneBlock.transform.localPosition + new Vector3(0.5f * GameMain.Instance.GetBlockSize(0).x, 0f, 0f));
    }
}
