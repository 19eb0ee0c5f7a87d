/*
 * Shows one in-app purchase pack offer. Setup(index) uses the index to choose the background, pack
 * and banner sprites and the reward texts, and stores the product id that UpdatePrice looks up in
 * the IAP controller. While the cell is enabled it listens for UpdatePackCellEvent. Only a cell
 * set up with the pin shown reacts, and it re-runs Setup on the next valid pack the user status
 * manager reports. Weekend and Exclusive packs show a countdown and a question button that raises
 * a sale-view event; other packs hide both. OnPurchase passes the stored pack index to the payment
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CitrusFramework;

public class UIPackCell : MonoBehaviour
{

    public List<Sprite> bgSprites;
    public Image bgImage;

    public List<Sprite> packSprites;
    public Image packImage;

    public List<Sprite> bannerSprites;
    public Image bannerImage;

    public List<Text> rewardLabels;
    public Text priceLabel;
    public GameObject noAd;
    public GameObject pin;

    public GameObject timeGroup;
    public Text timeLabel;

    public GameObject questionGroup;
    public GameObject effect;

    /// <summary>
    /// -1 means Setup has not run yet. UpdatePrice and SetupTimeLabel compare against it, so
    /// neither a fallback price nor a countdown appears before a pack is chosen.
    /// </summary>
    int packIndex = -1;
    Product iapProduct;

    string productId = string.Empty;
    /// <summary>
    /// Set from bShowPin in Setup. Only the pinned cell follows UpdatePackCellEvent; other cells
    /// keep whatever pack they were given.
    /// </summary>
    bool bCanUpdate = false;

    void Start ()
    {
		
	}

    void Update ()
    {
		
	}

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<UpdatePackCellEvent>(OnUpdatePackCellEvent);
        // The no-ad badge shows once the cleared level reaches the first value of the RemoveAd
        // data array.
        noAd.SetActive(UserStatusManager.Instance.GetClearedLevel() >= ((GameDataArray)GameArrayManager.Instance.ArrayDic[(int)GameData.Array.RemoveAd]).Value[0]);
        SetupTimeLabel();
        UpdatePrice();
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<UpdatePackCellEvent>(OnUpdatePackCellEvent);
        effect.SetActive(false);
    }

    void OnUpdatePackCellEvent(UpdatePackCellEvent e)
    {
        if (bCanUpdate)
        {
            // Outside the GamePuzzleMain scene the event is ignored, and the cell keeps its
            // current pack.
            if (UnityScene.GetCurrentScene().CurrentSceneType != UnityScene.SceneType.GamePuzzleMain)
                return;

            int cursor = UserStatusManager.Instance.FindNextValidPack();
            Setup(cursor, true);

            SetupTimeLabel();
        }
    }

    void SetupTimeLabel()
    {
        bool bValid = packIndex == (int)Pack.Weekend || packIndex == (int)Pack.Exclusive;
        timeGroup.SetActive(bValid);
        questionGroup.SetActive(bValid);

        if (packIndex == (int)Pack.Weekend)
        {
            timeLabel.text = GameUtility.WeekEndLeftDays().ToString() + " Days Left";
        }
        else if (packIndex == (int)Pack.Exclusive)
        {
            // The stored value is a tick count measured from DateTime.MinValue. A negative value
            // is clamped to 0 below, so AddTicks gets a count it accepts.
            long ticks = UserStatusManager.Instance.GetFailPackageTimer();
            int leftHour = 0;
            var now = UnbiasedTime.Instance.Now();
            if (ticks < 0)
            {
                ticks = 0;
            }

            // The Exclusive offer lasts 24 hours from the stored moment. For example, if that
            // deadline is 2.5 hours from now, TotalHours is 2.5, the cast gives 2, and adding 1
            // shows "3H Left". A deadline already past leaves leftHour at 0.
            var future = System.DateTime.MinValue.AddTicks(ticks).AddHours(24.0f);
            if (future.CompareTo(now) > 0)
            {
                leftHour = (int)(future - now).TotalHours + 1;
            }

            timeLabel.text = leftHour.ToString() + "H Left";
        }
    }

    public void Setup(int number, bool bShowPin = false)
    {
        bCanUpdate = bShowPin;
        pin.SetActive(bShowPin);

        packIndex = number;
        // The same number indexes all three sprite lists and the controller's id, reward and price
        // tables. They must share one pack order, and a number outside any of them throws.
        bgImage.sprite = bgSprites[number];
        packImage.sprite = packSprites[number];
        bannerImage.sprite = bannerSprites[number];

        productId = NetworkHost.Instance.iapController.PackProductId[number];
        // Each row of PackReward holds three values: gem, HP and time, in that order. The time
        // value is shown in hours.
        rewardLabels[0].text = NetworkHost.Instance.iapController.PackReward[number][0].ToString();    // Gem
        rewardLabels[1].text = NetworkHost.Instance.iapController.PackReward[number][1].ToString();    // HP
        rewardLabels[2].text = NetworkHost.Instance.iapController.PackReward[number][2].ToString() + "H"; // Time        

        // The price is refreshed here because productId has just changed.
        UpdatePrice();
    }

    void UpdatePrice()
    {
		// The store's localized price is used when it has loaded. Otherwise the table price is
		// shown; before Setup runs (no pack yet) the label is left as it is.
		iapProduct = NetworkHost.Instance.iapController.GetProductById(productId);
        if (iapProduct != null && iapProduct.metadata != null && iapProduct.metadata.localizedPriceString != null)
        {
            priceLabel.text = GameUtility.ShortenPriceString(iapProduct.metadata.localizedPriceString);
        }
        else if (packIndex >= 0)
        {
            priceLabel.text = "$" + NetworkHost.Instance.iapController.PackPrice[packIndex].ToString();
        }
    }

    public void OnPurchase()
    {
        NetworkHost.Instance.iapController.ProcessPayment(packIndex);
    }

    public void OnPressQuestion()
    {
        if (packIndex == (int)Pack.Weekend)
        {
            CitrusEventManager.instance.Raise(
                new ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode.WeekendSale));
        }
        else if (packIndex == (int)Pack.Exclusive)
        {
            CitrusEventManager.instance.Raise(
                new ShowWeeklyCardSaleEvent(UIWeeklyCardSaleView.ViewMode.Exclusive));
        }
    }

    /// <summary>
    /// Only the Weekend pack uses the effect. Turning it off first means that a repeat call with
    /// true deactivates and reactivates the object.
    /// </summary>
    public void ShowEffect(bool bShow)
    {
        if (packIndex == (int)Pack.Weekend)
        {
            effect.SetActive(false);
            if (bShow)
            {
                effect.SetActive(true);
            }
        }
    }
}
