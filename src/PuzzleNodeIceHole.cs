/*
 * An expanding node that no popping method can pop directly. It keeps the expansion and fence
 * rules it inherits.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeIceHole : PuzzleNodeExpending
{
	public PuzzleNodeIceHole( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks ){
	}

	public override bool Popable ( PuzzlePoppingMethod method )
	{
		return false;
	}
	
}
