/*
 * A subclass that adds no behaviour to the base puzzle state view.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using BattleCombat;


public class GamePuzzleStateAutoChain : GamePuzzleState
{
}
