/*
 * A normal node that differs only in reporting true from IsComboNode.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleNodeCombo : PuzzleNodeNormal
{
	public PuzzleNodeCombo( NodeKey key, PuzzleBlock block, List<PuzzleBlock> subBlocks )
	:base( key, block, subBlocks ){
	}

	public override bool IsComboNode ()
	{
		return true;
	}
}
