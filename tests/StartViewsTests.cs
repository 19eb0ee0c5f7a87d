using System;
using CitrusFramework;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

// The start screen's views: settings, feedback, the coin shop and its unpaid purchase, restoring lives, themes and the
// sunflower event's entry.
public class StartViewsTests
{
    // A new run of the program on this save folder, up to the start screen (a first start collects its day-1 bonus).
    static void Launch(string save)
    {
        GameFixture.Restart(save);
        EngineLoop.LoadScene("GameInitLoading");
        for (int i = 0; i < 450 && Get("GameInitLoading/Content") == null; i++)
        {
            EngineLoop.Frame();
            GameObject collect = GameInitLoading.Instance == null ? null : Get("Collect");
            if (collect != null)
            {
                Press(collect);
            }
        }
        Assert.True(Get("GameInitLoading/Content") != null, "no start screen: " + EngineLoop.LastError);
        EngineLoop.Run(1f);
    }

    static string StartScreen()
    {
        string save = GameFixture.Start();
        Launch(save);
        return save;
    }

    static bool Shown(string name)
    {
        return Get(name) != null;
    }

    // The text of the shared message popup, or null when none is open; the popup is closed after reading (every copy
    // of it: listeners left on the event registry by an earlier test's scene may open one more).
    static string TakeMessage()
    {
        string text = null;
        GameObject popup;
        for (int i = 0; i < 3 && (popup = Get("CommonPopUpView")) != null; i++)
        {
            text = text ?? TextIn(popup, "messageText");
            Press(Get("CommonPopUpView/Close"));
        }
        return text;
    }

    // The text of the named object below a view.
    static string TextIn(GameObject view, string name)
    {
        foreach (Text text in view.transform.GetComponentsInChildren<Text>(true))
        {
            if (text.gameObject.name == name)
            {
                return text.text;
            }
        }
        return null;
    }

    static int Coins()
    {
        return UserItemManager.Instance.GetCount(1);
    }

    static void SetLives(int lives)
    {
        UserItemManager.Instance.TryRemoveItem(4, UserItemManager.Instance.GetCount(4));
        UserItemManager.Instance.AddItem(4, lives);
    }

    static void SetCoins(int coins)
    {
        UserItemManager.Instance.TryRemoveItem(1, Coins());
        UserItemManager.Instance.AddItem(1, coins);
    }

    [Fact]
    public void SettingsMusicSoundAndNotificationTogglesAreKeptAfterARestart()
    {
        string save = StartScreen();
        Press("Setting");
        Assert.True(Shown("MusicOn") && Shown("SoundOn") && Shown("SettingMark"));
        Press("MusicOn");
        Press("SoundOn");
        Press("Notification");
        Assert.True(Shown("MusicOff") && Shown("SoundOff"));

        Launch(save);
        Press("Setting");
        Assert.True(Shown("MusicOff") && !Shown("MusicOn"));
        Assert.True(Shown("SoundOff") && !Shown("SoundOn"));
        Assert.False(Shown("SettingMark"));
        Assert.False(UserStatusManager.Instance.GetNotificationToggle());
        Assert.Null(EngineLoop.LastError);
    }

    [Fact]
    public void FeedbackRefusesAShortMessageAndBadEmailsAndSendsAGoodOne()
    {
        StartScreen();
        Press("Setting");
        Press("ContactUs");
        InputField message = Get("FeedbackView(Clone)/Panel/Message").GetComponent<InputField>();
        InputField email = Get("FeedbackView(Clone)/Panel/Email").GetComponent<InputField>();

        message.text = "Too short to read";
        email.text = "me@example.org";
        Press("Send");
        Assert.Equal("Please write at least 20 characters.", TakeMessage());

        message.text = "The third level is far too hard for me.";
        email.text = "";
        Press("Send");
        Assert.Equal("Please enter your email.", TakeMessage());
        email.text = "me.example.org";
        Press("Send");
        Assert.Equal("Please enter a valid email.", TakeMessage());
        Assert.Empty(Singleton<NetworkHost>.Instance.Feedbacks);

        email.text = "me@example.org";
        Press("Send");
        Assert.Null(TakeMessage());
        Assert.False(Shown("FeedbackView(Clone)"));
        Assert.Equal(new[] { "The third level is far too hard for me. Email: me@example.org" }, Singleton<NetworkHost>.Instance.Feedbacks);
    }

