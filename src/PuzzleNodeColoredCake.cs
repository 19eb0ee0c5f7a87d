/*
 * A colored variant of the locker node. It takes its color Value from the key, replacing the None
 * set by the base constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeColoredCake : PuzzleLockerNodeNoneColor
{
	public PuzzleNodeColoredCake( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
		Value = key.Prop.Value;
	}
	
	
	public override bool CanDrop()
	{
		return false;
	}
	
	public override bool CanGenerateItem ()
	{
		return false;
	}
	
	public override bool Popable ( PuzzlePoppingMethod popMethod )
	{
		// Every popping type affects it except None and Chain.
		return popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.None 
			&& popMethod.PoppingType != PuzzlePoppingMethod.ElimitateType.Chain;
	}
	
	public override bool IsNormalNode ()
	{
		return false;
	}
	
	public override bool IsSpeciallyNode ()
	{
		return true;
	}

	/// <summary>
	/// A neighbour pop counts only when the popping method's Value equals this cake's Value.
	/// </summary>
	public override bool PoppableByNeighbour ( PuzzlePoppingMethod popMethod ) { 
		return Value == popMethod.Value;
	}

}
