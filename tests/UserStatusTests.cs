using System;
using System.Collections.Generic;
using System.IO;
using GameDataEditor;
using UnityEngine;
using Xunit;

// The player's status kept on the save folder, and its rules on lives, unlimited time and days.
public class UserStatusTests
{
    const int Lives = 4;

    static void LoadShippedData()
    {
        string bundle = Path.Combine(Path.Combine(Application.streamingAssetsPath, "AssetBundles"), "gamedata");
        TextAsset data = new WWW(bundle).assetBundle.LoadAsset<TextAsset>("gde_data");
        Assert.True(GDEDataManager.Init(data, false));
    }

    static string Key(string name)
    {
        return UserStatusManager.Instance.GetCurrentUserId() + "_Status." + name;
    }

    // What a level start asks before it charges a life.
    static bool CanStartLevel()
    {
        int cost = GameValueManager.Instance.GetValue(34).Value;
        return UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount(Lives) >= cost;
    }

    // What a level start does to charge a life: at the cap the refill timer starts now.
    static void ChargeLife()
    {
        if (UserItemManager.Instance.GetCount(Lives) == GameValueManager.Instance.GetValue(11).Value)
        {
            UserStatusManager.Instance.ResetTicks(UserStatus.StatusType.StaminaTicksUTC);
        }
        UserItemManager.Instance.TryRemoveItem(Lives, GameValueManager.Instance.GetValue(34).Value);
    }

    [Fact]
    public void ProgressSurvivesANewManagerOnTheSameSaveFolder()
    {
        string save = GameFixture.Start();
        UserStatusManager status = UserStatusManager.Instance;
        status.TryToSetClearedLevel(7);
        status.TryToSetClearedLevel(3);
        status.ObtainTheme("Catcat");
        status.SetCurrentThemeType("Catcat");
        status.SetThemeTimerAtIndex(2, 1234L);
        status.AddRewardList(new RewardList(new int[] { 50, 0, 0, 2 }));
        status.AddRewardList(new RewardList(new int[] { 0, 3 }));
        List<RewardList> pending = status.GetRewardList();
        pending.RemoveAt(0);
        status.SaveData();

        GameFixture.Restart(save);
        UserStatusManager reloaded = new UserStatusManager();
        Assert.Equal(7, reloaded.GetClearedLevel());
        Assert.True(reloaded.HaveObtainedTheme("Catcat"));
        Assert.False(reloaded.HaveObtainedTheme("Halloween"));
        Assert.Equal("Catcat", reloaded.GetCurrentThemeType());
        Assert.Equal(new List<long> { 0, 0, 1234L }, reloaded.GetAllThemeTimers());
        List<RewardList> rewards = reloaded.GetRewardList();
        Assert.Single(rewards);
        Assert.Equal(GiftType.Hammers, rewards[0].list[0].type);
        Assert.Equal(3, rewards[0].list[0].value);

        GameFixture.Start();
        Assert.Equal(0, UserStatusManager.Instance.GetClearedLevel());
        Assert.Equal("Classic", UserStatusManager.Instance.GetCurrentThemeType());
    }

    [Fact]
    public void ALifeSpentAtTheCapComesBackAfterTheRefillTime()
    {
        GameFixture.Start();
        LoadShippedData();
        UserItemManager.Instance.ForceRefresh();
        int max = GameValueManager.Instance.GetValue(11).Value;
        long refill = TimeSpan.FromMinutes(GameValueManager.Instance.GetValue(3).Value).Ticks;
        Assert.Equal(max, UserItemManager.Instance.GetCount(Lives));

        ChargeLife();
        UserStatusManager.Instance.RefreshStatus();
        Assert.Equal(max - 1, UserItemManager.Instance.GetCount(Lives));

        long started = UserStatusManager.Instance.GetStaminaTicks();
        PlayerPrefs.SetString(Key("StaminaTicksUTC"), (started - refill + TimeSpan.FromMinutes(1).Ticks).ToString());
        UserStatusManager.Instance.RefreshStatus();
        Assert.Equal(max - 1, UserItemManager.Instance.GetCount(Lives));

        PlayerPrefs.SetString(Key("StaminaTicksUTC"), (started - 3 * refill).ToString());
        UserStatusManager.Instance.RefreshStatus();
        Assert.Equal(max, UserItemManager.Instance.GetCount(Lives));
    }

    [Fact]
    public void UnlimitedTimeCoversALevelStartWithNoLivesUntilItEnds()
    {
        GameFixture.Start();
        LoadShippedData();
        UserItemManager.Instance.ForceRefresh();
        while (UserItemManager.Instance.GetCount(Lives) > 0)
        {
            ChargeLife();
        }
        Assert.False(CanStartLevel());

        UserStatusManager.Instance.AddUnlimited(1 * 60);
        Assert.True(CanStartLevel());
        ChargeLife();

        PlayerPrefs.SetString(Key("UnlimitedEndTick"), DateTime.Now.AddMinutes(-1).Ticks.ToString());
        Assert.False(CanStartLevel());
    }

    [Fact]
    public void PerDayCountersStartAgainOnANewDayWhichCountsAsALoginDay()
    {
        GameFixture.Start();
        UserStatusManager status = UserStatusManager.Instance;
        status.CheckLogin();
        int days = status.GetAccumulateLogin();
        status.SetFeedbackDaily(10);
        status.SetFeedback(10);
        status.SetThemeTriggerToday(1);
        status.SetAdFreeStaminaTime(3);
        status.SetWeeklyCardStatus(1L);

        status.CheckLogin();
        Assert.Equal(days, status.GetAccumulateLogin());
        Assert.Equal(10, status.GetFeedbackDaily());
        Assert.Equal(1, status.GetWeeklyCardStatus());

        status.SetLastLoginTick(UnbiasedTime.Instance.Now().AddDays(-1).Ticks);
        status.CheckLogin();
        Assert.Equal(days + 1, status.GetAccumulateLogin());
        Assert.Equal(0, status.GetFeedbackDaily());
        Assert.Equal(0, status.GetThemeTriggerToday());
        Assert.Equal(0, status.GetAdFreeStaminaTime());
        Assert.Equal(0, status.GetWeeklyCardStatus());
        Assert.Equal(10, status.GetFeedback());
    }
}