    [Fact]
    public void TheCoinShopListsItsPacksAndAPurchaseEndsUnpaid()
    {
        StartScreen();
        int coins = Coins();
        // This weekend's pack is bought already, so on a weekend the pack grid shows no fourth cell.
        UserStatusManager.Instance.SetLastWeekEndSaleTick(DateTime.Now.Ticks);
        Press("TopDiamond");
        Transform grid = Get("DiamondView/Panel/Scroll/content/Grid").transform;
        Assert.Equal(GameDiamondManager.DiamondProductCount, grid.childCount);
        Assert.Equal("100", TextIn(grid.GetChild(0).gameObject, "Coins"));
        Assert.Equal(3, Get("DiamondView/Panel/Scroll/content/PackGrid").GetComponentsInChildren<UIPackCell>().Length);

        Press(grid.GetChild(0).gameObject);
        EngineLoop.Run(1f);
        Assert.True(Shown("FailPurchaseView(Clone)"));
        Assert.Equal(coins, Coins());
        Assert.False(Shown("BlockInputShield(Clone)"));
        Press("CloseFailPurchase");
        Assert.False(Shown("FailPurchaseView(Clone)"));
        Assert.Null(EngineLoop.LastError);
    }

    [Fact]
    public void RestoringLivesFillsThemForCoinsOrOpensTheShopWhenCoinsAreShort()
    {
        StartScreen();
        int price = GameValueManager.Instance.GetValue(GameValueSection.HEART_MONEY_UNIT).Value;
        int cap = GameValueManager.Instance.GetValue(GameValueSection.MAX_HEART_FOR_USER).Value;
        SetLives(1);
        SetCoins(price + 5);
        Press("Lives");
        Assert.Equal(price.ToString(), Get("RestoreLifeView/Panel/normalGroup/Buy/price").GetComponent<Text>().text);
        Press("Buy");
        Assert.Equal(cap, UserItemManager.Instance.GetCount(4));
        Assert.Equal(5, Coins());
        Assert.False(Shown("RestoreLifeView"));

        SetLives(0);
        Press("Lives");
        Press("Buy");
        Assert.Equal(0, UserItemManager.Instance.GetCount(4));
        Assert.Equal(5, Coins());
        Assert.True(Shown("DiamondView") && Shown("RestoreLifeView"));
    }

    // Lives that refill to the cap while the shop is open are not bought again when the shop closes.
    [Fact]
    public void LivesRefilledWhileTheShopIsOpenCostNoCoinsWhenItCloses()
    {
        StartScreen();
        int price = GameValueManager.Instance.GetValue(GameValueSection.HEART_MONEY_UNIT).Value;
        int cap = GameValueManager.Instance.GetValue(GameValueSection.MAX_HEART_FOR_USER).Value;
        SetLives(0);
        SetCoins(5);
        Press("Lives");
        Press("Buy");
        Assert.True(Shown("DiamondView"));

        SetLives(cap);
        SetCoins(price + 5);
        Press("DiamondView/Panel/CloseShop");
        Assert.False(Shown("DiamondView"));
        Assert.Equal(cap, UserItemManager.Instance.GetCount(4));
        Assert.Equal(price + 5, Coins());
    }

