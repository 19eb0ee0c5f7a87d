/*
 * Defines the event that asks for this sale view in a given mode, and the view that presents one
 * of three offers. SetupView indexes the sprite, position, title and info lists by the mode
 * number. It then picks a product id and a fallback price and shows the store's localized price
 * when there is one. OnPurchase sends the payment for the same mode. Show and Close set and clear
 * the weekly-card popup status, and the view closes itself when a card-reward or unlimited view
 * closes.
 */
using System;
using System.Collections.Generic;
using WelnetoFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShowWeeklyCardSaleEvent : WelnetoGameEvent
{
    public UIWeeklyCardSaleView.ViewMode currentMode;
    public ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode mode = UIWeeklyCardSaleView.ViewMode.WeeklyCard)
    {
        currentMode = mode;
    }
}

public class UIWeeklyCardSaleView : UIMoveAnimationView
{
    /// <summary>
    /// The enum order is the index into contentSprites, contentPositions, titles and infos:
    /// WeeklyCard is 0, WeekendSale is 1 and Exclusive is 2.
    /// </summary>
    public enum ViewMode
    {
        WeeklyCard,
        WeekendSale,
        Exclusive,
    }

    public Text price;
    public Text title;
    public Text info;
    /// <summary>
    /// Set in the inspector; it must hold at least three sprites, in ViewMode order.
    /// </summary>
    public List<Sprite> contentSprites;
    public Image contentImage;
    public GameObject timeGroup;
    public Text timeLabel;

    private string purchaseId;
    private ViewMode currentMode;

    private List<Vector2> contentPositions = new List<Vector2>
    {
        new Vector2(8.7f, 269.6f),
        new Vector2(4.93f, 295.45f),
        new Vector2(4.93f, 295.45f),
    };

    private List<string> titles = new List<string>
    {
        "WEEKLY CARD",
        "WEEKEND SALE",
        "EXCLUSIVE OFFER",
    };

    List<string> infos = new List<string>
    {
        "<size=50>GET <color=#fed520>25</color> COINS DAILY FOR <color=#fed520>7</color> DAYS!\nCOLLECT <color=#fed520>175</color> COINS IN TOTAL!</size>",
        "50% OFF\nfor this weekend!",
        "80%OFF only for today!",
    };

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Show()
    {
        base.Show();

        // Marks the popup only when no other weekly-card status is set, so Close can undo just
        // that mark.
        if (currentMode == ViewMode.WeeklyCard && UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.none)
        {
            UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.weekly_card_popup;
        }
    }

    public override void Close()
    {
        base.Close();

        // Resets only the status that Show set and leaves any other status in place.
        if (currentMode == ViewMode.WeeklyCard && UserStatusManager.currentWeeklyStatus == UserStatusManager.WeeklyCardStatus.weekly_card_popup)
        {
            UserStatusManager.currentWeeklyStatus = UserStatusManager.WeeklyCardStatus.none;
        }
    }

    void OnEnable()
    {
        WelnetoEventManager.instance.AddListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
        WelnetoEventManager.instance.AddListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
    }

    void OnDisable()
    {
        WelnetoEventManager.instance.RemoveListener<CardRewardPostCloseEvent>(OnCardRewardPostCloseEvent);
        WelnetoEventManager.instance.RemoveListener<CloseUnlimitedViewEvent>(OnCloseUnlimitedViewEvent);
    }

    public void SetupView(ViewMode mode = ViewMode.WeeklyCard)
    {
        currentMode = mode;

        contentImage.sprite = contentSprites[(int)mode];
        contentImage.SetNativeSize();
        contentImage.GetComponent<RectTransform>().anchoredPosition = contentPositions[(int)mode];

        title.text = titles[(int)mode];
        info.text = infos[(int)mode];

        // Fallback used only when the store gives no localized price string.
        float priceValue = 0;

        if (mode == ViewMode.WeeklyCard)
        {
            purchaseId = "com.keplerlite.weeklycard";
            priceValue = 2.99f;
        }
        else if (mode == ViewMode.WeekendSale)
        {
            // Pack slots 3 and 4 of the IAP controller supply the weekend and exclusive product
            // ids and prices; OnPurchase uses the same indices.
            purchaseId = Singleton<NetworkHost>.Instance.iapController.PackProductId[3];
            priceValue = Singleton<NetworkHost>.Instance.iapController.PackPrice[3];
        }
        else
        {
            purchaseId = Singleton<NetworkHost>.Instance.iapController.PackProductId[4];
            priceValue = Singleton<NetworkHost>.Instance.iapController.PackPrice[4];
        }

        Product thisProduct = Singleton<NetworkHost>.Instance.iapController.GetProductById(purchaseId);

        // Product, metadata and string are each checked. If any is missing, the label shows "$"
        // plus the number, for example $2.99.
        if (thisProduct != null && thisProduct.metadata != null && thisProduct.metadata.localizedPriceString != null)
        {
            price.text = GameUtility.ShortenPriceString(thisProduct.metadata.localizedPriceString);
        }
        else
        {
            price.text = "$" + priceValue;
        }

        // Only the two timed offers show a countdown.
        timeGroup.SetActive(mode != ViewMode.WeeklyCard);
        timeLabel.gameObject.SetActive(mode != ViewMode.WeeklyCard);

        if (mode == ViewMode.WeekendSale)
        {
            timeLabel.text = GameUtility.WeekEndLeftDays().ToString() + " Days Left";
        }
        else if (mode == ViewMode.Exclusive)
        {
            // The stored timer is a tick count from DateTime's zero point, so adding it to a
            // default DateTime rebuilds the start time; the offer ends 24 hours later.
            long currentTime = UserStatusManager.Instance.GetFailPackageTimer();
            int hours = 0;
            DateTime timeNow = UnbiasedTime.Instance.Now();
            DateTime startTime = new DateTime().AddTicks(currentTime);
            DateTime endTime = startTime.AddHours(24);
            if (endTime.CompareTo(timeNow) > 0)
            {
                TimeSpan timeSpan = endTime - timeNow;
                // Truncates and then adds 1, so 5.2 hours left shows 6H Left, exactly 5 hours also
                // shows 6, and an expired offer keeps 0H Left.
                hours = (int)timeSpan.TotalHours + 1;
            }

            timeLabel.text = hours.ToString() + "H Left";
        }
    }

    public void OnPurchase()
    {
        if (currentMode == ViewMode.WeeklyCard)
        {
            // The weekly card passes its price, product id and 175, the coin total given in its
            // info text.
            Singleton<NetworkHost>.Instance.iapController.ProcessPayment(2.99f, purchaseId, 175);
        }
        else if (currentMode == ViewMode.WeekendSale)
        {
            Singleton<NetworkHost>.Instance.iapController.ProcessPayment(3);
        }
        else {
            Singleton<NetworkHost>.Instance.iapController.ProcessPayment(4);
        }
    }

    void OnCardRewardPostCloseEvent(CardRewardPostCloseEvent e)
    {
        // Closes the sale view when the card reward view closes; the handler below does the same
        // when the unlimited view closes.
        Close();
    }

    void OnCloseUnlimitedViewEvent(CloseUnlimitedViewEvent e)
    {
        Close();
    }
}
