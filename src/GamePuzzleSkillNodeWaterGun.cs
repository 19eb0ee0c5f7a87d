/*
 * An empty subclass of GamePuzzleNode that declares no members.
 */
using UnityEngine;
using CitrusFramework;


public class GamePuzzleSkillNodeWaterGun : GamePuzzleNode
{
}
