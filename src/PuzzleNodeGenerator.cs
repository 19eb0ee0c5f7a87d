/*
 * A special node that only SelfPop methods can affect. Pop applies the method's damage, and at
 * zero or fewer hit points it turns off generation on its block and runs the base pop. It never
 * pops neighbours, drops, generates items or reacts to neighbour pops.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeGenerator : PuzzleNodeInstance {

	public PuzzleNodeInstance LastGenerated;

	public PuzzleNodeGenerator( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
		Value = key.Prop.Value;
	}

	public override bool Popable ( PuzzlePoppingMethod method )
	{
		return method.PoppingType == PuzzlePoppingMethod.ElimitateType.SelfPop;  
	}

	public override void Pop ( PuzzlePoppingMethod popMethod )
	{
		// Pops that leave HitPoint above zero only take damage, and the base Pop is not called.
		DoDamage( popMethod.Damage );
		// Damage that takes it to zero or past it removes it.
		if( HitPoint <= 0 )	{
			// Generation on the block is switched off before the base pop. The base pop gets a new
			// SelfPop method rather than the incoming one.
			StayingBlock.CanGenerateNewNode = false;
			base.Pop( CreatePoppingMethod( PuzzlePoppingMethod.ElimitateType.SelfPop) );
		}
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
		return false;
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node )
	{
		return false;
	}

}
