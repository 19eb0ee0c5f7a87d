using System.Collections.Generic;

/// <summary>
/// The achievement tables; table 0 is the star table (total stars to reach, and the gift there).
/// </summary>
public class GameAchievementManager : GameDataManager
{
    private static GameAchievementManager mInstance;

    public Dictionary<int, GameDataManager.IDataWrapper> AchievementDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameAchievementManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.AchievementDic.Count == 0)
            {
                mInstance = new GameAchievementManager();
            }
            return mInstance;
        }
    }

    GameAchievementManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Achievement"))
        {
            AchievementDic.Add(pair.Key, new GameDataAchievement(pair.Value));
        }
    }
}

/// <summary>
/// One achievement table: ascending thresholds, and per threshold the reward item and its count.
/// </summary>
public class GameDataAchievement : GameDataManager.IDataWrapper
{
    public class Steps
    {
        public List<int> StarLevel;
        public List<int> RewardType;
        public List<int> DiamondLevel;
    }

    public Steps Achievement = new Steps();

    public GameDataAchievement(Dictionary<string, object> data)
    {
        Achievement.StarLevel = GameDataManager.ReadIntList(data, "starLevel");
        Achievement.RewardType = GameDataManager.ReadIntList(data, "rewardType");
        Achievement.DiamondLevel = GameDataManager.ReadIntList(data, "diamondLevel");
    }
}
