/// <summary>
/// One cell of the puzzle grid: its coordinates (row 0 at the top, so Down is y + 1), the node
/// staying on it and the node it is reserved for.
/// </summary>
public class PuzzleBlock
{
    public struct BlockCoord
    {
        public int x;
        public int y;

        public BlockCoord(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public BlockCoord Coord;
    public PuzzleNodeInstance StayingNode;
    public PuzzleNodeInstance BindingNode;

    public PuzzleBlock(int x, int y)
    {
        Coord = new BlockCoord(x, y);
    }

    /// <summary>
    /// The adjacent block in a direction, or null off the grid.
    /// </summary>
    public PuzzleBlock GetCoordNeighbour(PuzzleScene.PuzzleDir dir)
    {
        switch (dir)
        {
            case PuzzleScene.PuzzleDir.Up:
                return FindBlock(Coord.x, Coord.y - 1);
            case PuzzleScene.PuzzleDir.Down:
                return FindBlock(Coord.x, Coord.y + 1);
            case PuzzleScene.PuzzleDir.Left:
                return FindBlock(Coord.x - 1, Coord.y);
            case PuzzleScene.PuzzleDir.Right:
                return FindBlock(Coord.x + 1, Coord.y);
        }
        return null;
    }

    protected virtual PuzzleBlock FindBlock(int x, int y)
    {
        return null;
    }

    /// <summary>
    /// Reserves the block for a node (a drop destination or a cell of a multi-cell piece).
    /// </summary>
    public void BindNode(PuzzleNodeInstance node)
    {
        BindingNode = node;
    }

    /// <summary>
    /// Puts the node on this block, taking it off the block it stood on before.
    /// </summary>
    public void Stay(PuzzleNodeInstance node)
    {
        PuzzleBlockInstance last = node.StayingBlock;
        if (last != null && last != this)
        {
            if (last.StayingNode == node)
            {
                last.StayingNode = null;
            }
            if (last.BindingNode == node)
            {
                last.BindingNode = null;
            }
        }
        StayingNode = node;
        BindingNode = node;
        node.StayingBlock = this as PuzzleBlockInstance;
    }

    public virtual bool ValidBlock()
    {
        return true;
    }
}