    // With no lives a start opens the refill view instead, as unlimited time that has ended does not count; with
    // unlimited time running the level starts and keeps the lives.
    [Fact]
    public void UnlimitedTimeStartsALevelWithNoLivesUntilItEnds()
    {
        StartScreen();
        SetLives(0);
        PlayerPrefs.SetString(UserStatusManager.Instance.GetCurrentUserId() + "_Status.UnlimitedEndTick", DateTime.Now.AddMinutes(-1).Ticks.ToString());
        Press("JumpToNextScene1");
        Assert.True(Shown("RestoreLifeView"));
        Assert.Null(GameMain.Instance);

        Press("RestoreLifeView/Panel/CloseLives");
        UserStatusManager.Instance.AddUnlimited(60);
        Press("JumpToNextScene1");
        EngineLoop.Run(3f);
        Assert.NotNull(GameMain.Instance);
        Assert.Equal(0, UserItemManager.Instance.GetCount(4));
    }

    [Fact]
    public void TheThemesViewListsTheShippedThemesAndPickingAUsableOneSwitchesIt()
    {
        StartScreen();
        Press("Theme");
        EngineLoop.Run(2f);
        Assert.True(Shown("Theme1") && Shown("Theme2") && !Shown("Theme3"));
        Assert.True(Shown("Theme1/Selected"));
        Assert.Equal("FREE TRIAL", Get("Theme2/TrialLabel").GetComponent<Text>().text);

        Press("Theme2");
        Assert.Equal("Catcat", UserStatusManager.Instance.GetCurrentThemeType());
        Assert.True(Shown("Theme2/Selected") && !Shown("Theme1/Selected"));
        Assert.Equal("1 Hour Left", Get("Theme2/TrialLabel").GetComponent<Text>().text);

        Press("Theme1");
        Assert.Equal("Classic", UserStatusManager.Instance.GetCurrentThemeType());
        Assert.Null(EngineLoop.LastError);
    }

    // A theme added to the table after the cells were built gets its cell when the view reopens, and the first cell,
    // hidden at the close for the new theme's entry, drops in again.
    [Fact]
    public void AThemeAddedAfterTheViewWasBuiltGetsACellWhenItReopens()
    {
        StartScreen();
        Press("Theme");
        EngineLoop.Run(2f);
        Singleton<NetworkHost>.Instance.GameThemeArray.Add(new GameTheme(new System.Collections.Generic.Dictionary<string, object>
        {
            { "ThemeName", "Candy" }, { "ShownName", "Candy" }, { "ProductId", "com.keplerlite.theme2" }, { "Price", "1.99" }, { "TimerId", 1 }
        }));
        Press("CloseThemes");

        Press("Theme");
        EngineLoop.Run(2f);
        Assert.True(Shown("Theme1/anim") && Shown("Theme2") && Shown("Theme3"));
        Assert.Equal(3, UserStatusManager.Instance.GetLastThemeCount());
        Assert.Null(EngineLoop.LastError);
    }

    [Fact]
    public void TheSunflowerEventRefusesALevelBelowItsThreshold()
    {
        StartScreen();
        GameObject button = Get("SpecialLevelButton");
        if (button != null)
        {
            Press(button);
        }
        else
        {
            // Outside Friday to Monday the event button is hidden; its bound handler is called as the button would.
            GameInitLoading.Instance.OnStartSpecialLevel();
            EngineLoop.Run(0.5f);
        }
        Assert.Equal("Complete level 15 to unlock Event!", TakeMessage());
        Assert.False(Shown("SunflowerEnterView(Clone)"));
    }

    // Rule: the threshold is value 114; at it the event view opens with the player's tickets and flowers.
    [Fact]
    public void AtTheThresholdTheSunflowerEventViewOpens()
    {
        StartScreen();
        UserStatusManager.Instance.TryToSetClearedLevel(GameValueManager.Instance.GetValue(114).Value);
        GameInitLoading.Instance.OnStartSpecialLevel();
        EngineLoop.Run(0.5f);
        Assert.Null(TakeMessage());
        Assert.True(Shown("SunflowerEnterView(Clone)"));
        Assert.Equal(Math.Max(UserStatusManager.Instance.GetSunflowerTicket(), 0).ToString(), Get("SunflowerEnterView(Clone)/Panel/Tickets").GetComponent<Text>().text);
        Assert.Null(EngineLoop.LastError);
    }

