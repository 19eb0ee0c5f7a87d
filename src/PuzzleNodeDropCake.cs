/*
 * Behaves like the colorless locker node: each pop damages it unless it is fenced, and it counts
 * as poppable only at one hit point. Unlike the locker, it leaves dropping to the base rule
 * instead of refusing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeDropCake : PuzzleNodeInstance
{
	public PuzzleNodeDropCake( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	: base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
		Value = PuzzleNodeInstance.NodeValue.None;
	}
	
	protected override void DoPop( PuzzlePoppingMethod method )
	{		
		if( !HaveFence() ) {
			DoDamage( method.Damage );
		}
		
		base.DoPop( method );
	}
	
	public override bool CanDrop()
	{	
		return base.CanDrop();
	}
	
	public override bool PoppableByNeighbour( PuzzlePoppingMethod popMethod )
	{
		return Popable( popMethod );
	}
	
	public override bool IsNormalNode()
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

	public override bool CanGenerateItem ()
	{
		return false;
	}

	public override bool CanLockBelt ()
	{
		return true;
	}
	
	/// <summary>
	/// Example: a cake created with HitPoint 3 reports false here until its HitPoint equals 1.
	/// </summary>
	public override bool CanBePopped ()
	{
		return base.CanBePopped () && 
				this.HitPoint == 1;
	}
}
