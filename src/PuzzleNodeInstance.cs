/*
 * Models one piece on the board and the rules that govern it. CreateNode turns a NodeKey into the
 * subclass for its type and places it on a block. The virtual rule methods give defaults that
 * subclasses narrow or widen. A pop stores the popping method and hands playback to the scene
 * view. Die marks the node dead and frees its block. The private lock and dead flags are read by
 * CanPop, CanDrop, CanBePopped and ContinuousTo, so a locked or dead node neither pops, falls nor
 * groups. Update runs each frame to drive a delayed self pop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece on the board: its kind, colour, item and hit points, the block it stays on, its view,
/// and the rules that decide how it groups, pops, takes neighbour hits and falls.
/// </summary>
public class PuzzleNodeInstance : PuzzleNode
{
    public enum NodeType
    {
        None,
        Normal,
        DropCollect,
        PopToCombo,
        PopByNeighbour,
        MagicBall,
        PropBlocker,
        Item,
        LockedNone,
        DropCake,
        LockedNormal,
        LockedColored,
        Mole,
        Elephant,
        LockedExpanding,
        PoppenByItem,
        Calabash,
        Frozen,
        Ash,
        Fire,
        Blocker,
        WaterGun,
        PoppenByItemLocked,
        Universal,
        Drag,
        Bucket,
        JamBox,
        IceHole,
        Laser,
        Plant,
        NodeGenerator,
        Gift,
        SnowMan,
        BigRocket,
        TargetRocket,
        BubbleGenerator,
        Owl,
        Gum,
        Balloon,
        Dummy,
        SunFlower,
        Amber
    }

    /// <summary>
    /// Colours count from 0 so views can index sprite lists with them.
    /// </summary>
    public enum NodeValue
    {
        /// <summary>
        /// None is -1 so that the colours start at 0; ChangeFromIntToNodeValue and the ally's
        /// energy bit mask (1 &lt;&lt; value) both rely on Blue being 0.
        /// </summary>
        None = -1,
        Blue = 0,
        Green = 1,
        Purple = 2,
        Red = 3,
        Yellow = 4,
        Orange = 5
    }

    public enum ItemType
    {
        None,
        H1,
        V1,
        HV1,
        Area3,
        All,
        Combo,
        /// <summary>
        /// The Merged_ values are only produced when touching items are merged by a tap group; they
        /// are never made from a normal group.
        /// </summary>
        Merged_HV1,
        Merged_HV3,
        Merged_Area5,
        Merged_All_All
    }

    /// <summary>
    /// One value per kind of state a node can carry (fence, jam, ...).
    /// </summary>
    public enum NodeState
    {
        Fence,
        Jam,
        Bomb,
        AutoChain,
        Helmet,
        Poison,
        Recover
    }

    /// <summary>
    /// What a node is made from. HitPoint also carries a direction (laser, plant) or colour digits
    /// (rocket) for some kinds.
    /// </summary>
    [Serializable]
    public class NodeInitProp
    {
        /// <summary>
        /// Unity serializes enum fields by their numeric value, so reordering NodeType or NodeValue
        /// changes what stored level data means.
        /// </summary>
        public NodeType Type = NodeType.Normal;
        public NodeValue Value = NodeValue.None;
        public ItemType Item = ItemType.None;
        public bool Combo;
        public int CollectionId;
        public int HitPoint;
    }

    /// <summary>
    /// A request to put a node on a block.
    /// </summary>
    public class NodeKey
    {
        /// <summary>
        /// Created here so that callers can fill Prop's fields directly without a null check.
        /// </summary>
        public NodeInitProp Prop = new NodeInitProp();
        public bool Force;
        public float AutoPopDelay;
        public string GeneratingEff;
        /// <summary>
        /// Holds nodes despite its name; the tap group adds every member it merged from when it
        /// builds an item.
        /// </summary>
        public List<PuzzleNode> SourceBlocks = new List<PuzzleNode>();
    }

    public NodeType Type;
    public NodeValue Value { get; set; }
    public ItemType Item;
    public int HitPoint;
    public float AutoPopDelay;
    public NodeKey GeneratedKey;
    /// <summary>
    /// The last method this node was popped with; CanPop compares it by reference so the same
    /// method object cannot pop the node twice.
    /// </summary>
    public PuzzlePoppingMethod PopMethod;
    public List<PuzzleState> PuzzleStatus = new List<PuzzleState>();
    /// <summary>
    /// Set to null by Die; CanPop requires it to be non-null.
    /// </summary>
    public PuzzleBlockInstance StayingBlock;
    public GamePuzzleNode SceneNode;
    public List<PuzzleBlockInstance> DroppingTargets = new List<PuzzleBlockInstance>();

    private bool mLocked;
    private bool mDead;

    /// <summary>
    /// Copies the key's props into fields that can change later, and keeps the key so
    /// GetCollectionId can still read the original CollectionId; block and subBlocks are not used
    /// here.
    /// </summary>
    public PuzzleNodeInstance(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
    {
        GeneratedKey = key;
        Type = key.Prop.Type;
        Value = key.Prop.Value;
        Item = key.Prop.Item;
        HitPoint = key.Prop.HitPoint;
        AutoPopDelay = key.AutoPopDelay;
    }

    /// <summary>
    /// Builds the model class for the key's type, puts it on the block and returns it. Type None
    /// makes nothing (sub-nodes are made by the pieces that own them).
    /// </summary>
    public static PuzzleNodeInstance CreateNode(NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks)
    {
        // Any type without a case, such as None, leaves this null, so nothing is bound and null is
        // returned.
        PuzzleNodeInstance node = null;
        switch (key.Prop.Type)
        {
            case NodeType.Normal:
                // A normal key with Combo set makes the combo subclass instead of a plain normal.
                if (key.Prop.Combo)
                {
                    node = new PuzzleNodeCombo(key, block, subBlocks);
                }
                else
                {
                    node = new PuzzleNodeNormal(key, block, subBlocks);
                }
                break;
            case NodeType.LockedNormal:
                node = new PuzzleNodeNormal(key, block, subBlocks);
                // The fence gets at least one hit point: HitPoint 0 or a negative value gives a
                // fence of 1, while HitPoint 3 gives 3.
                node.PuzzleStatus.Add(new PuzzleState(NodeState.Fence, Mathf.Max(1, key.Prop.HitPoint)));
                break;
            case NodeType.DropCollect:
            case NodeType.Drag:
                node = new PuzzleNodeDrag(key, block, subBlocks);
                break;
            case NodeType.PopToCombo:
                node = new PuzzleNodePopToCombo(key, block, subBlocks);
                break;
            case NodeType.PopByNeighbour:
                // A colourless key makes the plain neighbour-hit piece; a coloured key makes the
                // variant that takes the colour into account.
                if (key.Prop.Value == NodeValue.None)
                {
                    node = new PuzzleNodePopByNeighbour(key, block, subBlocks);
                }
                else
                {
                    node = new PuzzleNodePopColorNeighbour(key, block, subBlocks);
                }
                break;
            case NodeType.Dummy:
                node = new PuzzleNodePopByNeighbour(key, block, subBlocks);
                break;
            case NodeType.MagicBall:
            case NodeType.Calabash:
                node = new PuzzleNodeColoredDrop(key, block, subBlocks);
                break;
            case NodeType.PropBlocker:
                node = new PuzzleNodePropBlocker(key, block, subBlocks);
                break;
            case NodeType.Item:
                node = new PuzzleNodeItem(key, block, subBlocks);
                break;
            case NodeType.LockedNone:
            case NodeType.JamBox:
            case NodeType.Frozen:
            case NodeType.Ash:
            case NodeType.Fire:
            case NodeType.Blocker:
            case NodeType.WaterGun:
                node = new PuzzleLockerNodeNoneColor(key, block, subBlocks);
                break;
            case NodeType.DropCake:
                node = new PuzzleNodeDropCake(key, block, subBlocks);
                break;
            case NodeType.LockedColored:
                node = new PuzzleNodeColoredCake(key, block, subBlocks);
                break;
            case NodeType.Mole:
            case NodeType.Elephant:
                node = new PuzzleCharacterNodeMole(key, block, subBlocks);
                break;
            case NodeType.LockedExpanding:
                node = new PuzzleNodeExpending(key, block, subBlocks);
                break;
            case NodeType.PoppenByItem:
                node = new PuzzleNodePopByItem(key, block, subBlocks);
                break;
            case NodeType.PoppenByItemLocked:
                node = new PuzzleNodePopByItemLocked(key, block, subBlocks);
                break;
            case NodeType.Universal:
                node = new PuzzleNodeUniversal(key, block, subBlocks);
                break;
            case NodeType.Bucket:
                node = new PuzzleNodeBucket(key, block, subBlocks);
                break;
            case NodeType.IceHole:
                node = new PuzzleNodeIceHole(key, block, subBlocks);
                break;
            case NodeType.Laser:
                node = new PuzzleNodeLaser(key, block, subBlocks);
                break;
            case NodeType.Plant:
                node = new PuzzleNodePlant(key, block, subBlocks);
                break;
            case NodeType.NodeGenerator:
                node = new PuzzleNodeGenerator(key, block, subBlocks);
                break;
            case NodeType.Gift:
            case NodeType.BubbleGenerator:
                node = new PuzzleNodeGift(key, block, subBlocks);
                break;
            case NodeType.SnowMan:
                node = new PuzzleNodeSnowMan(key, block, subBlocks);
                break;
            case NodeType.BigRocket:
            case NodeType.TargetRocket:
                node = new PuzzleNodeRocket(key, block, subBlocks);
                break;
            case NodeType.Owl:
                node = new PuzzleNodeOwl(key, block, subBlocks);
                break;
            case NodeType.Gum:
                node = new PuzzleNodeGum(key, block, subBlocks);
                break;
            case NodeType.Balloon:
                node = new PuzzleNodeBalloon(key, block, subBlocks);
                break;
            case NodeType.SunFlower:
                node = new PuzzleNodeSunFlower(key, block, subBlocks);
                break;
            case NodeType.Amber:
                node = new PuzzleNodeAmber(key, block, subBlocks);
                break;
        }

        // With a null block the node is built but not placed, and the caller must place it;
        // otherwise it is bound first and then set to stay on the block.
        if (node != null && block != null)
        {
            block.BindNode(node);
            block.Stay(node);
        }
        return node;
    }

    /// <summary>
    /// Maps the digits 1..6 to the colours in their order; anything else is None.
    /// </summary>
    public static NodeValue ChangeFromIntToNodeValue(int digit)
    {
        if (digit >= 1 && digit <= 6)
        {
            // Subtracting 1 lines the digits up with the colour values, so 4 gives 3 (Red) and 1
            // gives 0 (Blue); 0 or 7 fall through to None.
            return (NodeValue)(digit - 1);
        }
        return NodeValue.None;
    }

    #region Rules
    public virtual bool CanPop(PuzzlePoppingMethod popMethod)
    {
        // The cast to object forces reference equality, so a piece covering several cells of one
        // group gets a single hit from the group's shared method object.
        return Popable(popMethod)
            && !mLocked
            && !mDead
            && StayingBlock != null
            && !IsInState(GamePuzzleNodeFSM.StateUniqueId.DroppingOut)
            && (object)PopMethod != (object)popMethod;
    }

    public virtual bool Popable(PuzzlePoppingMethod popMethod)
    {
        // The base accepts any method whose type is not None; subclasses narrow this, for example
        // the laser accepts only SelfPop.
        return popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.None;
    }

    /// <summary>
    /// Plain pieces are not hit by their neighbours' pops.
    /// </summary>
    public virtual bool PoppableByNeighbour(PuzzlePoppingMethod popMethod)
    {
        return false;
    }

    public virtual bool CanPoppedByNeighbour(PuzzlePoppingMethod popMethod)
    {
        // A subclass only has to opt in through PoppableByNeighbour; the lock and dead checks are
        // added here.
        return PoppableByNeighbour(popMethod) && !mLocked && !mDead;
    }

    public virtual bool CanPopNeighbour(PuzzlePoppingMethod popMethod)
    {
        return true;
    }

    public virtual void Pop(PuzzlePoppingMethod popMethod)
    {
        // PopMethod is stored before DoPop, so any CanPop check made during the pop with the same
        // method is refused.
        PopMethod = popMethod;
        DoPop(popMethod);
    }

    /// <summary>
    /// Hands the pop to the view, which asks the states, plays it and drops the node out.
    /// </summary>
    protected virtual void DoPop(PuzzlePoppingMethod method)
    {
        if (SceneNode != null)
        {
            SceneNode.Pop();
        }
    }

    public virtual void DoDamage(int d)
    {
        // The result is not clamped: a node with 1 hit point hit for 2 drops to -1.
        HitPoint -= d;
    }

    public virtual bool CanBePopped()
    {
        return !mLocked && !mDead;
    }

    public virtual bool CanDrop()
    {
        return !mLocked && !mDead;
    }

    public virtual bool CanDropOut()
    {
        return false;
    }

    public virtual bool CanGenerateItem()
    {
        return true;
    }

    public virtual bool CanLockBelt()
    {
        return false;
    }

    public virtual bool CanExpand()
    {
        return false;
    }

    public virtual bool CanBlockProp()
    {
        return false;
    }

    public virtual NodeKey GetExpandKey()
    {
        return null;
    }

    public virtual bool IsNormalNode()
    {
        // Checks Type, so LockedNormal counts as well; PuzzleNodeNormal overrides this to return
        // true regardless of type, and fixed pieces return false.
        return Type == NodeType.Normal || Type == NodeType.LockedNormal;
    }

    public virtual bool IsSpeciallyNode()
    {
        return false;
    }

    public virtual bool IsComboNode()
    {
        return false;
    }

    public bool IsItemNode()
    {
        return Type == NodeType.Item;
    }

    /// <summary>
    /// Two pieces join one group when both are normal, unlocked and of the same colour.
    /// </summary>
    public virtual bool ContinuousTo(PuzzleNodeInstance node)
    {
        // Both pieces must be normal and unlocked and must share a real colour: two unlocked Blue
        // normals join, while a piece with colour None never joins anything.
        return node != null
            && Value != NodeValue.None
            && node.Value == Value
            && IsNormalNode()
            && node.IsNormalNode()
            && !mLocked
            && !node.mLocked;
    }

    /// <summary>
    /// For a one-cell node every sub-cell index means the node itself; multi-cell pieces override
    /// these methods.
    /// </summary>
    public virtual bool CanPopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        return CanPop(popMethod);
    }

    public virtual void PopFromSubNode(PuzzlePoppingMethod popMethod, int index)
    {
        Pop(popMethod);
    }

    public virtual bool IsOccupiedNode(int index = 0)
    {
        return true;
    }

    public virtual PuzzleNode GetEffectiveNode()
    {
        return this;
    }

    public virtual PuzzleNodeInstance GetTouchPuzzleNode(int x, int y)
    {
        return this;
    }

    /// <summary>
    /// World point half a block above the block this node stays on.
    /// </summary>
    public virtual Vector3 GetPuzzleItemHitPoint()
    {
        // Needs StayingBlock and its scene block, so it cannot be called after Die.
        Transform t = StayingBlock.SceneBlock.transform;
        // The half block height is added in the parent's local space before converting to world
        // space, so the point follows the board's transform.
        return t.parent.TransformPoint(t.localPosition + new Vector3(0f, 0.5f * GameMain.Instance.GetBlockSize(0).y, 0f));
    }

    /// <summary>
    /// Called on every node at the end of a turn; states count their turns here.
    /// </summary>
    public virtual void OnPuzzleEnd()
    {
        foreach (PuzzleState state in PuzzleStatus)
        {
            // Each state counts its own turns; subclasses that override this, like the owl, call
            // the base first.
            state.OnTurnEnd();
        }
    }

    public override void Die()
    {
        // Makes a repeated Die a no-op, so SceneNode.Kill runs only once.
        if (mDead)
        {
            return;
        }
        mDead = true;
        // Must run before StayingBlock is cleared, because QuitBlock reads it.
        QuitBlock();
        StayingBlock = null;
        DroppingTargets.Clear();
        if (SceneNode != null)
        {
            SceneNode.Kill();
        }
    }
    #endregion

    /// <summary>
    /// Frees the block (if it still holds this node) so it can be refilled while the view leaves.
    /// </summary>
    public void QuitBlock()
    {
        if (StayingBlock != null)
        {
            // A slot is only cleared while it still points at this node, so a node already placed
            // on the block is left alone.
            if (StayingBlock.StayingNode == this)
            {
                StayingBlock.StayingNode = null;
            }
            if (StayingBlock.BindingNode == this)
            {
                StayingBlock.BindingNode = null;
            }
        }
    }

    /// <summary>
    /// Counts a pending auto pop down and pops the node by itself when it runs out. Also gives each
    /// live state a view on the node's view.
    /// </summary>
    public void Update(GameFrameInfo frameInfo)
    {
        if (SceneNode != null)
        {
            // Runs every frame while a view exists, so states added after the view was created
            // also get attached.
            foreach (PuzzleState state in PuzzleStatus)
            {
                state.AttachView(SceneNode);
            }
        }

        if (AutoPopDelay > 0.0f)
        {
            // Counts down in seconds of frame time; a 0.5 delay at 60 frames a second fires after
            // about 30 frames.
            AutoPopDelay -= Time.deltaTime;
            if (AutoPopDelay <= 0.0f)
            {
                // Clamping to zero stops the countdown, so if CanPop refuses the self pop at that
                // moment, it is not tried again.
                AutoPopDelay = 0.0f;
                PuzzlePoppingMethod method = CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.SelfPop);
                if (CanPop(method))
                {
                    Pop(method);
                }
            }
        }
    }

    public PuzzlePoppingMethod CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType type)
    {
        // Damage 1 with this node's own colour and type; the node itself is recorded as the source
        // of the pop.
        PuzzlePoppingMethod method = new PuzzlePoppingMethod(1, Value, Type, type);
        method.NeighbourPopNode = this;
        return method;
    }

    public int GetCollectionId()
    {
        return GeneratedKey.Prop.CollectionId;
    }

    public bool HaveFence()
    {
        foreach (PuzzleState state in PuzzleStatus)
        {
            // Fence states that have run out are ignored, so a broken fence no longer counts.
            if (state.State == NodeState.Fence && !state.IsDead())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A locked node is held by an effect (laser, mole): it neither pops, groups nor falls.
    /// </summary>
    public void Lock()
    {
        // Sets only the model flag; IsInState reports Locked from it even without a view.
        mLocked = true;
    }

    public void UnLock()
    {
        mLocked = false;
    }

    public bool IsInState(GamePuzzleNodeFSM.StateUniqueId id)
    {
        // The Locked state is answered from the flag; every other state id needs a view with a
        // state machine and is false without one.
        if (id == GamePuzzleNodeFSM.StateUniqueId.Locked && mLocked)
        {
            return true;
        }
        return SceneNode != null && SceneNode.FSM != null && SceneNode.FSM.IsInState(id);
    }
}
