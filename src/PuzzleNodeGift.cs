/*
 * A special node that takes its hit points from the key. Neighbours can pop it whenever Popable
 * allows, and it never continues to another node.
 */
using System.Collections.Generic;

public class PuzzleNodeGift : PuzzleNodeInstance {
	
	public PuzzleNodeGift( NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks ){
		HitPoint = key.Prop.HitPoint;
	}

	public override bool PoppableByNeighbour ( PuzzlePoppingMethod popMethod )
	{
		return Popable( popMethod );
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node )
	{
		return false;
	}

	public override bool IsSpeciallyNode ()
	{
		return true;
	}
}
