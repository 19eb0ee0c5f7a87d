using System.Collections.Generic;

/// <summary>
/// The grid of a board: Width × Height blocks stored row by row, row 0 at the top.
/// </summary>
public abstract class PuzzleScene
{
    /// <summary>
    /// A direction on the grid; Down is the next row (y + 1), Right the next column (x + 1).
    /// </summary>
    public enum PuzzleDir
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
    }

    public int Width;
    public int Height;
    public List<PuzzleBlock> PuzzleBlocks = new List<PuzzleBlock>();

    /// <summary>
    /// The block at a cell, or null outside the grid.
    /// </summary>
    public PuzzleBlock GetBlock(int x, int y)
    {
        if (x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return null;
        }
        return PuzzleBlocks[y * Width + x];
    }
}
