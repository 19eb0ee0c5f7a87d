/*
 * Offers three ways to unlock the next world: stars, enough friend helpers, or paying the price in
 * item 1. UpdateWithWorld fills the friend slots from the helped-friends list and chooses between
 * the ask text and the unlock text. Each successful path goes through UnlockLevel, which marks the
 * unlock, closes the view and unlocks the next world. A purchase the player cannot afford opens
 * the diamond view, and its close event retries the purchase. PostClose resumes main-menu
 * processing only when the view closes without an unlock.
 */
using System;
using System.Collections.Generic;
using WelnetoFramework;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseUnlockEvent : WelnetoGameEvent
{
    public PurchaseUnlockEvent()
    {
    }
}

public class UIUnlockWorldView : UIMoveAnimationView
{
    private const float MinBarLength = 100f;

    public GameObject AskText;
    public GameObject UnlockText;
    public Text UnlockPrice;
    public List<UICurrentFriend> friendList = new List<UICurrentFriend>();
    private int worldIndex;
    private bool bEnoughHelpers;
    private int price;
    /// <summary>
    /// Set only by UnlockLevel and cleared by UpdateWithWorld; PostClose uses it to tell an unlock
    /// apart from a plain dismissal.
    /// </summary>
    private bool bUnlockLevel;

    // Use this for initialization
    void Start()
    {
        // The price is read once in Start, from game value 57, and TryPurchase compares it with
        // the held count of item 1.
        price = GameValueManager.Instance.GetValue(57).Value;
        UnlockPrice.text = price.ToString();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        WelnetoEventManager.instance.AddListener<PurchaseUnlockEvent>(OnPurchaseUnlockEvent);
        WelnetoEventManager.instance.AddListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
    }

    void OnDisable()
    {
        WelnetoEventManager.instance.RemoveListener<PurchaseUnlockEvent>(OnPurchaseUnlockEvent);
        WelnetoEventManager.instance.RemoveListener<DiamondViewPostCloseEvent>(OnDiamondViewPostCloseEvent);
    }

    void OnPurchaseUnlockEvent(PurchaseUnlockEvent e)
    {
        // Logged as unlock type 3 here, where StarUnlock logs 1 and friend help logs 2.
        Singleton<BIUtility>.Instance.UnlockWithType(3);
        UnlockLevel();
    }

    void OnDiamondViewPostCloseEvent(DiamondViewPostCloseEvent e)
    {
        // Runs on every diamond-view close while this view is enabled, so a top-up made there
        // completes the unlock; if the player is still short, nothing happens.
        TryPurchase();
    }

    public void UpdateWithWorld(int index)
    {
        bUnlockLevel = false;
        worldIndex = index;

        // Each helped friend fills one slot in order. Friends beyond the slot count are ignored,
        // and slots without a friend show a question mark.
        List<string> friends = UserSocialManager.Instance.SocialSave.HelpedFriends;

        int count = 0;

        for (int i = 0; i < friendList.Count; i++)
        {
            if (i < friends.Count)
            {
                string friendFBID = friends[i];
                friendList[i].image.gameObject.SetActive(true);
                friendList[i].questionMark.gameObject.SetActive(false);
                count++;

                // The default sprite goes in first, so the slot shows something until a download
                // replaces it.
                friendList[i].image.sprite = friendList[i].defaultImage;

                // update image
                object value = UserSocialManager.Instance.SocialSave.CurrentFriendList.Find(friend => (friend as Dictionary<string, object>)["id"] as string == friendFBID);
                // Friend entries are dictionaries whose picture URL sits at picture.data.url. A
                // helped friend missing from CurrentFriendList keeps the default sprite.
                if (value != null)
                {
                    var item = value as Dictionary<string, object>;
                    Dictionary<string, object> picture = item ["picture"] as Dictionary<string, object>;
                    Dictionary<string, object> data = picture ["data"] as Dictionary<string, object>;
                    Singleton<NetworkHost>.Instance.StartCoroutine (
                        Singleton<NetworkHost>.Instance.UpdateImage (data ["url"] as string, friendList [i].image, false, friendFBID));
                }
            }
            else
            {
                friendList[i].image.gameObject.SetActive(false);
                friendList[i].questionMark.gameObject.SetActive(true);
            }
        }

        // Unlocking with friends needs every slot filled. With 3 slots and 2 helped friends, count
        // is 2, so the ask text stays on.
        bEnoughHelpers = (count == friendList.Count);
        AskText.SetActive(!bEnoughHelpers);
        UnlockText.SetActive(bEnoughHelpers);
    }

    void UnlockLevel()
    {
        // The flag is set before Close so that PostClose, when it runs, skips the main-menu window
        // processing.
        bUnlockLevel = true;
        Close();
        GameMenuMain.Instance.UnlockNextWorld();
    }

    public void StarUnlock()
    {
        Singleton<BIUtility>.Instance.UnlockWithType(1);
        UnlockLevel();
    }

    public void RequestFriendHelp()
    {
        // Without enough helpers, the button asks friends for help and logs in to Facebook first
        // if needed; with enough helpers, it unlocks the world.
        if (!bEnoughHelpers)
        {
            if (FB.IsLoggedIn)
            {
                GameMenuMain.Instance.ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForUnlockWorld, worldIndex);
            }
            else
            {
                Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.AskForUnlock, worldIndex);
            }
        }
        else
        {
            Singleton<BIUtility>.Instance.UnlockWithType(2);
            UnlockLevel();
        }
    }

    public void UnlockByPurchase()
    {
        // If the player has too little, the diamond status is tagged as unlocking a level and the
        // diamond view is opened; closing that view retries TryPurchase.
        if (!TryPurchase())
        {
            UserStatusManager.currentDiamondStatus = UserStatusManager.DiamondStatus.unlock_level;
            WelnetoEventManager.instance.Raise(new ShowDiamondEvent(false));
        }
    }

    bool TryPurchase()
    {
        int cash = UserItemManager.Instance.GetCount(1);

        if (price <= cash)
        {
            // Reached only when price <= cash; for example, a price of 50 with 80 held leaves 30.
            UserItemManager.Instance.TryRemoveItem(1, price);
            WelnetoEventManager.instance.Raise(new ResourceUpdateEvent());
            UnlockLevel();
            return true;
        }

        return false;
    }

    public void InactiveButtonPressed()
    {
        Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.defaultButtonInvalidSound);
    }

    public override void PostClose()
    {
        base.PostClose();

        // Only a dismissal without an unlock, in the main menu scene, resumes the menu's
        // post-close processing.
        if (!bUnlockLevel && UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu)
        {
            GameMenuMain.Instance.StartCoroutine(GameMenuMain.Instance.crProcessWindowPostClose(false));
        }
    }
}
