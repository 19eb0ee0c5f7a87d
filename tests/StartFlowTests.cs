using System;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

// The start scene: loading, the start-up popups in their order, the start screen, reminders and the back key.
public class StartFlowTests
{
    // A new run of the program on this save folder: the first scene is built and run until its popup queue starts.
    static void Launch(string save)
    {
        GameFixture.Restart(save);
        EngineLoop.LoadScene("GameInitLoading");
    }

    // The player left this many days ago (last login and last play stamped then).
    static void AwayFor(double days)
    {
        long then = DateTime.Now.AddDays(-days).Ticks;
        UserStatusManager.Instance.SetLastLoginTick(then);
        UserStatusManager.Instance.SetLastPlayTick(then);
    }

    // A first start, with its daily bonus collected, up to the start screen.
    static string FirstStart()
    {
        string save = GameFixture.Start();
        Launch(save);
        WaitFor("LoginBonusView(Clone)");
        Press("LoginBonusView(Clone)/Panel/Collect");
        WaitFor("GameInitLoading/Content");
        return save;
    }

    [Fact]
    public void FirstStartLoadsTheBundlesGivesDayOneBonusAndShowsLevelOne()
    {
        string save = GameFixture.Start();
        Launch(save);
        WaitFor("LoginBonusView(Clone)");
        Assert.Equal("Done!", TextOf("GameInitLoading/LoadingBar/LoadingTxt"));
        Assert.Equal("Day 1", TextOf("LoginBonusView(Clone)/Panel/dayText"));
        Assert.Equal(20, UserItemManager.Instance.GetCount(1));
        Assert.Null(Get("GameInitLoading/Content"));

        Press("LoginBonusView(Clone)/Panel/Collect");
        WaitFor("GameInitLoading/Content");
        Assert.Equal("Level 1", TextOf("GameInitLoading/Content/JumpToNextScene1/Label"));
        Assert.Null(EngineLoop.LastError);
    }

    [Fact]
    public void ASecondStartOnTheNextDayGivesTheNextDaysBonusAndTheSameDayNone()
    {
        string save = FirstStart();
        Launch(save);
        WaitFor("GameInitLoading/Content");
        Assert.Null(EngineLoop.Find("LoginBonusView(Clone)"));

        AwayFor(1);
        Launch(save);
        WaitFor("LoginBonusView(Clone)");
        Assert.Equal("Day 2", TextOf("LoginBonusView(Clone)/Panel/dayText"));
        Assert.Equal(1, UserItemManager.Instance.GetCount(401));
    }

    [Fact]
    public void AWeekAwayGivesTheSevenDayGiftAndItsUnlimitedLives()
    {
        string save = FirstStart();
        AwayFor(9);
        Launch(save);
        WaitFor("WelcomebackView(Clone)");
        Assert.Equal("x200", TextOf("WelcomebackView(Clone)/Panel/Coins/Count"));
        Assert.Equal("x2h", TextOf("WelcomebackView(Clone)/Panel/Unlimited/Count"));
        Assert.Equal(220, UserItemManager.Instance.GetCount(1));
        Assert.Equal(3, UserItemManager.Instance.GetCount(401));

        Press("WelcomebackView(Clone)/Panel/Collect");
        WaitFor("UnlimitedView(Clone)");
        Assert.Equal("2H", TextOf("UnlimitedView(Clone)/Panel/timeLabel"));
        Assert.True(UserStatusManager.Instance.HaveUnlimitedStamina());
    }

    [Fact]
    public void TheGiftGrowsWithTheDaysAwayCountedFromTheLastPlayDaysMidnight()
    {
        string save = FirstStart();
        // Away 3 days: no gift yet; 4 days (past the fourth midnight): the 3-day gift; 6: the 5-day one; 8: the 7-day one.
        int[] days = { 3, 4, 6, 8 };
        int[] coins = { 0, 50, 100, 200 };
        for (int i = 0; i < days.Length; i++)
        {
            AwayFor(days[i]);
            Launch(save);
            WaitFor(coins[i] > 0 ? "WelcomebackView(Clone)" : "LoginBonusView(Clone)");
            if (coins[i] > 0)
            {
                Assert.Equal("x" + coins[i], TextOf("WelcomebackView(Clone)/Panel/Coins/Count"));
            }
            else
            {
                Assert.Null(EngineLoop.Find("WelcomebackView(Clone)"));
            }
            Assert.Equal(i >= 1 ? 1 : 0, UserStatusManager.Instance.GetClaimPackage3());
            Assert.Equal(i >= 2 ? 1 : 0, UserStatusManager.Instance.GetClaimPackage5());
            Assert.Equal(i >= 3 ? 1 : 0, UserStatusManager.Instance.GetClaimPackage7());
        }
    }