    // Rule: a purchase the store answers paid (a test's own call) is granted once: the pack's coins, once.
    [Fact]
    public void APaidCoinPackAddsItsCoinsOnce()
    {
        string save = StartScreen();
        int coins = Coins();
        Press("TopDiamond");
        Transform cell = Get("DiamondView/Panel/Scroll/content/Grid").transform.GetChild(0);
        StandInStore.SucceedNextPurchase();
        Press(cell.gameObject);
        EngineLoop.Run(7f);
        Assert.Equal(coins + 100, Coins());
        Assert.False(Shown("FailPurchaseView(Clone)"));
        EngineLoop.Run(3f);
        Assert.Equal(coins + 100, Coins());

        // The checked receipt is not granted again by the next start's pending-purchase pass.
        Launch(save);
        Assert.Equal(coins + 100, Coins());
    }

    // The Setting button's badge shows while the theme list holds more themes than the player has seen (none yet);
    // the Shop button's free-coins badge stays off, as no ad can be watched.
    [Fact]
    public void TheStartScreenBadgesShowWhenTheirConditionsHold()
    {
        StartScreen();
        Assert.True(Shown("GameInitLoading/Content/Setting/newButton"));
        Assert.False(Get("GameInitLoading/Content/Shop").GetComponent<UIShopButton>().freeButton.activeSelf);
    }

    // The shop's card cell (shown once the card's level is cleared) opens the card sale; a paid card adds the first
    // day's 25 coins and shows day 1 of 7.
    [Fact]
    public void AWeeklyCardBoughtFromTheShopPaysItsFirstDay()
    {
        StartScreen();
        int coins = Coins();
        UserStatusManager.Instance.TryToSetClearedLevel((GameArrayManager.Instance.ArrayDic[(int)GameArrayManager.ArrayType.LevelValue] as GameDataArray).Value[0]);
        Press("TopDiamond");
        Assert.Equal("175", TextOf("CardCell/Coins"));
        Assert.Equal("$2.99", TextOf("CardCell/Price"));
        Press("CardCell");
        Assert.Equal("$2.99", TextOf("WeeklyCardSaleView(Clone)/Panel/price"));
        StandInStore.SucceedNextPurchase();
        Press("WeeklyCardSaleView(Clone)/Panel/Buy");
        WaitFor("CardRewardView(Clone)");
        Assert.Equal("DAYS:1/7", TextOf("CardRewardView(Clone)/Panel/rewardDay"));
        Assert.Equal(coins + 25, Coins());
        Assert.Equal(1, UserStatusManager.Instance.GetWeeklyCardStatus());
        Assert.Null(EngineLoop.LastError);
    }

    // A paid offer pack adds its coins, hammers and unlimited hours with their popups, and the next pack is offered.
    [Fact]
    public void AnOfferPackBoughtFromItsCellAddsItsRewards()
    {
        StartScreen();
        int coins = Coins();
        // This weekend's pack is bought already, so on a weekend the next pack to offer is the ordinary one.
        UserStatusManager.Instance.SetLastWeekEndSaleTick(DateTime.Now.Ticks);
        Press("TopDiamond");
        // The weekend and exclusive cells come first; the third cell is the first ordinary pack.
        GameObject cell = Get("DiamondView/Panel/Scroll/content/PackGrid").transform.GetChild(2).gameObject;
        Assert.Equal("$1.99", TextIn(cell, "priceLabel"));
        StandInStore.SucceedNextPurchase();
        Press(cell.GetComponentInChildren<Button>().gameObject);
        WaitFor("RewardView(Clone)");
        Assert.Equal(coins + 500, Coins());
        Assert.Equal(2, UserItemManager.Instance.GetCount(401));
        Assert.Equal(1, UserStatusManager.Instance.FindNextValidPack());
        Press("RewardView(Clone)/Panel/Collect");
        WaitFor("UnlimitedView(Clone)");
        Assert.True(UserStatusManager.Instance.HaveUnlimitedStamina());
        Assert.Null(EngineLoop.LastError);
    }
}
