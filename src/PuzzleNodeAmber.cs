/*
 * A normal-node variant that reports itself as special rather than normal and returns false from
 * ContinuousTo for every node; everything else is inherited.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeAmber : PuzzleNodeNormal
{
	public PuzzleNodeAmber( NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	: base( key, block, subBlocks ){
	}

	public override bool IsNormalNode ()
	{
		return false;
	}
	
	public override bool IsSpeciallyNode ()
	{
		return true;
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node )
	{
		return false;
	}
}
