/*
 * Runs the level-failed popup. Show fills the level text, shows either a normal panel or a
 * rewarded-ad panel, records fail statistics and adds a pack cell under bottomAnchor, with the
 * buttons kept off until MoveInComplete. Retry goes through OnStartLevel and TryStartLevel. If the
 * energy check fails, bPendingStart is set and the restore-life view opens, and the retry is tried
 * once more when RestoreLifePostCloseEvent arrives. Close goes to DidClose either directly or
 * through a FreeHammer confirmation. Both event listeners exist only while the view is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;
using DG.Tweening;

/// <summary>
/// Class UIFailView.
/// </summary>
public class UIFailView : UIMoveAnimationView
{
    /// <summary>
    /// The tip sprites
    /// </summary>
    public List<Sprite> TipSprites;

    /// <summary>
    /// The tip image
    /// </summary>
    public Image TipImage;

    /// <summary>
    /// The message
    /// </summary>
    public Text Message;

    /// <summary>
    /// The normal group
    /// </summary>
    public GameObject normalGroup;
    /// <summary>
    /// The ad group
    /// </summary>
    public GameObject adGroup;
    /// <summary>
    /// The free coin group
    /// </summary>
    public GameObject freeCoinGroup;

    /// <summary>
    /// The bottom group
    /// </summary>
    public GameObject bottomGroup;

    /// <summary>
    /// The pack prefab
    /// </summary>
    public GameObject packPrefab;
    /// <summary>
    /// The bottom anchor
    /// </summary>
    public Transform bottomAnchor;

    /// <summary>
    /// Set only by OnStartLevel after a failed energy check. OnRestoreLifePostCloseEvent uses it
    /// and clears it, so one restore-life close gives at most one retry.
    /// </summary>
    private bool bPendingStart;

    [SerializeField]
    private Text LoseComment;
    [SerializeField]
    private Text LoseCommentAd;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Called when [enable].
    /// </summary>
    void OnEnable()
    {
        // Paired with the RemoveListener calls in OnDisable.
        CitrusEventManager.instance.AddListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
        CitrusEventManager.instance.AddListener<AdExtraHammerFinishEvent>(OnAdExtraHammerFinishEvent);
    }

    /// <summary>
    /// Called when [disable].
    /// </summary>
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RestoreLifePostCloseEvent>(OnRestoreLifePostCloseEvent);
        CitrusEventManager.instance.RemoveListener<AdExtraHammerFinishEvent>(OnAdExtraHammerFinishEvent);

    }

    /// <summary>
    /// Called when [restore life post close event].
    /// </summary>
    /// <param name="e">The e.</param>
    void OnRestoreLifePostCloseEvent(RestoreLifePostCloseEvent e)
    {
        // The flag is cleared even if this second attempt fails, so the player has to press start
        // again to reopen the restore-life view.
        if (bPendingStart)
        {
            TryStartLevel();
        }
        bPendingStart = false;
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
        // When FreeHammer is set, the view closes only if the confirmation invokes its callback.
        // Otherwise it stays open.
        if (GameLevelManager.Instance.FreeHammer)
        {
            CitrusEventManager.instance.Raise(new ShowConfirmationEvent(string.Empty, () => DidClose(), UIConfirmation.Type.FreeHammer));
        }
        else
        {
            DidClose();
        }
    }

    /// <summary>
    /// Dids the close.
    /// </summary>
    void DidClose()
    {
        // Buttons are disabled first. The return-to-loading coroutine runs on GameMain's
        // MonoBehaviour, so its lifetime follows GameMain rather than this view.
        ToggleButtonActive(false);
        CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, true, true));
        GameTutorialMain.Instance.RemoveAllOveride();
        base.Close();
        GameMain.Instance.StartCoroutine(GameMain.Instance.crReturnToLoading());
    }

    public override void Show()
    {
        AdsUtility.Instance.HideBanner();
        // Both labels show the next level: 11 cleared levels gives "Level 12".
        LoseComment.text = "Level " + (UserStatusManager.Instance.GetClearedLevel() + 1);
        LoseCommentAd.text = "Level " + (UserStatusManager.Instance.GetClearedLevel() + 1);


        // The normal and ad panels are mutually exclusive. The free-coin panel depends only on
        // UIDiamondView.CanWatchAd, and it is reported as "coin_empty" only when it appears next
        // to the normal panel.
        bool showAd = CanWatchAd();
        normalGroup.SetActive(!showAd);
        adGroup.SetActive(showAd);
        freeCoinGroup.SetActive(UIDiamondView.CanWatchAd());
        if (normalGroup.activeSelf && freeCoinGroup.activeSelf)
        {
            BIUtility.Instance.PreWatchAd("coin_empty");
        }

        base.Show();

        // Buttons stay disabled until MoveInComplete turns them back on.
        ToggleButtonActive(false);
        // Raises the stored total fail count by one and also calls IncreaseFailTime.
        UserStatusManager.Instance.SetTotalFailTime(UserStatusManager.Instance.GetTotalFailTime() + 1);
        UserStatusManager.Instance.IncreaseFailTime();

        BIUtility.Instance.LevelLifeTime();
        BIUtility.Instance.UpdateProfile();

        // Zero or negative energy counts as one more out-of-life occurrence.
        if (UserItemManager.Instance.GetCount(ItemType.Energy) <= 0)
        {
            UserStatusManager.Instance.SetOutOfLifeTime(UserStatusManager.Instance.GetOutOfLifeTime() + 1);
            BIUtility.Instance.OutOfLife();
        }

        //bottom
        int realSeasonPackID = UserStatusManager.Instance.FindNextValidPack();
        // Every Show instantiates a new pack cell under bottomAnchor. Passing false keeps the
        // prefab's local layout instead of its world position.
        GameObject bottomPackObj = (GameObject)Instantiate(packPrefab, bottomAnchor, false);
        UIPackCell bottomPack = bottomPackObj.GetComponent<UIPackCell>();
        bottomPack.Setup(realSeasonPackID, true);
    }

    /// <summary>
    /// Moves the in complete.
    /// </summary>
    public void MoveInComplete()
    {
        GameMain.Instance.PlayLoseSound();
        ToggleButtonActive(true);
        bottomGroup.SetActive(true);
    }

    /// <summary>
    /// Retries this instance.
    /// </summary>
    public void Retry()
    {
        // Follows the same close steps as DidClose, but it updates banner info instead of hiding
        // the banner and starts the retry coroutine instead of returning to loading.
        AdsUtility.Instance.UpdateBannerInfo();
        CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, true, true));

        ToggleButtonActive(false);
        GameTutorialMain.Instance.RemoveAllOveride();
        base.Close();
        GameMain.Instance.StartCoroutine(GameMain.Instance.crRetryLevel());
    }

    /// <summary>
    /// Determines whether this instance is active.
    /// </summary>
    /// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
    public bool IsActive()
    {
        return Mask.activeInHierarchy;
    }

    /// <summary>
    /// Updates the UI.
    /// </summary>
    /// <param name="index">The index.</param>
    public void UpdateUI(int index)
    {
    }

    /// <summary>
    /// Called directly for a retry and also by OnAdExtraHammerFinishEvent.
    /// </summary>
    public void OnStartLevel()
    {
        if (!TryStartLevel())
        {
            bPendingStart = true;
            GameMain.Instance.ShowRestoreLifeView();
        }
    }

    bool TryStartLevel()
    {
        // Reads the required energy from game value 34. Special levels ignore it.
        int needLife = GameValueManager.Instance.GetValue(34).Value;
        bool hasEnoughLife;
        //step 2: check current life is satisfied
        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            // Special levels need only a ticket count above zero. Normal levels pass with
            // unlimited stamina or enough energy: with needLife 1, energy 0 fails and energy 1
            // passes.
            hasEnoughLife = UserStatusManager.Instance.GetChristmasTicket() > 0;
        }
        else
        {
            hasEnoughLife = UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount(ItemType.Energy) >= needLife;
        }

        //step 3: do what you want
        if (hasEnoughLife)
        {
            Retry();
            BIUtility.Instance.StartGame(2);
        }
        // Returning false is what makes OnStartLevel set bPendingStart.
        return hasEnoughLife;
    }

    public void WatchAd()
    {
        // When no rewarded ad is available, a message is shown and nothing is counted.
        if (!AdsUtility.Instance.HaveRewarded())
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
            return;
        }

        // The count and timestamp are stored before the ad shows. CanWatchAd reads them as the ad
        // limit and the cooldown start, using local DateTime.Now.
        UserStatusManager.Instance.SetAdFreeHammerTime(UserStatusManager.Instance.GetAdFreeHammerTime() + 1);
        UserStatusManager.Instance.SetAdFreeHammerTick(System.DateTime.Now.Ticks);
        AdsUtility.Instance.ShowRewarded(AdsUtility.AdLocation.FailPass);
        GameSoundManager.Instance.Play(GameSoundManager.Instance.defaultButtonSound);
        ToggleButtonActive(false);

        // When the timer fires, the panel switches back to the normal group and hides both ad
        // offers, so they are not offered again in this showing.
        UnityTimer.Start(this, 2, () =>
        {
            normalGroup.SetActive(true);
            freeCoinGroup.SetActive(false);
            adGroup.SetActive(false);
            ToggleButtonActive(true);
        });
    }

    public void OnFreeCoin()
    {
        // The free-coin panel is hidden before the availability check, so it also disappears when
        // no ad is available.
        freeCoinGroup.SetActive(false);
        if (!AdsUtility.Instance.HaveRewarded())
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Internet_Unconnect_Des"));
            return;
        }
        UserStatusManager.Instance.SetAdCoinShopTime(UserStatusManager.Instance.GetAdCoinShopTime() + 1);
        UserStatusManager.Instance.SetAdCoinShopTick(System.DateTime.Now.Ticks);
        AdsUtility.Instance.ShowRewarded(AdsUtility.AdLocation.CoinShop);
        GameSoundManager.Instance.Play(GameSoundManager.Instance.defaultButtonSound);
        ToggleButtonActive(false);

        UnityTimer.Start(this, 2, () =>
        {
            ToggleButtonActive(true);
        });
    }

    /// <summary>
    /// Returns false as soon as any check fails, in the order shown. It returns true only if every
    /// check passes, and only then reports "level_fail".
    /// </summary>
    bool CanWatchAd()
    {
        if (!AdsUtility.Instance.HaveRewarded())
        {
            return false;
        }
        // Holding more than 3 coins rules out the offer.
        if (UserItemManager.Instance.GetCount(ItemType.Coin) > 3)
        {
            return false;
        }
        int IAPAmountLimit, ClearLevelLimit, LoginDaysLimit, AdAmountLimit, AdTimeLimit;
        // Players with no purchases read thresholds 92 to 96, and all others read 97 to 101.
        if (UserStatusManager.Instance.GetIAPCount() == 0)
        {
            IAPAmountLimit = GameValueManager.Instance.GetValue(92).Value;
            ClearLevelLimit = GameValueManager.Instance.GetValue(93).Value;
            LoginDaysLimit = GameValueManager.Instance.GetValue(94).Value;
            AdAmountLimit = GameValueManager.Instance.GetValue(95).Value;
            AdTimeLimit = GameValueManager.Instance.GetValue(96).Value;
        }
        else
        {
            IAPAmountLimit = GameValueManager.Instance.GetValue(97).Value;
            ClearLevelLimit = GameValueManager.Instance.GetValue(98).Value;
            LoginDaysLimit = GameValueManager.Instance.GetValue(99).Value;
            AdAmountLimit = GameValueManager.Instance.GetValue(100).Value;
            AdTimeLimit = GameValueManager.Instance.GetValue(101).Value;
        }

        if (UserStatusManager.Instance.GetIAPValue() > IAPAmountLimit)
        {
            return false;
        }
        if (UserStatusManager.Instance.GetClearedLevel() < ClearLevelLimit)
        {
            return false;
        }
        if (UserStatusManager.Instance.GetAccumulateLogin() < LoginDaysLimit)
        {
            return false;
        }
        if (UserStatusManager.Instance.GetAdFreeHammerTime() >= AdAmountLimit)
        {
            return false;
        }
        // Uses AdsUtility's own totalFailTime, not the UserStatusManager counter. Show calls this
        // method before raising that counter. An even value blocks the offer.
        if (AdsUtility.Instance.totalFailTime % 2 == 0)
        {
            return false;
        }
        System.DateTime lastTime;
        // Cooldown end = stored tick + AdTimeLimit minutes. An ad at 10:00 with a limit of 30
        // stays blocked until 10:30.
        lastTime = System.DateTime.MinValue.AddTicks(UserStatusManager.Instance.GetAdFreeHammerTick()).AddMinutes((double)AdTimeLimit);
        if (lastTime.CompareTo(System.DateTime.Now) > 0)	// A > B
        {
            return false;
        }
        BIUtility.Instance.PreWatchAd("level_fail");
        return true;
    }

    void OnAdExtraHammerFinishEvent(AdExtraHammerFinishEvent e)
    {
        // After the extra-hammer ad, the level is started through the same energy check.
        OnStartLevel();
    }
}
