/*
 * A locker node that starts with one hit point and can expand while it is not fenced. The new node
 * it expands into gets a forced LockedExpanding key. It refuses neighbour pops that come from a
 * node which is itself fenced.
 */
using System.Collections.Generic;

public class PuzzleNodeExpending : PuzzleLockerNodeNoneColor
{	

	public PuzzleNodeExpending( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	: base( key, block, subBlocks )
	{	
		// Fixed at 1, overriding the key's value set by the base constructor, so the HitPoint part
		// of CanBePopped holds from the start.
		HitPoint = 1;
	}
	
	public override bool CanExpand ()
	{
		return ! HaveFence();
	}

	public override bool IsNormalNode ()
	{
		return false;
	}
	
	public override bool CanPoppedByNeighbour ( PuzzlePoppingMethod popMethod )
	{	
		var poppingNode = popMethod.NeighbourPopNode as PuzzleNodeInstance;
		// Any Fence state on the popping neighbour blocks the pop; otherwise the base rule
		// decides.
		foreach ( PuzzleState state in poppingNode.PuzzleStatus ) {
			if ( state.State == PuzzleNodeInstance.NodeState.Fence ) {
				return false;
			}
		}
				
		return base.CanPoppedByNeighbour ( popMethod );
	}
	
	public override PuzzleNodeInstance.NodeKey GetExpandKey()
	{
		PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
		key.Prop.Type = PuzzleNodeInstance.NodeType.LockedExpanding;
		key.Force = true;
		return key;
	}
	
	public override bool IsSpeciallyNode ()
	{
		return true;
	}
	
	public override bool CanLockBelt ()
	{
		return true;
	}
}