    [Fact]
    public void AWeeklyCardDayGivesTwentyFiveCoinsOncePerDay()
    {
        string save = FirstStart();
        UserStatusManager.Instance.SetWeeklyCardTick(DateTime.Now.AddDays(-2).Ticks);
        Launch(save);
        WaitFor("CardRewardView(Clone)");
        Assert.Equal("DAYS:3/7", TextOf("CardRewardView(Clone)/Panel/rewardDay"));
        Assert.Equal(45, UserItemManager.Instance.GetCount(1));
        Press("CardRewardView(Clone)/Panel/Collect");
        WaitFor("GameInitLoading/Content");

        Launch(save);
        WaitFor("GameInitLoading/Content");
        Assert.Equal(45, UserItemManager.Instance.GetCount(1));
    }

    [Fact]
    public void AValidExclusiveOfferShowsItsSalePopup()
    {
        string save = FirstStart();
        TriggerExclusive();
        Launch(save);
        WaitFor("WeeklyCardSaleView(Clone)");
        Assert.Equal("EXCLUSIVE OFFER", TextOf("WeeklyCardSaleView(Clone)/Panel/title"));
        Assert.Equal("24H Left", TextOf("WeeklyCardSaleView(Clone)/Panel/timeGroup/timeLabel"));
        Press("WeeklyCardSaleView(Clone)/Panel/Close");
        WaitFor("GameInitLoading/Content");
    }

    [Fact]
    public void OnlyOneSaleOpensInAPassAndTheVersionSaleWaits()
    {
        string save = FirstStart();
        UserStatusManager.Instance.TryToSetClearedLevel(20);
        // This weekend's sale is bought already, so on a weekend it does not come first.
        UserStatusManager.Instance.SetLastWeekEndSaleTick(DateTime.Now.Ticks);
        TriggerExclusive();
        UserStatusManager.Instance.SetWeeklyCardTick(DateTime.Now.AddDays(-10).Ticks);
        Launch(save);
        WaitFor("WeeklyCardSaleView(Clone)");
        Assert.Equal("EXCLUSIVE OFFER", TextOf("WeeklyCardSaleView(Clone)/Panel/title"));
        Press("WeeklyCardSaleView(Clone)/Panel/Close");
        WaitFor("FBConnectView(Clone)");
        Assert.Null(EngineLoop.Find("WeeklyCardSaleView(Clone)"));
        Assert.NotEqual(Application.version, UserStatusManager.Instance.GetSaleVersion());
    }

    // The first sign-in links the player and pays the connect reward with its popup; the next start shows no prompt,
    // and a later sign-in pays nothing.
    [Fact]
    public void TheFacebookPromptSignsInAndPaysTheConnectRewardOnce()
    {
        string save = FirstStart();
        UserStatusManager.Instance.TryToSetClearedLevel(6);
        Launch(save);
        WaitFor("FBConnectView(Clone)");
        Press("FBConnectView(Clone)/Panel/SignIn");
        WaitFor("CommonPopUpView/rewardGroup");
        Assert.Equal("x100", TextOf("CommonPopUpView/rewardGroup/rewardGrid/RewardCell(Clone)/number"));
        Assert.Equal(120, UserItemManager.Instance.GetCount(1));
        Assert.True(UserStatusManager.Instance.FBIdExsits());
        Press("CommonPopUpView/Close");
        Assert.Null(EngineLoop.Find("FBConnectView(Clone)"));
        WaitFor("GameInitLoading/Content");

        FB.LogOut();
        Launch(save);
        WaitFor("GameInitLoading/Content");
        Assert.Null(Get("FBConnectView(Clone)"));
        UserItemManager.Instance.TryRemoveItem(4, 1);
        Press("GameInitLoading/Content/Lives");
        Press("RestoreLifeView/Panel/AskFriends");
        Assert.True(FB.IsLoggedIn);
        Assert.Equal(120, UserItemManager.Instance.GetCount(1));
    }

