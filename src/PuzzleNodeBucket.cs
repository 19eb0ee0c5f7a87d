/*
 * A special node with a fixed starting hit point count. It never pops neighbours, drops, generates
 * items or continues to other nodes. Neighbours can pop it whenever Popable allows.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeBucket : PuzzleNodeInstance
{
	/// <summary>
	/// Starting HitPoint, used in place of the value in the key.
	/// </summary>
	public const int TriggerCount = 3;

	public PuzzleNodeBucket( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = TriggerCount;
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

	public override bool PoppableByNeighbour ( PuzzlePoppingMethod popMethod )
	{
		return Popable( popMethod );
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node )
	{
		return false;
	}
}
