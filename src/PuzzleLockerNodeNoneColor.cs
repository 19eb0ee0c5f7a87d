/*
 * A colorless locker node that cannot drop, connect to other nodes or generate items, and can lock
 * belts. Each pop damages it unless it is fenced. Neighbour pops use the same Popable check as
 * direct pops.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleLockerNodeNoneColor : PuzzleNodeInstance
{
	public PuzzleLockerNodeNoneColor( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
		Value = PuzzleNodeInstance.NodeValue.None;
	}

	protected override void DoPop( PuzzlePoppingMethod method )
	{
		// A fence absorbs the damage, but the base pop step still runs in both cases.
		if( !HaveFence() ) {
			DoDamage( method.Damage );
		}

		base.DoPop( method );
	}
	
	public override bool CanDrop()
	{	
		return false;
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
	/// Example: a locker created with HitPoint 3 reports false here until its hit points come down
	/// to exactly 1.
	/// </summary>
	public override bool CanBePopped ()
	{
		return base.CanBePopped () && 
			this.HitPoint == 1;
	}
}
