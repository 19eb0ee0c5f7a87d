using System.Collections.Generic;

/// <summary>
/// The coin packs sold in the shop, found by store product id.
/// </summary>
public class GameDiamondManager : GameDataManager
{
    // Coin packs shown as cells in the shop; the packs after them are sold elsewhere.
    public const int DiamondProductCount = 6;

    private static GameDiamondManager mInstance;

    private Dictionary<int, GameDataManager.IDataWrapper> mDiamondDic = new Dictionary<int, GameDataManager.IDataWrapper>();

    /// <summary>
    /// Filled from the GDE data on first use after that data is loaded.
    /// </summary>
    public static GameDiamondManager Instance
    {
        get
        {
            if (mInstance == null || mInstance.mDiamondDic.Count == 0)
            {
                mInstance = new GameDiamondManager();
            }
            return mInstance;
        }
    }

    GameDiamondManager()
    {
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in LoadSchema("Diamond"))
        {
            mDiamondDic.Add(pair.Key, new GameDataDiamond(pair.Value));
        }
    }

    /// <summary>
    /// The pack sold under the product id; null if there is none.
    /// </summary>
    public GameDataDiamond GetDiamondDataByItemId(string productId)
    {
        foreach (GameDataManager.IDataWrapper data in mDiamondDic.Values)
        {
            GameDataDiamond diamond = data as GameDataDiamond;
            if (diamond.ProductId == productId)
            {
                return diamond;
            }
        }
        return null;
    }
}

/// <summary>
/// One coin pack: its product id, coins, price, and whether it also gives unlimited lives (1).
/// </summary>
public class GameDataDiamond : GameDataManager.IDataWrapper
{
    public class Information
    {
        public int Diamond;
        public float Price;
        public int Unlimited;
    }

    public string ProductId;
    public Information diamondInformation = new Information();

    public GameDataDiamond(Dictionary<string, object> data)
    {
        ProductId = GameDataManager.ReadString(data, "productId");
        diamondInformation.Diamond = GameDataManager.ReadInt(data, "diamond");
        diamondInformation.Price = GameDataManager.ReadFloat(data, "price");
        diamondInformation.Unlimited = GameDataManager.ReadInt(data, "unlimited");
    }
}
