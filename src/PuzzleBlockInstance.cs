using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid cell of the running board: its view, its scene, whether it is a hole (and whether
/// falling pieces and beams cross it), whether it spawns new pieces, and the creation of a piece
/// from a key.
/// </summary>
public class PuzzleBlockInstance : PuzzleBlock
{
    public GamePuzzleBlock SceneBlock;
    public PuzzleSceneInstance SceneInstance;
    public bool InvalidBlock;
    public bool CanPass;
    public bool CanGenerateNewNode;

    public PuzzleBlockInstance(PuzzleSceneInstance scene, int x, int y)
        : base(x, y)
    {
        SceneInstance = scene;
    }

    protected override PuzzleBlock FindBlock(int x, int y)
    {
        return SceneInstance.GetBlock(x, y);
    }

    public override bool ValidBlock()
    {
        return !InvalidBlock;
    }

    /// <summary>
    /// Called by a node's view when its pop resolves here: the cell's dirt goes with it.
    /// </summary>
    public void PostPopNode(PuzzleNodeInstance node)
    {
        if (SceneBlock != null)
        {
            SceneBlock.RemoveDirty();
        }
    }

    /// <summary>
    /// Creates the key's node on this block with its view. An occupied block is only replaced when
    /// the key forces it.
    /// </summary>
    public void ExecuteKey(PuzzleNodeInstance.NodeKey key)
    {
        if (StayingNode != null)
        {
            if (!key.Force)
            {
                return;
            }
            StayingNode.Die();
        }

        PuzzleNodeInstance node = PuzzleNodeInstance.CreateNode(key, this, null);
        if (node == null || SceneBlock == null)
        {
            return;
        }

        GameObject go = GameMain.Instance.LoadNode(key.Prop);
        if (go == null)
        {
            return;
        }
        GamePuzzleNode view = go.GetComponent<GamePuzzleNode>();
        view.NodeInstance = node;
        node.SceneNode = view;
        go.transform.SetParent(SceneBlock.transform, false);
        view.Reset();
    }
}
