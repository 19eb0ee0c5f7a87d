using System.Collections.Generic;

/// <summary>
/// The claw prizes by id.
/// </summary>
public class GameLottoryManager : GameDataManager
{
    private static GameLottoryManager mInstance;

    public Dictionary<int, GameDataManager.IDataWrapper> LottoryDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameLottoryManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.LottoryDic.Count == 0)
            {
                mInstance = new GameLottoryManager();
            }
            return mInstance;
        }
    }

    GameLottoryManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Lottory"))
        {
            LottoryDic.Add(pair.Key, new GameDataLottory(pair.Value));
        }
    }
}

/// <summary>
/// One claw prize: its kind (5 is the large package), and item ids with their counts.
/// </summary>
public class GameDataLottory : GameDataManager.IDataWrapper
{
    public int RewardType;
    public List<int> RewardContent;
    public List<int> RewardNumber;

    public GameDataLottory(Dictionary<string, object> data)
    {
        RewardType = GameDataManager.ReadInt(data, "rewardType");
        RewardContent = GameDataManager.ReadIntList(data, "rewardContent");
        RewardNumber = GameDataManager.ReadIntList(data, "rewardNumber");
    }
}
