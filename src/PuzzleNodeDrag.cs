/*
 * A colorless node that no popping method can pop. It never continues to another node and reports
 * true from CanDropOut.
 */
using System.Collections.Generic;

public class PuzzleNodeDrag : PuzzleNodeInstance{
	public PuzzleNodeDrag( PuzzleNodeInstance.NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	: base ( key, block, subBlocks ) {
		Value = PuzzleNodeInstance.NodeValue.None;
	}
	
	public override bool ContinuousTo ( PuzzleNodeInstance node)
	{
		return false;
	}

	public override bool Popable ( PuzzlePoppingMethod method )
	{
		return false;
	}
	
	public override bool CanDropOut ()
	{
		return true;
	}

}
