/*
 * Models a rocket made of a root node and three sub nodes that fill the 2x2 square to its right
 * and below it. ValidValues lists the colours still needed, and HitPoint starts at their count. A
 * pop stores the colour it uses in popingValue, which blocks further pops until OnPuzzleEnd clears
 * it, and DoDamage removes that colour from ValidValues. Sub node checks and pops go straight to
 * the root's CanPop and Pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleNodeRocket : PuzzleNodeInstance
{
    /// <summary>
    /// Colours still to be hit; DoDamage removes one per hit.
    /// </summary>
    public List<NodeValue> ValidValues = new List<NodeValue>();
    protected List<PuzzleSubNode> mSubNodes = new List<PuzzleSubNode>();
    /// <summary>
    /// Colour of this turn's pop; None means no pop has been taken yet this turn.
    /// </summary>
    public NodeValue popingValue = NodeValue.None;
    public PuzzleNodeRocket(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
        : base(key, block, subBlocks)
    {
        // Reads the prop HitPoint one decimal digit at a time, lowest digit first. Example: 312
        // gives the colours for 2, 1 and 3, so HitPoint is 3. A zero digit adds None and still
        // counts toward HitPoint.
        for (int _val = key.Prop.HitPoint; _val > 0; _val /= 10)
        {
            this.ValidValues.Add(ChangeFromIntToNodeValue(_val % 10));
        }
        this.HitPoint = this.ValidValues.Count;

        // Sub node 1 goes right of the root, sub node 2 below it, and sub node 3 below the root.
        var _block = block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Right);

        this.AddSubNode(_block, this, 1);
        _block = _block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);

        this.AddSubNode(_block, this, 2);
        _block = _block.GetCoordNeighbour(PuzzleScene.PuzzleDir.Left);

        this.AddSubNode(_block, this, 3);
    }

    /// <summary>
    /// Creates a sub node of type None, binds it to the block, has it stay there, and records it so
    /// that Die can remove it.
    /// </summary>
    protected virtual void AddSubNode(PuzzleBlock block, PuzzleNode holder, int idx)
    {
        NodeKey _key = new NodeKey();
        _key.Prop.Type = NodeType.None;
        var _subInst = new PuzzleSubNode(_key, block, this, idx);
        block.BindNode(_subInst);
        block.Stay(_subInst);
        this.mSubNodes.Add(_subInst);
    }

    public override bool CanDrop()
    {
        return false;
    }
    public override bool CanDropOut() { return false; }

    /// <summary>
    /// Refuses once a colour is stored this turn or no colours are left. Otherwise the method's
    /// colour must still be needed, unless the pop is an Item or PuzzleItem pop.
    /// </summary>
    public override bool CanPop(PuzzlePoppingMethod popMethod)
    {
        if (popingValue != NodeValue.None)
        {
            return false;
        }
        if (ValidValues.Count <= 0)
        {
            return false;
        }
        return base.CanPop(popMethod) && (ValidValues.Contains(popMethod.Value) || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem);
    }

    public override bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return this.ValidValues.Contains(popMethod.Value) && this.popingValue == NodeValue.None;
    }

    public override bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return this.PoppableByNeighbour(popMethod);
    }
    public override bool CanBePopped()
    {
        return true;
    }
    public override bool CanPopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        return this.CanPop(popMethod);
    }

    /// <summary>
    /// Item and PuzzleItem pops pick a random remaining colour, and other pops use their own value.
    /// Example: with two colours left, Random.Range(0, 2) picks index 0 or 1.
    /// </summary>
    public override void Pop(PuzzlePoppingMethod popMethod)
    {
        if (popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item || popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem)
        {
            var _idx = UnityEngine.Random.Range(0, this.ValidValues.Count);
            this.popingValue = this.ValidValues[_idx];
        }
        else
        {
            this.popingValue = popMethod.Value;
        }
        // A None value, such as a colourless method or a zero digit, skips base.Pop and leaves
        // popingValue at None, so the rocket can still be popped this turn.
        if (popingValue != NodeValue.None)
        {
            base.Pop(popMethod);
        }
    }

    public override Vector3 GetPuzzleItemHitPoint()
    {
        return this.StayingBlock.SceneBlock.transform.parent.TransformPoint(this.StayingBlock.SceneBlock.transform.localPosition + new Vector3(0.5f * GameMain.Instance.GetBlockSize(0).x, 0f, 0f));
    }

    public override void PopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        this.Pop(popMethod);
    }

    public override void OnPuzzleEnd()
    {
        base.OnPuzzleEnd();
        this.popingValue = NodeValue.None;
    }
    public override void Die()
    {
        foreach (var item in this.mSubNodes)
        {
            item.Die();
        }
        base.Die();
    }

    /// <summary>
    /// Removes only the colour stored for this turn. List.Remove takes out the first match, so a
    /// colour listed twice needs one hit for each entry. A colour that is not in the list is logged
    /// and the list stays unchanged.
    /// </summary>
    public override void DoDamage(int d)
    {
        base.DoDamage(d);
        if (ValidValues.Contains(popingValue))
        {
            ValidValues.Remove(popingValue);
        }
        else
        {
            Debug.LogError("Do Damage should happen when color match !");
        }
    }
}
