/*
 * A node with two hit points that can drop only while undamaged. It always counts as poppable,
 * both directly and by neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeGum : PuzzleNodeInstance
{	
	public PuzzleNodeGum( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = 2;
	}
	
	public override bool CanDrop ()
	{
		// Once HitPoint is no longer 2, the node cannot drop.
		return (HitPoint == 2) && base.CanDrop ();
	}
	
	public override bool CanBePopped ()
	{
		return true;
	}
	
	public override bool CanPoppedByNeighbour ( PuzzlePoppingMethod popMethod )
	{
		return true;
	}
	
}
