using System.Collections.Generic;

/// <summary>
/// The level being played: its data, the score, the moves used, and the count left of each target.
/// </summary>
public class PuzzleGameLevel
{
    /// <summary>
    /// A goal of the level: collect Count pieces of Type (CollectionId tells spice kinds apart).
    /// </summary>
    public class Target
    {
        public GameMain.TargetType Type;
        public int Count;
        public int CollectionId;
    }

    // Score added for each move left when the level is won.
    const int StepEndScore = 100;
    // Moves a level has when GameMain.Force99Move is set.
    const int ForcedMoves = 99;

    public int Id;
    public LevelData LData;
    public List<Target> Targets = new List<Target>();
    public int GameScore;
    public int PlayerRoundCounter;
    public int NormalNodeGenerateCounter;
    public bool PreWin;

    private bool mWin;
    private int[] mTargetLeft;
    private int[] mTargetPending;
    private int[] mTargetGenerated;
    private Dictionary<GameMain.LimitType, int> mLimitUsed = new Dictionary<GameMain.LimitType, int>();

    public PuzzleGameLevel(int levelId)
    {
        Id = levelId;
        UpdateData();
    }

    public bool TrueForWin
    {
        get { return mWin; }
    }

    /// <summary>
    /// Reads the level's data again and starts it over: no score, no moves used, every target
    /// count back to full.
    /// </summary>
    public void UpdateData()
    {
        LData = GameLevelManager.Instance.GetLevelData(Id);
        Targets = new List<Target>(LData.Targets);
        mTargetLeft = new int[Targets.Count];
        mTargetPending = new int[Targets.Count];
        mTargetGenerated = new int[Targets.Count];
        for (int i = 0; i < Targets.Count; i++)
        {
            mTargetLeft[i] = Targets[i].Count;
        }
        mLimitUsed.Clear();
        GameScore = 0;
        PlayerRoundCounter = 0;
        PreWin = false;
        mWin = false;
    }

    #region Score
    public void AddScore(int score)
    {
        GameScore += score;
        int idx = GetTargetIdx(GameMain.TargetType.Score);
        if (idx >= 0)
        {
            mTargetLeft[idx] = Targets[idx].Count - GameScore;
            CheckWin();
        }
    }

    public int GetStarsNum()
    {
        if (GameScore >= LData.MLevelData.star3)
        {
            return 3;
        }
        if (GameScore >= LData.MLevelData.star2)
        {
            return 2;
        }
        if (GameScore >= LData.MLevelData.star1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Adds the bonus of one move left at the end of a won level and returns it.
    /// </summary>
    public int GetStepEndScore(int moves)
    {
        if (moves <= 0)
        {
            return 0;
        }
        AddScore(StepEndScore);
        return StepEndScore;
    }
    #endregion

    #region Limits
    /// <summary>
    /// What is left of the limit; it can go below zero.
    /// </summary>
    public int GetLimitCounter(GameMain.LimitType type)
    {
        int limit;
        if (!LData.Limits.TryGetValue(type, out limit))
        {
            return 0;
        }
        if (type == GameMain.LimitType.Move && GameMain.Instance != null && GameMain.Instance.Force99Move)
        {
            limit = ForcedMoves;
        }
        int used;
        mLimitUsed.TryGetValue(type, out used);
        return limit - used;
    }

    public void AddLimitCounter(GameMain.LimitType type, int used)
    {
        int current;
        mLimitUsed.TryGetValue(type, out current);
        mLimitUsed[type] = current + used;
    }

    public bool ReachLimit()
    {
        return LData.Limits.ContainsKey(GameMain.LimitType.Move) && GetLimitCounter(GameMain.LimitType.Move) <= 0;
    }
    #endregion

    #region Targets
    public int GetTargetIdx(GameMain.TargetType type)
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            if (GameMain.Instance.TargetTypeEquals(Targets[i].Type, type))
            {
                return i;
            }
        }
        return -1;
    }

    public bool CheckIsTargetType(GameMain.TargetType type)
    {
        return GetTargetIdx(type) >= 0;
    }

    public int GetTargetCounter(int idx)
    {
        return mTargetLeft[idx];
    }

    public int GetTargetCounter(GameMain.TargetType type)
    {
        int idx = GetTargetIdx(type);
        return idx >= 0 ? mTargetLeft[idx] : 0;
    }

    /// <summary>
    /// Counts pieces that reached their counter; the level is won when every target is down to zero.
    /// </summary>
    public void AddCounter(GameMain.TargetType type, int count)
    {
        int idx = GetTargetIdx(type);
        if (idx < 0)
        {
            return;
        }
        mTargetLeft[idx] -= count;
        mTargetPending[idx] -= count;
        if (mTargetPending[idx] < 0)
        {
            mTargetPending[idx] = 0;
        }
        CheckWin();
    }

    /// <summary>
    /// Counts pieces already on their way to a counter; once these would finish every target no
    /// more taps are taken (PreWin).
    /// </summary>
    public void TryWin(GameMain.TargetType type, int count)
    {
        int idx = GetTargetIdx(type);
        if (idx < 0)
        {
            return;
        }
        mTargetPending[idx] += count;
        bool done = Targets.Count > 0;
        for (int i = 0; i < Targets.Count; i++)
        {
            done = done && mTargetLeft[i] - mTargetPending[i] <= 0;
        }
        if (done)
        {
            PreWin = true;
        }
    }

    public void SetWinStatus(bool win)
    {
        mWin = win;
    }

    /// <summary>
    /// Counts collectible target pieces put on the board, so no more are spawned once enough exist.
    /// </summary>
    public void AddGeneratedTargetCounter(GameMain.TargetType type, int count)
    {
        int idx = GetTargetIdx(type);
        if (idx >= 0)
        {
            mTargetGenerated[idx] += count;
        }
    }

    public bool CollectAllNode(GameMain.TargetType type)
    {
        int idx = GetTargetIdx(type);
        return idx < 0 || mTargetGenerated[idx] >= Targets[idx].Count;
    }

    void CheckWin()
    {
        bool done = Targets.Count > 0;
        for (int i = 0; i < Targets.Count; i++)
        {
            done = done && mTargetLeft[i] <= 0;
        }
        if (done)
        {
            mWin = true;
            PreWin = true;
        }
    }
    #endregion
}
