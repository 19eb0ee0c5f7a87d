using System.Collections.Generic;

/// <summary>
/// The challenge quests by id.
/// </summary>
public class GameChallengeManager : GameDataManager
{
    private static GameChallengeManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mChallengeDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameChallengeManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mChallengeDic.Count == 0)
            {
                mInstance = new GameChallengeManager();
            }
            return mInstance;
        }
    }

    GameChallengeManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Challenge"))
        {
            mChallengeDic.Add(pair.Key, new GameDataChallenge(pair.Value));
        }
    }

    public GameDataChallenge GetChallengeQuest(int id)
    {
        return mChallengeDic[id] as GameDataChallenge;
    }
}

/// <summary>
/// One challenge quest: its text, kind, the count to reach, and two reward items with counts.
/// </summary>
public class GameDataChallenge : GameDataManager.IDataWrapper
{
    public string Name;
    public string Info;
    public int Type;
    public int Count;
    public int Reward1;
    public int Reward1Count;
    public int Reward2;
    public int Reward2Count;

    public GameDataChallenge(Dictionary<string, object> data)
    {
        Name = GameDataManager.ReadString(data, "name");
        Info = GameDataManager.ReadString(data, "info");
        Type = GameDataManager.ReadInt(data, "type");
        Count = GameDataManager.ReadInt(data, "count");
        Reward1 = GameDataManager.ReadInt(data, "reward1");
        Reward1Count = GameDataManager.ReadInt(data, "reward1Count");
        Reward2 = GameDataManager.ReadInt(data, "reward2");
        Reward2Count = GameDataManager.ReadInt(data, "reward2Count");
    }
}
