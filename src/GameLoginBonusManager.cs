using System.Collections.Generic;

/// <summary>
/// The seven daily login gifts, by day index 0 to 6.
/// </summary>
public class GameLoginBonusManager : GameDataManager
{
    private static GameLoginBonusManager mInstance;

    public Dictionary<int, GameDataManager.IDataWrapper> BonusDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameLoginBonusManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.BonusDic.Count == 0)
            {
                mInstance = new GameLoginBonusManager();
            }
            return mInstance;
        }
    }

    GameLoginBonusManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Bonus"))
        {
            BonusDic.Add(pair.Key, new GameDataLoginBonus(pair.Value));
        }
    }
}

/// <summary>
/// One day's gift: item ids and their counts, side by side.
/// </summary>
public class GameDataLoginBonus : GameDataManager.IDataWrapper
{
    public List<int> RewardIds;
    public List<int> RewardCounts;

    public GameDataLoginBonus(Dictionary<string, object> data)
    {
        RewardIds = GameDataManager.ReadIntList(data, "rewardIds");
        RewardCounts = GameDataManager.ReadIntList(data, "rewardCounts");
    }
}
