using System;
using System.Collections.Generic;

/// <summary>
/// The game's tuning numbers (prices, limits, timers), each a "value" record found by its id.
/// </summary>
public class GameValueManager : GameDataManager
{
    /// <summary>
    /// Value ids that the shop and the Facebook reward read by name.
    /// </summary>
    public enum GameValueType
    {
        FacebookReward = 58,
        AdCoinShopAvailableTime = 102,
        AdCoinShopMaxIAPValue = 103,
        AdCoinShopMinAccumatedLoginDays = 104,
        AdCoinShopMinLevel = 105,
        AdCoinShopNonePaidLimitNum = 106,
        AdCoinShopPaidLimitNum = 107
    }

    // The array whose entries are the score of one collected target, by target type.
    private const int ObjectScoreArrayId = 10;

    private static GameValueManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mValueDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameValueManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mValueDic.Count == 0)
            {
                mInstance = new GameValueManager();
            }
            return mInstance;
        }
    }

    GameValueManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("value"))
        {
            mValueDic.Add(pair.Key, new GameDataValue(pair.Value));
        }
    }

    public GameDataValue GetValue(int id)
    {
        return mValueDic[id] as GameDataValue;
    }

    public GameDataValue GetValue(GameValueType type)
    {
        return GetValue((int)type);
    }

    /// <summary>
    /// Score of one collected target of the type (a GameMain.TargetType); types past the end of
    /// the table score as its last entry.
    /// </summary>
    public int ObjectScore(Enum targetType)
    {
        List<int> scores = (GameArrayManager.Instance.ArrayDic[ObjectScoreArrayId] as GameDataArray).Value;
        int index = Convert.ToInt32(targetType);
        if (index < 0 || index >= scores.Count)
        {
            index = scores.Count - 1;
        }
        return scores[index];
    }
}

/// <summary>
/// One tuning number.
/// </summary>
public class GameDataValue : GameDataManager.IDataWrapper
{
    public int Id;
    public int Value;

    public GameDataValue(Dictionary<string, object> data)
    {
        Id = GameDataManager.ReadInt(data, "id");
        Value = GameDataManager.ReadInt(data, "value");
    }
}

/// <summary>
/// Value ids of the life refill and the free-life video limits.
/// </summary>
public static class GameValueSection
{
    public const int MAX_HEART_FOR_USER = 11;
    public const int HEART_MONEY_UNIT = 12;

    // Players who have never paid.
    public const int MAX_FREE_STAMINA_VIDEO = 82;
    public const int MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO = 83;
    public const int MIN_ACCUMULATE_PLAY_DAYS_NEW_PLAYER = 84;
    public const int MAX_FREE_STAMINE_VIDEO_FOR_FIRST_DAY = 85;
    public const int MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_FIRST_DAY = 86;

    // Players who have paid.
    public const int MAX_FREE_STAMINA_VIDEO_FOR_PAYMENT = 87;
    public const int MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO_FOR_PAYMENT = 88;
    public const int MIN_ACCUMULATE_PLAY_DAYS_PAYMENTER = 89;
    public const int MAX_FREE_STAMINE_VIDEO_FOR_PAYMENT = 90;
    public const int MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_PAYMENT = 91;
}
