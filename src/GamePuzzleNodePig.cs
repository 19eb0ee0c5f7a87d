/*
 * Declares no members, so it behaves exactly as GamePuzzleNode.
 */
using UnityEngine;



public class GamePuzzleNodePig : GamePuzzleNode
{

}
