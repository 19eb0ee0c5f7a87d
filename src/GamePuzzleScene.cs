using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PuzzleScene;

/// <summary>
/// The board's view, on GameMain's PuzzleSceneRoot. InitLevel builds the board model for a level,
/// one cell view per block under BlockGrids (row 0 at the top), and the pieces; Update advances the
/// model while GameMain lets the scene run. GameMain's reset removes the cell views, so every
/// InitLevel builds the board anew.
/// </summary>
public class GamePuzzleScene : MonoBehaviour
{
    public GridLayoutGroup BlockGrids;
    [HideInInspector]
    public PuzzleSceneInstance SceneInstance;

    public void InitLevel(LevelData data)
    {
        SceneInstance = new PuzzleSceneInstance(data, this);

        GameMain main = GameMain.Instance;
        Vector2 cellSize = BlockGrids.cellSize;
        foreach (PuzzleBlock b in SceneInstance.PuzzleBlocks)
        {
            PuzzleBlockInstance block = b as PuzzleBlockInstance;
            GameObject prefab = HasCell(data.MoleHoles, block) ? Resources.Load<GameObject>("Puzzle/PuzzleBlockMoleHole") : main.PuzzleBlockPrefeb;
            GameObject go = Instantiate(prefab);
            go.name = "Block_" + block.Coord.x + "_" + block.Coord.y;
            go.transform.SetParent(BlockGrids.transform, false);
            RectTransform rect = go.transform as RectTransform;
            rect.sizeDelta = cellSize;
            rect.localPosition = new Vector3(block.Coord.x * cellSize.x, -block.Coord.y * cellSize.y, 0.0f);

            GamePuzzleBlock view = go.GetComponent<GamePuzzleBlock>();
            view.BlockInstance = block;
            block.SceneBlock = view;

            Image img = go.GetComponent<Image>();
            if (img != null)
            {
                img.enabled = !block.InvalidBlock;
            }
        }

        foreach (PuzzleBlock b in SceneInstance.PuzzleBlocks)
        {
            PuzzleBlockInstance block = b as PuzzleBlockInstance;
            string key = block.InvalidBlock ? string.Empty : GetOpenSides(block);
            Sprite edge;
            main.BlockEdgeDic.TryGetValue(key, out edge);
            block.SceneBlock.SetEdge(edge, key.Length > 0);
        }

        foreach (LevelData.Telepot telepot in data.Telepots)
        {
            SetTelepot(GetBlock(telepot.In), GamePuzzleBlock.Telepot.In);
            SetTelepot(GetBlock(telepot.Out), GamePuzzleBlock.Telepot.Out);
        }
        foreach (LevelData.Cell cell in data.Dirty)
        {
            GetBlock(cell).SceneBlock.CreateDirty();
        }

        SceneInstance.CreateInitialNodes();
    }

    PuzzleBlockInstance GetBlock(LevelData.Cell cell)
    {
        foreach (PuzzleBlock block in SceneInstance.PuzzleBlocks)
        {
            if (block.Coord.x == cell.X && block.Coord.y == cell.Y)
            {
                return block as PuzzleBlockInstance;
            }
        }
        return null;
    }

    static bool HasCell(List<LevelData.Cell> cells, PuzzleBlock block)
    {
        foreach (LevelData.Cell cell in cells)
        {
            if (block.Coord.x == cell.X && block.Coord.y == cell.Y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Marks a teleport cell and shows its marker (entrance or exit) on the cell.
    /// </summary>
    static void SetTelepot(PuzzleBlockInstance block, GamePuzzleBlock.Telepot state)
    {
        block.SceneBlock.TelepotState = state;
        GameObject marker = GameMain.Instance.LoadObject("PuzzleTelepotBlock");
        marker.transform.SetParent(block.SceneBlock.transform, false);
        marker.transform.localPosition = Vector3.zero;
        marker.GetComponent<GamePuzzleTelepotBlock>().Setup(block);
    }

    /// <summary>
    /// The sides of a cell that face a hole or the board's border, in the order L, R, D, U, e.g.
    /// "LU" for a top-left corner.
    /// </summary>
    static string GetOpenSides(PuzzleBlockInstance block)
    {
        string key = string.Empty;
        if (IsOpen(block, PuzzleDir.Left))
        {
            key += "L";
        }
        if (IsOpen(block, PuzzleDir.Right))
        {
            key += "R";
        }
        if (IsOpen(block, PuzzleDir.Down))
        {
            key += "D";
        }
        if (IsOpen(block, PuzzleDir.Up))
        {
            key += "U";
        }
        return key;
    }

    static bool IsOpen(PuzzleBlockInstance block, PuzzleDir dir)
    {
        PuzzleBlock neighbour = block.GetCoordNeighbour(dir);
        return neighbour == null || !neighbour.ValidBlock();
    }

    void Update()
    {
        if (SceneInstance != null && GameMain.Instance.CanUpdateScene())
        {
            SceneInstance.Update();
        }
    }
}
