using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;

/// <summary>
/// The group a tap pops: the tapped piece and every piece joined to it through its four neighbours
/// (same colour for normals, items with items). Normals pop from two pieces up; a large group of
/// normals leaves an item on the tapped block, and touching items merge into a stronger one.
/// Neighbours of the popped pieces that take neighbour hits are hit once each.
/// </summary>
public class PuzzlePopGroupClick : PuzzlePopGroup
{
    /// <summary>
    /// Smallest group of normals that makes a line item, an area item and an all-of-a-colour item.
    /// </summary>
    public const int LineItemSize = 5;
    public const int AreaItemSize = 7;
    public const int AllItemSize = 9;

    private static readonly PuzzleScene.PuzzleDir[] sDirs = new PuzzleScene.PuzzleDir[]
    {
        PuzzleScene.PuzzleDir.Up,
        PuzzleScene.PuzzleDir.Down,
        PuzzleScene.PuzzleDir.Left,
        PuzzleScene.PuzzleDir.Right
    };

    private PuzzleNodeInstance mTrigger;

    public PuzzlePopGroupClick(PuzzleNodeInstance node, int damage)
        : base(node.StayingBlock, damage, PuzzlePoppingMethod.ElimitateType.PlayerClick, node.Value)
    {
        mTrigger = node;
        PopList.Add(node);
        for (int i = 0; i < PopList.Count; i++)
        {
            PuzzleNodeInstance cur = PopList[i];
            if (cur.StayingBlock == null)
            {
                continue;
            }
            foreach (PuzzleScene.PuzzleDir dir in sDirs)
            {
                PuzzleBlockInstance block = cur.StayingBlock.GetCoordNeighbour(dir) as PuzzleBlockInstance;
                if (block == null || block.StayingNode == null)
                {
                    continue;
                }
                PuzzleNodeInstance next = block.StayingNode;
                if (PopList.Contains(next))
                {
                    continue;
                }
                // A piece joins beside a member but by the tapped piece's colour, so a wildcard in
                // the group does not pass a colour of its own on to its neighbours.
                if (next.ContinuousTo(mTrigger) || mTrigger.ContinuousTo(next))
                {
                    PopList.Add(next);
                }
            }
        }
    }

    public override bool CanPop()
    {
        if (mTrigger.StayingBlock == null)
        {
            return false;
        }
        if (mTrigger.IsItemNode())
        {
            return true;
        }
        return PopList.Count >= 2;
    }

    /// <summary>
    /// Normals score ten points times the group size squared; items score through their blast.
    /// </summary>
    public override int GetPopScore()
    {
        if (mTrigger.IsItemNode())
        {
            return 0;
        }
        return PopList.Count * PopList.Count * 10;
    }

    /// <summary>
    /// True when the tapped normal group is big enough to leave an item and the tapped piece is
    /// free to become one.
    /// </summary>
    public override bool IsMergeToItem()
    {
        if (mTrigger.IsItemNode() || !mTrigger.CanGenerateItem() || GetMergeItem() == PuzzleNodeInstance.ItemType.None)
        {
            return false;
        }
        foreach (PuzzleState state in mTrigger.PuzzleStatus)
        {
            if (!state.CanPopNode())
            {
                return false;
            }
        }
        return true;
    }

    private PuzzleNodeInstance.ItemType GetMergeItem()
    {
        if (PopList.Count >= AllItemSize)
        {
            return PuzzleNodeInstance.ItemType.All;
        }
        if (PopList.Count >= AreaItemSize)
        {
            return PuzzleNodeInstance.ItemType.Area3;
        }
        if (PopList.Count >= LineItemSize)
        {
            return UnityEngine.Random.Range(0, 2) == 0 ? PuzzleNodeInstance.ItemType.H1 : PuzzleNodeInstance.ItemType.V1;
        }
        return PuzzleNodeInstance.ItemType.None;
    }

    /// <summary>
    /// Item a set of touching items merges into: two alls clear the board, an all keeps clearing
    /// its colour, two areas make a big area, an area with a line makes a triple cross, two lines
    /// make a cross.
    /// </summary>
    private PuzzleNodeInstance.ItemType GetMergedItem()
    {
        int alls = 0;
        int areas = 0;
        int lines = 0;
        foreach (PuzzleNodeInstance node in PopList)
        {
            switch (node.Item)
            {
                case PuzzleNodeInstance.ItemType.All:
                case PuzzleNodeInstance.ItemType.Merged_All_All:
                    alls++;
                    break;
                case PuzzleNodeInstance.ItemType.Area3:
                case PuzzleNodeInstance.ItemType.Merged_Area5:
                    areas++;
                    break;
                case PuzzleNodeInstance.ItemType.H1:
                case PuzzleNodeInstance.ItemType.V1:
                case PuzzleNodeInstance.ItemType.Merged_HV1:
                case PuzzleNodeInstance.ItemType.Merged_HV3:
                    lines++;
                    break;
            }
        }
        if (alls >= 2)
        {
            return PuzzleNodeInstance.ItemType.Merged_All_All;
        }
        if (alls == 1)
        {
            return PuzzleNodeInstance.ItemType.All;
        }
        if (areas >= 2)
        {
            return PuzzleNodeInstance.ItemType.Merged_Area5;
        }
        if (areas == 1 && lines >= 1)
        {
            return PuzzleNodeInstance.ItemType.Merged_HV3;
        }
        if (lines >= 2)
        {
            return PuzzleNodeInstance.ItemType.Merged_HV1;
        }
        return mTrigger.Item;
    }

