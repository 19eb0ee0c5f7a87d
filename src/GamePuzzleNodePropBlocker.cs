/*
 * Declares no members, so it behaves exactly as GamePuzzleNodeCake, its base.
 */
using UnityEngine;



public class GamePuzzleNodePropBlocker : GamePuzzleNodeCake
{

}
