using System.Collections.Generic;

/// <summary>
/// The sunflower event's reward steps, in order: each step is reached at a total flower count.
/// </summary>
public class GameEventManager : GameDataManager
{
    private static GameEventManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mEventDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameEventManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mEventDic.Count == 0)
            {
                mInstance = new GameEventManager();
            }
            return mInstance;
        }
    }

    GameEventManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Event"))
        {
            mEventDic.Add(pair.Key, new GameDataEvent(pair.Value));
        }
    }

    public int GetTotalRewardCount()
    {
        return mEventDic.Count;
    }

    /// <summary>
    /// The step at that index; past the last step, the last step.
    /// </summary>
    public GameDataEvent GetEventData(int rewardLevel)
    {
        if (rewardLevel >= mEventDic.Count)
        {
            rewardLevel = mEventDic.Count - 1;
        }
        return mEventDic[rewardLevel] as GameDataEvent;
    }

    /// <summary>
    /// How many steps the flower total has reached.
    /// </summary>
    public int GetRewardLevel(int totalSunflower)
    {
        int level = 0;
        while (level < mEventDic.Count && (mEventDic[level] as GameDataEvent).Flower <= totalSunflower)
        {
            level++;
        }
        return level;
    }

    public int GetCurrentRewardLevel()
    {
        return GetRewardLevel(UserStatusManager.Instance.GetTotalSunflower());
    }
}

/// <summary>
/// One reward step: the flower total that reaches it, and the item ids and counts it gives.
/// </summary>
public class GameDataEvent : GameDataManager.IDataWrapper
{
    public int Flower;
    public List<int> Reward;
    public List<int> Count;

    public GameDataEvent(Dictionary<string, object> data)
    {
        Flower = GameDataManager.ReadInt(data, "flower");
        Reward = GameDataManager.ReadIntList(data, "reward");
        Count = GameDataManager.ReadIntList(data, "count");
    }
}