    [Fact]
    public void TheStartUpPopupsOpenOneAfterAnotherInTheirOrder()
    {
        string save = FirstStart();
        UserStatusManager.Instance.TryToSetClearedLevel(6);
        UserStatusManager.Instance.SetWeeklyCardTick(DateTime.Now.AddDays(-1).Ticks);
        TriggerExclusive();
        AwayFor(5);
        Launch(save);
        string[] order = { "WelcomebackView", "LoginBonusView", "CardRewardView", "WeeklyCardSaleView", "FBConnectView" };
        string[] buttons = { "Panel/Collect", "Panel/Collect", "Panel/Collect", "Panel/Close", "Panel/Close" };
        for (int i = 0; i < order.Length; i++)
        {
            WaitFor(order[i] + "(Clone)");
            foreach (string later in order.Skip(i + 1))
            {
                Assert.Null(Get(later + "(Clone)"));
            }
            Assert.Null(Get("GameInitLoading/Content"));
            Press(order[i] + "(Clone)/" + buttons[i]);
        }
        WaitFor("GameInitLoading/Content");
        Assert.Null(EngineLoop.LastError);
    }

    [Fact]
    public void PausingTheAppSchedulesTheRemindersAndResumingClearsThem()
    {
        FirstStart();
        EngineLoop.Pause(true);
        Assert.Contains(LocalNotification.Scheduled, e => e.Id == 2 && e.Title == "DAILY BONUS!" && e.IntervalMs == 86400000L);
        Assert.Contains(LocalNotification.Scheduled, e => e.Id == 3 && e.Title == "SPECIAL GIFT!");
        EngineLoop.Pause(false);
        Assert.DoesNotContain(LocalNotification.Scheduled, e => e.Id == 2 || e.Id == 3);
    }

    // The weekly card, event and theme notices are cleared at resume too, so with the toggle turned off the next
    // pause leaves nothing scheduled.
    [Fact]
    public void WithNotificationsTurnedOffNoNoticeStaysAfterResumeAndPause()
    {
        FirstStart();
        EngineLoop.Pause(true);
        Assert.Contains(LocalNotification.Scheduled, e => e.Id == 105 && e.Title == "NEW EVENT!");
        EngineLoop.Pause(false);
        Assert.Empty(LocalNotification.Scheduled);

        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        Press("GameInitLoading/Content/Setting");
        Press("SettingView(Clone)/Panel/Notification");
        Assert.False(UserStatusManager.Instance.GetNotificationToggle());
        EngineLoop.Pause(true);
        Assert.Empty(LocalNotification.Scheduled);
    }

    [Fact]
    public void TheBackKeyQuitsOnlyWhenNoPopupIsOpen()
    {
        string save = GameFixture.Start();
        Launch(save);
        WaitFor("LoginBonusView(Clone)");
        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.Run(0.5f);
        Assert.False(EngineLoop.QuitRequested);

        Press("LoginBonusView(Clone)/Panel/Collect");
        WaitFor("GameInitLoading/Content");
        EngineLoop.Run(2.5f);
        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.Run(0.5f);
        Assert.True(EngineLoop.QuitRequested);
    }

    // Rewards stored from the server wait for the next start: each list in turn is added with its popup, an
    // unlimited-lives reward then shows its hours, and the handed-out lists are gone from the save.
    [Fact]
    public void StoredRewardsAreHandedOutWithTheirPopupsAtTheNextStart()
    {
        string save = FirstStart();
        int coins = UserItemManager.Instance.GetCount(1);
        UserStatusManager.Instance.AddRewardList(new RewardList(new int[] { 50, 0, 0, 2 }));
        UserStatusManager.Instance.AddRewardList(new RewardList(new int[] { 0, 3 }));
        UserStatusManager.Instance.SaveData();
        Launch(save);

        WaitFor("RewardView(Clone)/Panel/Reward1");
        Assert.Null(Get("RewardView(Clone)/Panel/Reward2"));
        Assert.Equal("x50", Get("RewardView(Clone)/Panel/Reward0").GetComponent<UIReward>().number.text);
        Assert.Equal(coins + 50, UserItemManager.Instance.GetCount(1));
        Assert.Equal(0, UserItemManager.Instance.GetCount(401));
        Press("RewardView(Clone)/Panel/Collect");
        WaitFor("UnlimitedView(Clone)");
        Assert.True(UserStatusManager.Instance.HaveUnlimitedStamina());
        Press("UnlimitedView(Clone)/Panel/OK");

        WaitFor("RewardView(Clone)/Panel/Reward0");
        Assert.Null(Get("RewardView(Clone)/Panel/Reward1"));
        Assert.Equal(3, UserItemManager.Instance.GetCount(401));
        Press("RewardView(Clone)/Panel/Collect");
        WaitFor("GameInitLoading/Content");
        Assert.Empty(UserStatusManager.Instance.GetRewardList());
        Assert.Null(EngineLoop.LastError);
    }

