/// <summary>
/// Anything that can occupy a block of the puzzle grid.
/// </summary>
public abstract class PuzzleNode
{
    /// <summary>
    /// Removes the node from the board for good.
    /// </summary>
    public abstract void Die();
}
