using System.Collections.Generic;
using CitrusFramework;
using GameDataEditor;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's side of the app store. It keeps the offer packs' product ids, prices and rewards
/// from the game data ("Pack" records), lists the game's products with the store, starts a
/// purchase and hands the store's answer on: a paid purchase goes to the receipt check in
/// UserSocialManager (which grants it and calls ProcessSuccess), a failed one to ProcessFailure.
/// </summary>
public class UnityIAPController : IStoreListener
{
    public enum RestoreStatus
    {
        None,
        Restore,
        Finish,
    }

    // The weekly card's product; its price and coins are fixed by the purchase code.
    public const string WeeklyCardProductId = "com.keplerlite.weeklycard";

    /// <summary>
    /// Per pack index (0-2 ordinary, Pack.Weekend, Pack.Exclusive): product id, price in dollars,
    /// and reward { coins, hammers, unlimited-lives hours }.
    /// </summary>
    public List<string> PackProductId = new List<string>();
    public List<float> PackPrice = new List<float>();
    public List<int[]> PackReward = new List<int[]>();

    public RestoreStatus restoreStatus = RestoreStatus.None;

    private IStoreController mStore = null;
    private int mFailedPurchases = 0;

    /// <summary>
    /// Reads the packs from the game data and lists the game's products with the store: the coin
    /// packs (and their doubled "_2x" forms), the offer packs, the weekly card and the themes.
    /// </summary>
    public void Init()
    {
        PackProductId.Clear();
        PackPrice.Clear();
        PackReward.Clear();
        SortedDictionary<int, Dictionary<string, object>> packs = new SortedDictionary<int, Dictionary<string, object>>();
        Dictionary<string, object> table;
        if (GDEDataManager.GetAllDataBySchema("Pack", out table))
        {
            foreach (object record in table.Values)
            {
                Dictionary<string, object> pack = (Dictionary<string, object>)record;
                packs.Add(GameDataManager.ReadInt(pack, "id"), pack);
            }
        }
        foreach (Dictionary<string, object> pack in packs.Values)
        {
            PackProductId.Add(GameDataManager.ReadString(pack, "productId"));
            PackPrice.Add(GameDataManager.ReadFloat(pack, "price"));
            PackReward.Add(GameDataManager.ReadIntList(pack, "reward").ToArray());
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        if (GDEDataManager.GetAllDataBySchema("Diamond", out table))
        {
            foreach (object record in table.Values)
            {
                string productId = GameDataManager.ReadString((Dictionary<string, object>)record, "productId");
                builder.AddProduct(productId, UnityEngine.Purchasing.ProductType.Consumable);
                builder.AddProduct(productId + "_2x", UnityEngine.Purchasing.ProductType.Consumable);
            }
        }
        foreach (string productId in PackProductId)
        {
            builder.AddProduct(productId, UnityEngine.Purchasing.ProductType.Consumable);
        }
        builder.AddProduct(WeeklyCardProductId, UnityEngine.Purchasing.ProductType.Consumable);
        foreach (GameTheme theme in Singleton<NetworkHost>.Instance.GameThemeArray)
        {
            if (!string.IsNullOrEmpty(theme.ProductId))
            {
                builder.AddProduct(theme.ProductId, UnityEngine.Purchasing.ProductType.NonConsumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mStore = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        GameDebug.Log("Store not available: " + error);
    }

    /// <summary>
    /// The store's product (with its price text), or null before the store is ready, for an
    /// unknown id, or while the store has no price text for it (the caller shows its own price).
    /// </summary>
    public Product GetProductById(string productId)
    {
        if (mStore == null)
        {
            return null;
        }
        Product product = mStore.products.WithID(productId);
        if (product == null || string.IsNullOrEmpty(product.metadata.localizedPriceString))
        {
            return null;
        }
        return product;
    }

    /// <summary>
    /// Buys the offer pack with this index.
    /// </summary>
    public void ProcessPayment(int packIndex)
    {
        ProcessPayment(PackPrice[packIndex], PackProductId[packIndex], PackReward[packIndex][0]);
    }

    /// <summary>
    /// Starts buying a product: input is blocked and ads paused until the store answers.
    /// </summary>
    public void ProcessPayment(float price, string productId, int coins = 0)
    {
        GameDebug.Log("Purchase " + productId + " for $" + price + " (" + coins + " coins)");
        CitrusEventManager.instance.Raise(new BlockUserInput(true, true));
        CitrusEventManager.instance.Raise(new StartPurchaseEvent());
        Singleton<AdsUtility>.Instance.SwitchIAPStatus(true);
        if (mStore == null)
        {
            ProcessFailure(productId, "Store not available", string.Empty);
            return;
        }
        mStore.InitiatePurchase(productId);
    }

    /// <summary>
    /// The store took the payment: its receipt becomes the one being checked. It is saved as waiting
    /// (UserSocialManager.SocialSave) and checked by UserSocialManager.crVerify, which grants it.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        string productId = product.definition.id;
        string originalJson = string.Empty;
        string signature = string.Empty;
        Dictionary<string, object> receipt = MiniJSON.Json.Deserialize(product.receipt) as Dictionary<string, object>;
        if (receipt != null && receipt.ContainsKey("Payload"))
        {
            Dictionary<string, object> payload = MiniJSON.Json.Deserialize(receipt["Payload"] as string) as Dictionary<string, object>;
            if (payload != null)
            {
                originalJson = payload.ContainsKey("json") ? payload["json"] as string : string.Empty;
                signature = payload.ContainsKey("signature") ? payload["signature"] as string : string.Empty;
            }
        }
        Dictionary<string, string> tokens = new Dictionary<string, string>();
        tokens.Add("transactionId", product.transactionID);
        tokens.Add("fullReceipt", product.receipt);
        tokens.Add("originalJson", originalJson);
        tokens.Add("signature", signature);

        IAPData data = new IAPData();
        data.ItemID = productId;
        data.Receipt = product.transactionID;
        data.State = IAPData.IAPState.FinishPurchase;
        data.tokens = tokens;
        UserSocialManager.Instance.SocialSave.VerityIAPDic[data.Receipt] = data;
        UserSocialManager.Instance.SaveData();

        Singleton<NetworkHost>.Instance.currentReceiptID = data.Receipt;
        Singleton<NetworkHost>.Instance.StartCoroutine(UserSocialManager.Instance.crVerify(data.Receipt, tokens, productId));
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        string productId = product == null ? string.Empty : product.definition.id;
        string transactionId = product == null ? string.Empty : product.transactionID;
        ProcessFailure(productId, reason.ToString(), transactionId);
    }

    /// <summary>
    /// A purchase was granted: the purchase ends, input and ads come back.
    /// </summary>
    public void ProcessSuccess(string transactionId, string itemID, string fullReceipt, int coins, float price, bool bVerify, bool bSandBox, int hammers)
    {
        GameDebug.Log("Purchase granted " + itemID + " " + transactionId + " $" + price + " coins " + coins + " hammers " + hammers + (bVerify ? " verified" : " unverified") + (bSandBox ? " sandbox" : string.Empty));
        mFailedPurchases = 0;
        UserStatusManager.Instance.SetFailPurchaseCount(0);
        Singleton<AdsUtility>.Instance.SwitchIAPStatus(false);
        CitrusEventManager.instance.Raise(new FinishPurchaseEvent());
        CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
    }

    /// <summary>
    /// A purchase failed or was refused: nothing is granted, the failure is counted, and input and
    /// ads come back. The fail-purchase view then offers help.
    /// </summary>
    public void ProcessFailure(string itemId, string reason, string transactionId)
    {
        GameDebug.Log("Purchase failed " + itemId + " " + transactionId + ": " + reason);
        mFailedPurchases++;
        UserStatusManager.Instance.SetFailPurchaseCount(mFailedPurchases);
        UserStatusManager.Instance.SetLastFailPurchaseCount(mFailedPurchases);
        Singleton<AdsUtility>.Instance.SwitchIAPStatus(false);
        CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
        UIFailPurchaseView view = UIMoveAnimationView.LoadView<UIFailPurchaseView>("UI/Menu/FailPurchaseView", UnityScene.GetCurrentScene().FaderLayer);
        view.Show();
    }

    /// <summary>
    /// Asks the store for earlier purchases to restore. The stand-in store keeps none, so the
    /// restore finishes with nothing to handle.
    /// </summary>
    public void RestorePurchases()
    {
        restoreStatus = RestoreStatus.Finish;
    }
}
