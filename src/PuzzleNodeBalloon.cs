/*
 * A node that covers a 2x2 square: its own block plus three sub-nodes bound to the neighbouring
 * blocks. A pop that arrives through any sub-node is sent to this node's Pop, and Die takes the
 * sub-nodes down with it. Only Item or PuzzleItem pops are accepted. The last popping method is
 * remembered, so the same method object reaching it through several blocks counts once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeBalloon : PuzzleNodeInstance 
{
	List<PuzzleSubNode> mSubNodes = new List<PuzzleSubNode>();
	/// <summary>
	/// Set by Pop and compared by reference in IsPopedByPopMethod.
	/// </summary>
	private PuzzlePoppingMethod mCurrentPopMethod = null;

	public PuzzleNodeBalloon( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	: base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
		
		// Walks around the square: the block to the right becomes index 1, the block below that
		// becomes index 2, and the block to its left, under this one, becomes index 3.
		PuzzleBlock subBlock = block.GetCoordNeighbour( PuzzleScene.PuzzleDir.Right );
		AddSubNode( subBlock, this, 1 );
		
		subBlock = subBlock.GetCoordNeighbour( PuzzleScene.PuzzleDir.Down );
		AddSubNode( subBlock, this, 2 );
		
		subBlock = subBlock.GetCoordNeighbour( PuzzleScene.PuzzleDir.Left );
		AddSubNode( subBlock, this, 3 );
	}
	
	private void AddSubNode( PuzzleBlock block, PuzzleNode holder, int idx )
	{
		NodeKey key = new NodeKey();
		// Sub-nodes get a key of type None and reach back to this node through the holder
		// reference passed to PuzzleSubNode.
		key.Prop.Type = NodeType.None;
		
		PuzzleSubNode subNode = new PuzzleSubNode( key, block, this, idx );
		
		// The sub-node is bound to and placed on its block, and it is kept in mSubNodes so that
		// Die can remove it with the balloon.
		block.BindNode( subNode );
		block.Stay( subNode );
		
		mSubNodes.Add( subNode );
	}

	public override bool CanPopFromSubNode(PuzzlePoppingMethod popMethod, int index)
	{
		return CanPop(popMethod);
	}

	public override void Die ()
	{
		foreach ( PuzzleNode node in mSubNodes ) {
			node.Die();
		}
		
		base.Die();
	}
	
	public override bool CanPopNeighbour ( PuzzlePoppingMethod popMethod )
	{
		return false;
	}


	public override bool CanDrop ()
	{
		return false;
	}

	public override bool CanGenerateItem ()
	{
		return false;
	}
	
	public override bool IsNormalNode ()
	{
		return false;
	}
	public override bool IsSpeciallyNode ()
	{
		return true;
	}

	public override bool CanLockBelt ()
	{
		return true;
	}

	public override bool PoppableByNeighbour ( PuzzlePoppingMethod popMethod )
	{
		return Popable( popMethod );
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node )
	{
		return false;
	}

	public override bool CanBePopped ()
	{
		return base.CanBePopped () && 
			this.HitPoint == 1;
	}


	public override void PopFromSubNode(PuzzlePoppingMethod popMethod, int index)
	{		
		Pop(popMethod);
	}

	public override void OnPuzzleEnd ()
	{
		base.OnPuzzleEnd ();
	}

	public override void Pop(PuzzlePoppingMethod popMethod)
	{
		base.Pop(popMethod);
		// Stored so that a later CanPop with this same method object returns false; for example,
		// one blast covering two of the balloon's blocks pops it only once.
		mCurrentPopMethod = popMethod;
	}
	
	public override bool CanPop ( PuzzlePoppingMethod popMethod )
	{
		return base.CanPop ( popMethod )	
			&& IsItemOrPuzzleItem( popMethod ) 
			&& !IsPopedByPopMethod( popMethod );
	}

	private bool IsItemOrPuzzleItem( PuzzlePoppingMethod popMethod )
	{	
		return popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.Item 
			|| popMethod.PoppingType == PuzzlePoppingMethod.ElimitateType.PuzzleItem;
	}

	private bool IsPopedByPopMethod( PuzzlePoppingMethod popMethod )
	{
		return popMethod != null && popMethod == mCurrentPopMethod;
	}
	
	public override Vector3 GetPuzzleItemHitPoint()
	{
		// Aims puzzle items half a block width to the right of this block, the horizontal centre
		// of the square, and converts that point from the parent's local space to world space.
		return ( StayingBlock.SceneBlock.transform.parent.TransformPoint( StayingBlock.SceneBlock.transform.localPosition + new Vector3( (GameMain.Instance.GetBlockSize(0).x * 0.5f), 0f, 0 )));
	}
}