    // Past day 7 a card with its renew flag offers the renewal once; Renew opens the card sale, whose unpaid Buy
    // leaves the coins as they were.
    [Fact]
    public void AnEndedWeeklyCardOffersItsRenewalAndTheSale()
    {
        string save = FirstStart();
        UserStatusManager.Instance.SetWeeklyCardTick(DateTime.Now.AddDays(-8).Ticks);
        UserStatusManager.Instance.SetCardRenewStatus(1);
        Launch(save);
        Press(WaitFor("CardRenewView(Clone)/Panel/Renew"));
        WaitFor("WeeklyCardSaleView(Clone)");
        Assert.Equal("WEEKLY CARD", TextOf("WeeklyCardSaleView(Clone)/Panel/title"));
        Assert.Equal("$2.99", TextOf("WeeklyCardSaleView(Clone)/Panel/price"));
        Press("WeeklyCardSaleView(Clone)/Panel/Buy");
        WaitFor("FailPurchaseView(Clone)");
        Assert.Equal(20, UserItemManager.Instance.GetCount(1));
        Assert.Equal(0, UserStatusManager.Instance.GetCardRenewStatus());
    }

    // A free trial over for more than an hour offers its theme once at the next start; a paid offer makes the theme
    // owned and shows it gained.
    [Fact]
    public void AnExpiredTrialOffersItsThemeAndAPaidOfferGrantsIt()
    {
        string save = FirstStart();
        UserStatusManager.Instance.SetThemeTimerAtIndex(0, DateTime.Now.AddHours(-2).Ticks);
        Launch(save);
        WaitFor("ThemePurchaseView(Clone)");
        Assert.Equal("$1.99", TextOf("ThemePurchaseView(Clone)/Panel/price"));
        Assert.Equal(-1, UserStatusManager.Instance.GetThemeTimerAtIndex(0));
        StandInStore.SucceedNextPurchase();
        Press("ThemePurchaseView(Clone)/Panel/Buy");
        WaitFor("ThemeGainView(Clone)");
        Assert.Contains("CAT CAT THEME", TextOf("ThemeGainView(Clone)/Panel/themeText"));
        Assert.True(UserStatusManager.Instance.HaveObtainedTheme("Catcat"));
        Press("ThemeGainView(Clone)/Panel/OK");
        Assert.Null(Get("ThemePurchaseView(Clone)"));
        Assert.Null(EngineLoop.LastError);
    }

    // A trial whose offer was closed unbought has no time left in the themes view.
    [Fact]
    public void AfterARefusedTrialOfferTheThemesViewShowsNoTimeLeft()
    {
        string save = FirstStart();
        UserStatusManager.Instance.SetThemeTimerAtIndex(0, DateTime.Now.AddHours(-2).Ticks);
        Launch(save);
        WaitFor("ThemePurchaseView(Clone)");
        Press("ThemePurchaseView(Clone)/Panel/Close");
        Press("GameInitLoading/Content/Theme");
        EngineLoop.Run(2f);
        Assert.Equal("0 Hour Left", TextOf("Theme2/TrialLabel"));
        Assert.Null(EngineLoop.LastError);
    }

