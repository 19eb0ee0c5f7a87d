/*
 * Checks that the player's status persists across a restart on one save folder and that a new day
 * resets the daily counters. Values are set through the shared instance, the engine is restarted
 * on the same folder, and a new UserStatusManager reads them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The player's status kept on the save folder, and its rules on days.
public class UserStatusTests
{
    [Fact]
    public void ProgressSurvivesANewManagerOnTheSameSaveFolder()
    {
        string save = GameFixture.Start();
        UserStatusManager status = UserStatusManager.Instance;
        status.TryToSetClearedLevel(7);
        // Clearing level 3 after 7 leaves the cleared level at 7.
        status.TryToSetClearedLevel(3);
        status.ObtainTheme("Catcat");
        status.SetCurrentThemeType("Catcat");
        status.SetThemeTimerAtIndex(2, 1234L);
        status.AddRewardList(new RewardList(new int[] { 50, 0, 0, 2 }));
        // Zero entries are not kept, so this list's one entry is the 3 at index 1, which the
        // reload reads as Hammers.
        status.AddRewardList(new RewardList(new int[] { 0, 3 }));
        List<RewardList> pending = status.GetRewardList();
        // Removing from the returned list and then calling SaveData is what drops the first reward
        // from the save.
        pending.RemoveAt(0);
        status.SaveData();

        GameFixture.Restart(save);
        UserStatusManager reloaded = new UserStatusManager();
        Assert.Equal(7, reloaded.GetClearedLevel());
        Assert.True(reloaded.HaveObtainedTheme("Catcat"));
        Assert.False(reloaded.HaveObtainedTheme("Halloween"));
        Assert.Equal("Catcat", reloaded.GetCurrentThemeType());
        // Setting index 2 leaves the lower slots filled with 0.
        Assert.Equal(new List<long> { 0, 0, 1234L }, reloaded.GetAllThemeTimers());
        List<RewardList> rewards = reloaded.GetRewardList();
        Assert.Single(rewards);
        Assert.Equal(GiftType.Hammers, rewards[0].list[0].type);
        Assert.Equal(3, rewards[0].list[0].value);

        // A new save folder starts at level 0 with the Classic theme.
        GameFixture.Start();
        Assert.Equal(0, UserStatusManager.Instance.GetClearedLevel());
        Assert.Equal("Classic", UserStatusManager.Instance.GetCurrentThemeType());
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

        // Moving the last login back a day makes the next CheckLogin count a new login day and
        // zero the daily values, while the lifetime feedback count keeps its 10.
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
