using System.Collections.Generic;

/// <summary>
/// Lists of numbers by id: prices that step up, the levels at which offers show, reward bundles.
/// </summary>
public class GameArrayManager : GameDataManager
{
    /// <summary>
    /// Array ids read by name.
    /// </summary>
    public enum ArrayType
    {
        LevelValue = 3
    }

    // The levels at which each offer shows after a win; the first is also the offer's least level.
    private const int RatingLevels = 2;
    private const int FBLevels = 5;
    private const int FBLikeLevels = 9;

    private static GameArrayManager mInstance;

    public Dictionary<int, GameDataManager.IDataWrapper> ArrayDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameArrayManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.ArrayDic.Count == 0)
            {
                mInstance = new GameArrayManager();
            }
            return mInstance;
        }
    }

    GameArrayManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Array"))
        {
            ArrayDic.Add(pair.Key, new GameDataArray(pair.Value));
        }
    }

    /// <summary>
    /// The welcome-back gift of the array with that id: coins, hammers, lives, unlimited hours.
    /// </summary>
    public List<int> GetWelcomeBackReward(int rewardIndex)
    {
        return (ArrayDic[rewardIndex] as GameDataArray).Value;
    }

    public bool NeedRatingInLevel(int clearLevel)
    {
        return IsListed(RatingLevels, clearLevel);
    }

    public bool NeedNoAdsInLevel(int clearLevel)
    {
        return IsListed((int)GameData.Array.RemoveAd, clearLevel);
    }

    public bool NeedCardSaleInLevel(int clearLevel)
    {
        return IsListed((int)ArrayType.LevelValue, clearLevel);
    }

    public bool NeedFBInLevel(int clearLevel)
    {
        return IsListed(FBLevels, clearLevel);
    }

    public bool NeedFBLikeInLevel(int clearLevel)
    {
        return IsListed(FBLikeLevels, clearLevel);
    }

    private bool IsListed(int arrayId, int level)
    {
        return (ArrayDic[arrayId] as GameDataArray).Value.Contains(level);
    }
}

/// <summary>
/// One list of numbers.
/// </summary>
public class GameDataArray : GameDataManager.IDataWrapper
{
    public int Id;
    public List<int> Value;

    public GameDataArray(Dictionary<string, object> data)
    {
        Id = GameDataManager.ReadInt(data, "id");
        Value = GameDataManager.ReadIntList(data, "value");
    }
}
