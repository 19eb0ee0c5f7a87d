/*
 * ThemePurchaseFinishEvent carries the name of a bought theme. UIThemePurchaseView shows a theme's
 * gain image, localized notice and price, and sends the payment request to the IAP controller.
 * While the view is enabled, any purchase-finish event closes it and raises the gain popup for the
 * theme given to SetUp.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using I2.Loc;


public class ThemePurchaseFinishEvent : CitrusGameEvent
{
    public string themeName;
    public bool bDuplicate;
    public ThemePurchaseFinishEvent(string theme, bool duplicate = false)
    {
        themeName = theme;
        this.bDuplicate = duplicate;
    }
}

public class UIThemePurchaseView : UIMoveAnimationView
{
    public Text info;
    public Text price;
    public Image themeImage;

    Product iapProduct;
    GameTheme gameTheme;
    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ThemePurchaseFinishEvent>(OnThemePurchaseFinishEvent);
    }

    /// <summary>
    /// The event's themeName is not compared, so this relies on SetUp having stored gameTheme
    /// before a purchase completes.
    /// </summary>
    void OnThemePurchaseFinishEvent(ThemePurchaseFinishEvent e)
    {
        Close();
        CitrusEventManager.instance.Raise(new ShowThemeGainEvent(gameTheme.ThemeName));
    }

    public void SetUp(GameTheme theme)
    {
        this.gameTheme = theme;
        themeImage.sprite = Singleton<GameAssetManager>.Instance.LoadAsset<Sprite>("assets/abbundlesource/themecontroller/" + gameTheme.ThemeName.ToLower() + "_gain", false);
        
        info.text = ScriptLocalization.Get(gameTheme.NoticeKey);
        // When localization gives nothing for the key, the raw key is shown instead.
        if(string.IsNullOrEmpty(info.text))
        {
            info.text = gameTheme.NoticeKey;
        }
        iapProduct = Singleton<NetworkHost>.Instance.iapController.GetProductById(gameTheme.ProductId);

        // The store's localized price is preferred, and the configured Price after a dollar sign
        // is the fallback.
        if (iapProduct != null)
        {
            price.text = GameUtility.ShortenPriceString(iapProduct.metadata.localizedPriceString);
        }
        else
        {
            price.text = "$" + theme.Price;
        }
    }

    public void OnPurchaseTheme()
    {
        Singleton<NetworkHost>.Instance.iapController.ProcessPayment(float.Parse(gameTheme.Price), gameTheme.ProductId);
    }
}
