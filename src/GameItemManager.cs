using System.Collections.Generic;

/// <summary>
/// Every item (coins, lives, boosters, unlimited lives, ally pieces, avatars) by id.
/// </summary>
public class GameItemManager : GameDataManager
{
    private static GameItemManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mItemDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameItemManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mItemDic.Count == 0)
            {
                mInstance = new GameItemManager();
            }
            return mInstance;
        }
    }

    GameItemManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Item"))
        {
            mItemDic.Add(pair.Key, new GameDataItem(pair.Value));
        }
    }

    public GameDataItem GetItem(int id)
    {
        return mItemDic[id] as GameDataItem;
    }
}

/// <summary>
/// One item. Value is the coin price of a booster, or the character id of an ally piece or avatar.
/// </summary>
public class GameDataItem : GameDataManager.IDataWrapper
{
    public int Id;
    public ProductType Type;
    public int Value;
    public string Icon;
    public string Desc;

    public GameDataItem(Dictionary<string, object> data)
    {
        Id = GameDataManager.ReadInt(data, "id");
        Type = (ProductType)GameDataManager.ReadInt(data, "type");
        Value = GameDataManager.ReadInt(data, "value");
        Icon = GameDataManager.ReadString(data, "icon");
        Desc = GameDataManager.ReadString(data, "desc1");
    }
}
