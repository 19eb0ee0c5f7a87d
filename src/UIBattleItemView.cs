/*
 * Implements a purchase popup for a battle item, paid with item 1, whose count is shown as the
 * diamond balance. UpdateInformation must run first; it stores the item id and price and reads the
 * balance. A resource update event refreshes the balance. Buying with enough balance spends the
 * price, grants three of the item, closes the view and raises update events. Without enough
 * balance it asks for the diamond view instead. After closing, the view raises
 * BattleItemViewCloseEvent with the item id.
 */
using System.Collections.Generic;
using CitrusFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpdateBattleItemEvent : CitrusGameEvent
{
    public int itemId;
    public UpdateBattleItemEvent(int id)
    {
        itemId = id;
    }
}
public class BattleItemViewCloseEvent : CitrusGameEvent
{
    public int itemId;
    public BattleItemViewCloseEvent(int id)
    {
        itemId = id;
    }
}
public class UIBattleItemView : UIMoveAnimationView
{
    public Image itemImage;
    public List<Sprite> sprites;
    public Text info;
    public Text price;
    public Text currentDiamondText;
    /// <summary>
    /// These hold the values TryPurchase compares, so buying before UpdateInformation would use
    /// zeros.
    /// </summary>
    private int itemId;
    private int itemPrice;
    private int currentDiamond;
    public AudioClip buySound;

    void Start()
    {
       
    }

    void Update()
    {

    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
        CitrusEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
        CitrusEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
    }

    void OnResourceUpdateEvent(ResourceUpdateEvent e)
    {
        currentDiamond = UserItemManager.Instance.GetCount(1);
        currentDiamondText.text = GameUtility.TransformToShorterForm(currentDiamond);
    }

    public override void Show()
    {
        base.Show();

        
    }

    public override void PostClose()
    {
        base.PostClose();
        CitrusEventManager.instance.Raise(new BattleItemViewCloseEvent(itemId));
    }

    public void ClickBuyButton()
    {
        if (!TryPurchase())
        {
            // The diamond status is set before the diamond view is requested, so that view can see
            // why it was opened.
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.buy_items;
            CitrusEventManager.instance.Raise(new ShowDiamondEvent(false));
        }
    }

    bool TryPurchase()
    {
        // A price equal to the balance is enough: price 30 with 30 diamonds buys.
        if (itemPrice <= currentDiamond)
        {
            Singleton<GameSoundManager>.Instance.Play(buySound);
            
            UserStatusManager.Instance.SetTotalHammerPurchaseTime(UserStatusManager.Instance.GetTotalHammerPurchaseTime() + 1);
            
            // Deducts the price and grants exactly three of the item; the same count of 3 is
            // reported to BI below.
            UserItemManager.Instance.TryRemoveItem(1, itemPrice);
            UserItemManager.Instance.AddItem(itemId, 3);
            
            Singleton<BIUtility>.Instance.PurchaseBattleItem(itemPrice, itemId, 3);
            GameMain.Instance.AddCoinCount(itemPrice);
            // The view closes before the resource and item events go out, and the user data upload
            // comes last.
            Close();
            CitrusEventManager.instance.Raise(new ResourceUpdateEvent());
            CitrusEventManager.instance.Raise(new UpdateBattleItemEvent(itemId));
            
            Singleton<NetworkHost>.Instance.UploadAllUserData();
            return true;
        }
        return false;
    }

    void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
    {
    }

    public void UpdateInformation(int ItemId)
    {
        itemId = ItemId;
        GameDataItem data = GameItemManager.Instance.GetItem(itemId);
        
        price.text = data.Value.ToString();
        itemPrice = data.Value;
        currentDiamond = UserItemManager.Instance.GetCount(1);
        currentDiamondText.text = GameUtility.TransformToShorterForm(currentDiamond);
    }

    public void PressCloseButton()
    {
        Close();
        // Only closing by this button reports a cancellation to BI; a purchase closes without one.
        Singleton<BIUtility>.Instance.CancelBattleItem(itemId);
    }
}