    // A paid theme whose receipt was still waiting when the app stopped is granted at the next start, with its gain
    // view, and the start screen follows.
    [Fact]
    public void APurchaseLeftWaitingIsFinishedAtTheNextStart()
    {
        string save = FirstStart();
        SaveWaitingThemePurchase();
        Launch(save);
        WaitFor("ThemeGainView(Clone)");
        Assert.True(UserStatusManager.Instance.HaveObtainedTheme("Catcat"));
        Assert.Null(Get("GameInitLoading/Content"));
        Press("ThemeGainView(Clone)/Panel/OK");
        WaitFor("GameInitLoading/Content");
        Assert.Null(EngineLoop.LastError);
    }

    // While the theme table has not come, the waiting purchase keeps the start-up waiting, frames still running;
    // once the table is there, the purchase is finished as above.
    [Fact]
    public void APurchaseLeftWaitingWaitsForTheThemeTableWithoutFreezingTheStart()
    {
        string save = FirstStart();
        SaveWaitingThemePurchase();
        Launch(save);
        while (!GameAssetManager.Instance.IsDownloadEnd())
        {
            EngineLoop.Frame();
        }
        NetworkHost.Instance.GameThemeArray.Clear();
        Assert.True(Task.Run(() => EngineLoop.Run(3f)).Wait(TimeSpan.FromSeconds(20)), "the start froze");
        Assert.Null(Get("ThemeGainView(Clone)"));
        Assert.Null(Get("GameInitLoading/Content"));
        Assert.Single(UserSocialManager.Instance.SocialSave.VerityIAPDic);

        NetworkHost.Instance.SetupTheme();
        WaitFor("ThemeGainView(Clone)");
        Assert.True(UserStatusManager.Instance.HaveObtainedTheme("Catcat"));
    }

    // A paid theme whose receipt check had not ended, saved with the tokens of the store's answer; the check then
    // fails to reach its server.
    static void SaveWaitingThemePurchase()
    {
        IAPData data = new IAPData();
        data.ItemID = "com.keplerlite.theme1";
        data.Receipt = "r1";
        data.State = IAPData.IAPState.FinishPurchase;
        data.tokens["transactionId"] = "r1";
        data.tokens["signature"] = "";
        data.tokens["originalJson"] = "";
        UserSocialManager.Instance.SocialSave.VerityIAPDic[data.Receipt] = data;
        UserSocialManager.Instance.SaveData();
    }

    // An owned theme cached at a version older than the app's own copy is replaced by that copy at the next start and
    // stays the current theme.
    [Fact]
    public void AnOwnedThemeCachedAtAnOlderVersionStaysCurrentOnTheShippedCopy()
    {
        string save = FirstStart();
        UserStatusManager.Instance.ObtainTheme("Catcat");
        UserStatusManager.Instance.SetCurrentThemeType("Catcat");
        UserStatusManager.Instance.SaveData();
        UserCacheData cache = new UserCacheData();
        cache.Load();
        cache.SetMaxVersionNumber("theme/catcat", 50);
        cache.Save();
        Launch(save);
        WaitFor("GameInitLoading/Content");
        Assert.Equal("Catcat", UserStatusManager.Instance.GetCurrentThemeType());
        Assert.True(GameAssetManager.Instance.HaveBundle("theme/catcat"));
    }

    // A start clip asked for while music plays begins after the one-second fade-out and then plays its whole length
    // before its loop clip follows.
    [Fact]
    public void AStartClipAfterPlayingMusicPlaysItsWholeLengthBeforeTheLoop()
    {
        FirstStart();
        AudioSource music = GameSoundManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        AudioClip start = new AudioClip();
        typeof(AudioClip).GetProperty("length").SetValue(start, 3f);
        AudioClip loop = new AudioClip();
        GameSoundManager.Instance.StartCoroutine(GameSoundManager.Instance.crPlayBGM(start, loop));
        EngineLoop.Run(1.2f);
        Assert.Same(start, music.clip);
        EngineLoop.Run(2.6f);
        Assert.Same(start, music.clip);
        EngineLoop.Run(0.4f);
        Assert.Same(loop, music.clip);
    }

    // Enough failed levels in a row open the 24-hour exclusive offer now.
    static void TriggerExclusive()
    {
        for (int i = 0; i < 10 && !UserStatusManager.Instance.FailPackageValid(); i++)
        {
            UserStatusManager.Instance.IncreaseFailTime();
        }
        Assert.True(UserStatusManager.Instance.FailPackageValid());
    }
}
