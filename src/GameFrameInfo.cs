using System.Collections.Generic;

/// <summary>
/// What the board knows about the current frame. AllBlocksIdle is true when every piece rests,
/// none waits to fall and no spawn point is empty; a piece that leaves its rest clears it at once.
/// </summary>
public class GameFrameInfo
{
    public bool AllBlocksIdle;
}

/// <summary>
/// What happened during the current turn: whether a spreading piece was hit, told by the count and
/// hit points of the spreading pieces noted when the turn began.
/// </summary>
public class GameTurnInfo
{
    private int mExpandingMark = -1;

    public void Reset()
    {
        mExpandingMark = -1;
    }

    /// <summary>
    /// Notes the spreading pieces at the start of the turn.
    /// </summary>
    public void MarkExpanding(List<PuzzleBlock> puzzleBlocks)
    {
        mExpandingMark = GetExpandingMark(puzzleBlocks);
    }

    /// <summary>
    /// Spreading pieces grow at the end of a turn in which none of them was hit or removed.
    /// </summary>
    public bool CheckExpanding(List<PuzzleBlock> puzzleBlocks)
    {
        int mark = GetExpandingMark(puzzleBlocks);
        return mark > 0 && mark == mExpandingMark;
    }

    // One per spreading piece plus its hit points: any hit or removal lowers it.
    static int GetExpandingMark(List<PuzzleBlock> puzzleBlocks)
    {
        int mark = 0;
        foreach (PuzzleBlock block in puzzleBlocks)
        {
            PuzzleNodeInstance node = block.StayingNode;
            if (node != null && node.StayingBlock == block && node.CanExpand())
            {
                mark += 1 + System.Math.Max(0, node.HitPoint);
            }
        }
        return mark;
    }
}

/// <summary>
/// Counts of the player's current move: the pieces popped since the turn began.
/// </summary>
public class GamePuzzleInfo
{
    public int PopCount;
}

/// <summary>
/// The part of the board's frame just run, handed to GameMain.OnSceneUpdate.
/// </summary>
public enum PuzzleSceneUpdatePass
{
    Moving,
    Settled,
}
