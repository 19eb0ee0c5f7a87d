using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View of a combo piece, and the helper that turns a random normal piece into a combo piece.
/// </summary>
public class GamePuzzleComboNode : GamePuzzleNode
{
    public enum RandomType
    {
        None = 0,
    }

    /// <summary>
    /// Turns one random idle, non-combo normal piece of colour <paramref name="fromValue"/> (None =
    /// any colour) into a combo piece of colour <paramref name="toValue"/>, made by the piece on
    /// <paramref name="from"/>. Returns false when no such piece is on the board.
    /// </summary>
    public static bool RandomAComboNode(GamePuzzleBlock from, PuzzleNodeInstance.NodeValue fromValue, PuzzleNodeInstance.NodeValue toValue, RandomType type)
    {
        List<PuzzleBlockInstance> blocks = from.BlockInstance.SceneInstance.GetNormalBlocks(fromValue, true, null, false, null, true);
        if (blocks.Count == 0)
        {
            return false;
        }
        PuzzleBlockInstance target = blocks[Random.Range(0, blocks.Count)];

        PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
        key.Force = true;
        key.Prop.Type = PuzzleNodeInstance.NodeType.Normal;
        key.Prop.Value = toValue;
        key.Prop.Combo = true;
        key.GeneratingEff = "FX_ExchangeCombo";
        if (from.BlockInstance.StayingNode != null)
        {
            key.SourceBlocks.Add(from.BlockInstance.StayingNode);
        }
        target.ExecuteKey(key);
        return true;
    }
}
