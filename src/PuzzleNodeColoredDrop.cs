/*
 * A colored special node that accepts every pop type except None or Chain. It reacts to neighbour
 * pops only when their Value matches its own, and it completes the base pop only after its hit
 * points run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeColoredDrop: PuzzleNodeInstance
{
	public PuzzleNodeColoredDrop( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks )
	{
		HitPoint = key.Prop.HitPoint;
	}
	
	public override bool CanGenerateItem ()
	{
		return false;
	}
	
	public override bool Popable ( PuzzlePoppingMethod popMethod )
	{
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

	protected override void DoPop ( PuzzlePoppingMethod method )
	{
		// Every accepted pop deals damage. While HitPoint stays above 0, the base pop is skipped
		// and the node remains.
		DoDamage( method.Damage );
		
		if( HitPoint <= 0 ) {
			base.DoPop ( method );
		}
	}

	public override bool PoppableByNeighbour ( PuzzlePoppingMethod popMethod ) { 
		return Value == popMethod.Value;
	}
}
