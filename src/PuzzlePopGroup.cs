using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nodes that pop together from one cause (a tap, an item blast). Popping the group pops each
/// member that accepts the group's method, then reports the group to the game for score.
/// </summary>
public class PuzzlePopGroup
{
    public List<PuzzleNodeInstance> PopList = new List<PuzzleNodeInstance>();
    public PuzzleBlockInstance TriggerBlock;

    protected int mDamage;
    protected PuzzlePoppingMethod.ElimitateType mPoppingType;
    protected PuzzleNodeInstance.NodeValue mValue;

    public PuzzlePopGroup(PuzzleBlockInstance trigger, int damage, PuzzlePoppingMethod.ElimitateType poppingType, PuzzleNodeInstance.NodeValue value)
    {
        TriggerBlock = trigger;
        mDamage = damage;
        mPoppingType = poppingType;
        mValue = value;
    }

    /// <summary>
    /// Members pop at once.
    /// </summary>
    public virtual float GetPopDelay()
    {
        return 0.0f;
    }

    /// <summary>
    /// Position of the node among the members of its own type, counting from 0.
    /// </summary>
    public int GetIndexInSameType(PuzzleNodeInstance node)
    {
        int index = 0;
        foreach (PuzzleNodeInstance member in PopList)
        {
            if (member == node)
            {
                return index;
            }
            if (member.Type == node.Type)
            {
                index++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Ten points per popped piece.
    /// </summary>
    public virtual int GetPopScore()
    {
        return PopList.Count * 10;
    }

    public virtual bool IsMergeToItem()
    {
        return false;
    }

    public virtual bool CanPop()
    {
        return PopList.Count > 0;
    }

    /// <summary>
    /// One method for the whole group, so a piece covering several members' cells takes one hit.
    /// </summary>
    public virtual void Pop(bool byPlayer)
    {
        PuzzlePoppingMethod method = new PuzzlePoppingMethod(mDamage, mValue, PuzzleNodeInstance.NodeType.None, mPoppingType);
        method.PoppingGroup = this;
        if (TriggerBlock != null)
        {
            method.NeighbourPopNode = TriggerBlock.StayingNode;
        }

        foreach (PuzzleNodeInstance node in new List<PuzzleNodeInstance>(PopList))
        {
            if (node.CanPop(method))
            {
                node.Pop(method);
            }
        }

        Report();
    }

    protected void Report()
    {
        if (TriggerBlock != null)
        {
            GameMain.Instance.OnNodeListPopped(TriggerBlock, this);
        }
    }
}