    public override void Pop(bool byPlayer)
    {
        // Neighbour hits are gathered first, while every member still stands on its block.
        List<PuzzleNodeInstance> hitNodes = new List<PuzzleNodeInstance>();
        List<PuzzlePoppingMethod> hitMethods = new List<PuzzlePoppingMethod>();
        foreach (PuzzleNodeInstance node in PopList)
        {
            PuzzlePoppingMethod neighbourMethod = new PuzzlePoppingMethod(mDamage, node.Value, node.Type, PuzzlePoppingMethod.ElimitateType.PlayerClick);
            neighbourMethod.PoppingGroup = this;
            neighbourMethod.NeighbourPopNode = node;
            if (node.StayingBlock == null || !node.CanPopNeighbour(neighbourMethod))
            {
                continue;
            }
            foreach (PuzzleScene.PuzzleDir dir in sDirs)
            {
                PuzzleBlockInstance block = node.StayingBlock.GetCoordNeighbour(dir) as PuzzleBlockInstance;
                if (block == null || block.StayingNode == null)
                {
                    continue;
                }
                PuzzleNodeInstance neighbour = block.StayingNode;
                if (PopList.Contains(neighbour) || hitNodes.Contains(neighbour))
                {
                    continue;
                }
                hitNodes.Add(neighbour);
                hitMethods.Add(neighbourMethod);
            }
        }

        if (mTrigger.IsItemNode())
        {
            PopItems();
        }
        else
        {
            PopNormals();
        }

        for (int i = 0; i < hitNodes.Count; i++)
        {
            PuzzleNodeInstance neighbour = hitNodes[i];
            if (neighbour.CanPoppedByNeighbour(hitMethods[i]) && neighbour.CanPop(hitMethods[i]))
            {
                neighbour.Pop(hitMethods[i]);
            }
        }

        Report();
    }

    private PuzzlePoppingMethod CreateMemberMethod(PuzzleNodeInstance node)
    {
        PuzzlePoppingMethod.ElimitateType type = node == mTrigger ? PuzzlePoppingMethod.ElimitateType.PlayerClick : PuzzlePoppingMethod.ElimitateType.Chain;
        PuzzlePoppingMethod method = new PuzzlePoppingMethod(mDamage, node.Value, node.Type, type);
        method.PoppingGroup = this;
        method.NeighbourPopNode = node;
        return method;
    }

    /// <summary>
    /// Pops every member; when the group leaves an item, the tapped piece is counted as collected
    /// and replaced by the item instead of popping.
    /// </summary>
    private void PopNormals()
    {
        bool merge = IsMergeToItem();
        foreach (PuzzleNodeInstance node in new List<PuzzleNodeInstance>(PopList))
        {
            if (merge && node == mTrigger)
            {
                continue;
            }
            PuzzlePoppingMethod method = CreateMemberMethod(node);
            if (node.CanPop(method))
            {
                node.Pop(method);
            }
        }

        if (merge)
        {
            PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
            key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
            key.Prop.Item = GetMergeItem();
            key.Prop.Value = mTrigger.Value;
            key.Force = true;
            key.GeneratingEff = "LocalEff";
            foreach (PuzzleNodeInstance node in PopList)
            {
                key.SourceBlocks.Add(node);
            }

            mTrigger.PopMethod = CreateMemberMethod(mTrigger);
            GameMain.Instance.PreNodeDropOut(mTrigger);
            GameMain.Instance.OnNodeDropOut(mTrigger);
            Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.SFXItemMerge, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
            TriggerBlock.ExecuteKey(key);
        }
    }

    /// <summary>
    /// Touching items are used up into the tapped one, which then fires the merged blast.
    /// </summary>
    private void PopItems()
    {
        PuzzleNodeInstance.ItemType merged = GetMergedItem();
        foreach (PuzzleNodeInstance node in new List<PuzzleNodeInstance>(PopList))
        {
            if (node == mTrigger)
            {
                continue;
            }
            PuzzleNodeItem item = node as PuzzleNodeItem;
            if (item != null)
            {
                item.UseUp();
            }
            PuzzlePoppingMethod method = CreateMemberMethod(node);
            if (node.CanPop(method))
            {
                node.Pop(method);
            }
        }

        if (merged == PuzzleNodeInstance.ItemType.All && mTrigger.Item != PuzzleNodeInstance.ItemType.All)
        {
            foreach (PuzzleNodeInstance node in PopList)
            {
                if (node.Item == PuzzleNodeInstance.ItemType.All)
                {
                    mTrigger.Value = node.Value;
                }
            }
        }
        mTrigger.Item = merged;
        PuzzlePoppingMethod triggerMethod = CreateMemberMethod(mTrigger);
        if (mTrigger.CanPop(triggerMethod))
        {
            mTrigger.Pop(triggerMethod);
        }
    }
}
