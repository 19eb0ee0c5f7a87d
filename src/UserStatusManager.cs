// The player's status: progress, counters, ticks, flags and owned themes, kept in PlayerPrefs, with
// the rules on lives, unlimited time, login days, per-day counters, offers and the weekly card.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every stored value goes through Key, so it sits under the current user id. Changing the id kept
/// under CurrentUserId therefore switches every value at once. Getters of per-day counters run
/// CheckNewDay first, so a plain read can also write.
/// </summary>
public class UserStatusManager
{
    public enum DiamondStatus
    {
        unknown,
        buy_gems,
        buy_items,
        on_sale_banner,
        plus_five,
        refill_lives,
        store,
        sunflower_buy_times,
        unlock_level,
    }

    public enum WeeklyCardStatus
    {
        none,
        shop,
        weekly_card_popup,
        weekly_card_renew,
    }

    /// <summary>
    /// Only the lazily made instance. Apart from mRewardList, nothing is cached in fields: each
    /// getter reads PlayerPrefs again, so values written elsewhere are seen at once.
    /// </summary>
    static UserStatusManager mInstance;

    public static UserStatusManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new UserStatusManager();
            }
            return mInstance;
        }
    }

    // Per process: the first loading scene of a run, and the once-per-run sale popups.
    public static bool bFirstTimeInLoading = true;
    public static bool bShowExclusive = false;
    public static bool bShowWeekEndSale = false;
    // Where the coin shop and the weekly card offer were opened from.
    public static DiamondStatus currentDiamondStatus = DiamondStatus.unknown;
    public static WeeklyCardStatus currentWeeklyStatus = WeeklyCardStatus.none;

    // Keys are "<user id>_Status.<name>"; the user id itself is kept under a plain key.
    const string mUserIdKey = "CurrentUserId";
    /// <summary>
    /// Prefix of the per-day counters. "PlayCount" is stored as
    /// "&lt;id&gt;_Status.Daily.PlayCount", and CheckNewDay zeroes keys of exactly that form.
    /// </summary>
    const string mDaily = "Daily.";
    // The stamina count item and the game values holding the lives cap and the refill minutes.
    const int mStaminaItem = 4;
    const int mMaxStaminaValue = 11;
    /// <summary>
    /// Both numbers are ids passed to GameValueManager.GetValue, not the cap or the minutes
    /// themselves.
    /// </summary>
    const int mStaminaMinutesValue = 3;
    // Unlimited minutes given by a coin pack that carries unlimited lives.
    const double mPackUnlimitedMinutes = 60;
    // Failures that open the exclusive offer, and how long it lasts.
    const int mFailsForExclusive = 3;
    const int mExclusiveHours = 24;
    // Season packs are 0 to 2, then the weekend pack and the exclusive pack.
    const int mLastSeasonPack = 2;
    const int mWeekendPack = 3;
    const int mExclusivePack = 4;
    // Sunflower tickets given on each event day.
    const int mDailySunflowerTickets = 1;

    // The reward list last handed out by GetRewardList; SaveData writes it back.
    List<RewardList> mRewardList;

    #region storage

    /// <summary>
    /// For a user id "abc", Key("ClearedLevel") is "abc_Status.ClearedLevel". GetCurrentUserId may
    /// create and store an id on this call.
    /// </summary>
    string Key(string name)
    {
        return GetCurrentUserId() + "_Status." + name;
    }

    int GetInt(string name, int defaultValue)
    {
        return PlayerPrefs.GetInt(Key(name), defaultValue);
    }

    void SetInt(string name, int value)
    {
        PlayerPrefs.SetInt(Key(name), value);
    }

    /// <summary>
    /// Longs are kept as text because PlayerPrefs has no 64-bit integer. A missing key reads as
    /// "0", and text that does not parse also gives 0, so 0 means unset for every tick stored here.
    /// </summary>
    long GetLong(string name)
    {
        long value;
        if (long.TryParse(PlayerPrefs.GetString(Key(name), "0"), out value))
        {
            return value;
        }
        return 0;
    }

    void SetLong(string name, long value)
    {
        PlayerPrefs.SetString(Key(name), value.ToString());
    }

    string GetString(string name)
    {
        return PlayerPrefs.GetString(Key(name), string.Empty);
    }

    void SetString(string name, string value)
    {
        PlayerPrefs.SetString(Key(name), value);
    }

    // A counter that starts again from 0 on each new day.
    int GetDaily(string name)
    {
        // Running the day check first makes a counter left from yesterday read as 0 instead of its
        // old value.
        CheckNewDay();
        return GetInt(mDaily + name, 0);
    }

    void SetDaily(string name, int value)
    {
        // The day check runs before the write, so a value set on the first call of a day is not
        // wiped by that day's reset right after.
        CheckNewDay();
        SetInt(mDaily + name, value);
    }

    /// <summary>
    /// The stored text is comma-joined, so an item must not hold a comma. Empty text gives an empty
    /// list rather than a list with one empty entry, which Split alone would produce.
    /// </summary>
    List<string> GetList(string name)
    {
        List<string> list = new List<string>();
        string text = GetString(name);
        if (text.Length > 0)
        {
            list.AddRange(text.Split(','));
        }
        return list;
    }

    #endregion

    #region day and login

    // On the first call of a new day (by the unbiased clock) the per-day counters go back to 0 and
    // the day counts as one more login day. The first day ever also records the register date.
    void CheckNewDay()
    {
        // Local time of the unbiased clock, so the day changes at local midnight. A last login at
        // 23:50 and a call at 00:10 fall on different dates and count as a new day.
        DateTime now = UnbiasedTime.Instance.Now();
        long last = GetLong("LastLoginTick");
        // After the first call of a day this returns at once, so the many callers of the daily
        // getters pay only for one read.
        if (last > 0 && new DateTime(last).Date == now.Date)
        {
            return;
        }
        // The register date is set only when there is no login tick and no register date yet. A
        // login tick later set to 0 through SetLastLoginTick does not move the register date.
        if (last <= 0 && GetLong("RegisterDate") <= 0)
        {
            SetLong("RegisterDate", now.Ticks);
        }
        SetLong("LastLoginTick", now.Ticks);
        // One is added per calendar day with at least one call, so missed days do not reset it: it
        // counts days played, not days in a row.
        SetInt("AccumulateLogin", GetInt("AccumulateLogin", 0) + 1);
        // This list must name every counter read through GetDaily or SetDaily. A new daily counter
        // left out of it would never go back to 0.
        foreach (string name in new string[] { "FeedbackDaily", "ThemeTriggerToday", "AdFreeStaminaTime", "AdFreeHammerTime", "AdCoinShopTime", "PlusFiveAdCount", "FreeSkinAdCount", "WeeklyCardStatus", "PlayCount" })
        {
            SetInt(mDaily + name, 0);
        }
    }

    public void CheckLogin()
    {
        CheckNewDay();
    }

    public int GetAccumulateLogin()
    {
        CheckNewDay();
        return GetInt("AccumulateLogin", 0);
    }

    public void SetLastLoginTick(long ticks)
    {
        // Writing a tick of today keeps CheckNewDay from counting today. Writing 0 makes the next
        // check count a new login day.
        SetLong("LastLoginTick", ticks);
    }

    public long GetRegisterDate()
    {
        CheckNewDay();
        return GetLong("RegisterDate");
    }

    public long GetLastDailyBonusDays()
    {
        return GetLong("LastDailyBonusDays");
    }

    public void SetLastDailyBonusDays(int currentLoginDays)
    {
        // The int is stored through SetLong, so GetLastDailyBonusDays reads it back as a long.
        SetLong("LastDailyBonusDays", currentLoginDays);
    }

    public long GetLastPlayTick()
    {
        return GetLong("LastPlayTick");
    }

    public void SetLastPlayTick(long ticks)
    {
        SetLong("LastPlayTick", ticks);
    }

    #endregion

    #region lives

    // Brings the lives up to date: below the cap, one life comes back per refill time since the
    // stamina tick, and the tick moves on by the time used. At the cap the tick restarts at now.
    public void RefreshStatus()
    {
        int max = GameValueManager.Instance.GetValue(mMaxStaminaValue).Value;
        // The refill time as ticks. 30 minutes is 18,000,000,000 ticks, since one tick is 100
        // nanoseconds.
        long period = TimeSpan.FromMinutes(GameValueManager.Instance.GetValue(mStaminaMinutesValue).Value).Ticks;
        int count = UserItemManager.Instance.GetCount(mStaminaItem);
        long now = UnbiasedTime.Instance.UtcNow().Ticks;
        long tick = GetStaminaTicks();
        // At the cap, with no tick yet, or with a period of 0 or less, the tick restarts at now
        // and nothing is added. While lives stay full the tick follows each refresh, so the first
        // refill after a life is spent counts from the last refresh made at the cap.
        if (count >= max || tick <= 0 || period <= 0)
        {
            ResetTicks(UserStatus.StatusType.StaminaTicksUTC);
            return;
        }
        // Whole periods only, since integer division drops the rest. With a 30 minute period, a
        // tick 70 minutes old, 2 lives and a cap of 5, gained is 2.
        long gained = (now - tick) / period;
        if (gained <= 0)
        {
            return;
        }
        // The gain is clipped to what the cap allows. The long is compared before the cast, so a
        // very old tick cannot overflow the int.
        int add = (int)Math.Min(gained, (long)(max - count));
        UserItemManager.Instance.AddItem(mStaminaItem, add);
        // On reaching the cap the leftover part of a period is dropped and the tick becomes now.
        if (count + add >= max)
        {
            SetLong("StaminaTicksUTC", now);
        }
        else
        {
            // Below the cap the tick moves on only by the periods used. In the example it moves 60
            // minutes, so 10 of the 70 minutes stay counted toward the next life.
            SetLong("StaminaTicksUTC", tick + add * period);
        }
    }

    // The UTC ticks from which the next life is counted.
    public long GetStaminaTicks()
    {
        return GetLong("StaminaTicksUTC");
    }

    /// <summary>
    /// The key is the enum member's name, "StaminaTicksUTC", which is the same key GetStaminaTicks
    /// reads. It is stamped with UTC now, like the ticks in RefreshStatus.
    /// </summary>
    public void ResetTicks(UserStatus.StatusType staminaTicksUTC)
    {
        SetLong(staminaTicksUTC.ToString(), UnbiasedTime.Instance.UtcNow().Ticks);
    }

    // Unlimited lives last until a stored end time; asking also brings the lives up to date.
    public bool HaveUnlimitedStamina()
    {
        // Asking refreshes the lives first, so every check of unlimited time also grants lives
        // that are due.
        RefreshStatus();
        // The end tick is compared with local Now, not with the UTC clock that the stamina ticks
        // use.
        return GetLong("UnlimitedEndTick") > UnbiasedTime.Instance.Now().Ticks;
    }

    // Adds minutes of unlimited lives, after any time still running.
    public void AddUnlimited(double minutes)
    {
        long now = UnbiasedTime.Instance.Now().Ticks;
        // Time is added after the later of the stored end and now. With 10 minutes left, adding 60
        // ends 70 minutes from now; with the time already over, it ends 60 minutes from now.
        long end = Math.Max(GetLong("UnlimitedEndTick"), now);
        SetLong("UnlimitedEndTick", end + TimeSpan.FromMinutes(minutes).Ticks);
    }

    public void AddUnlimited()
    {
        AddUnlimited(mPackUnlimitedMinutes);
    }

    public int GetOutOfLifeTime()
    {
        return GetInt("OutOfLifeTime", 0);
    }

    public void SetOutOfLifeTime(int count)
    {
        SetInt("OutOfLifeTime", count);
    }

    #endregion

    #region levels

    public int GetClearedLevel()
    {
        return GetInt("ClearedLevel", 0);
    }

    // The cleared level only moves forward.
    public void TryToSetClearedLevel(int id)
    {
        // A lower or equal id is ignored, so replaying an old level never lowers progress.
        if (id > GetClearedLevel())
        {
            SetInt("ClearedLevel", id);
        }
    }

    public int GetLastVisitedLevel()
    {
        return GetInt("LastVisitedLevel", 0);
    }

    public void SetLastVisitedLevel(int levelId)
    {
        SetInt("LastVisitedLevel", levelId);
    }

    public int GetUnlockWorld()
    {
        return GetInt("UnlockWorld", 0);
    }

    public void SetUnlockWorld(int world)
    {
        SetInt("UnlockWorld", world);
    }

    public long GetLevelStartTick()
    {
        return GetLong("LevelStartTick");
    }

    public void SetLevelStartTick(long tick)
    {
        SetLong("LevelStartTick", tick);
    }

    public void SetLevelTrialTick(long tick)
    {
        SetLong("LevelTrialTick", tick);
    }

    public int GetPlayCount()
    {
        // The same play count through the day counter, back to 0 each new day. TotalPlayCount is
        // separate and never reset here.
        return GetDaily("PlayCount");
    }

    public void SetPlayCount(int count)
    {
        SetDaily("PlayCount", count);
    }

    public int GetTotalPlayCount()
    {
        return GetInt("TotalPlayCount", 0);
    }

    public void SetTotalPlayCount(int count)
    {
        SetInt("TotalPlayCount", count);
    }

    public void SetTotalPlayCountBefore(int count)
    {
        SetInt("TotalPlayCountBefore", count);
    }

    public int GetTotalFailTime()
    {
        return GetInt("TotalFailTime", 0);
    }

    public void SetTotalFailTime(int count)
    {
        SetInt("TotalFailTime", count);
    }

    public void SetTotalChallengeTime(int count)
    {
        SetInt("TotalChallengeTime", count);
    }

    #endregion

    #region offers

    // Counts a failure; enough of them open the exclusive offer when it is not already open.
    public void IncreaseFailTime()
    {
        // Failures 1 and 2 only count. The third reaches 3, opens the offer if it is not already
        // open, and starts the count again from 0. While the offer is open the count keeps rising,
        // so the first failure after it closes opens it again at once.
        int fails = GetInt("FailTime", 0) + 1;
        if (fails >= mFailsForExclusive && !FailPackageValid())
        {
            SetLong("FailPackageTimer", UnbiasedTime.Instance.Now().Ticks);
            fails = 0;
        }
        SetInt("FailTime", fails);
    }

    // The exclusive offer is open for a day from its start.
    public bool FailPackageValid()
    {
        long start = GetFailPackageTimer();
        // The start must be set, since 0 comes from ResetPackageTimer or from no offer yet. A
        // start at noon keeps the offer open until noon the next day.
        return start > 0 && new DateTime(start).AddHours(mExclusiveHours) > UnbiasedTime.Instance.Now();
    }

    public long GetFailPackageTimer()
    {
        return GetLong("FailPackageTimer");
    }

    // Buying the exclusive offer closes it.
    public void ResetPackageTimer()
    {
        SetLong("FailPackageTimer", 0);
    }

    public void SetFailPurchaseCount(int count)
    {
        SetInt("FailPurchaseCount", count);
    }

    public void SetLastFailPurchaseCount(int count)
    {
        SetInt("LastFailPurchaseCount", count);
    }

    // The weekend pack can be bought once per weekend (Saturday and Sunday).
    public bool CanPurchaseWeekEndSale()
    {
        DateTime now = UnbiasedTime.Instance.Now();
        // Sunday is 0 and Saturday is 6, so (day + 1) % 7 is the number of days back to the
        // Saturday on or before today. That is 0 on Saturday, 1 on Sunday and 2 on Monday.
        DateTime saturday = now.Date.AddDays(-(((int)now.DayOfWeek + 1) % 7));
        // A purchase dated before that Saturday belongs to an earlier weekend. An unset tick reads
        // as year 1, which is always earlier, so a first purchase is allowed.
        return new DateTime(GetLong("LastWeekEndSaleTick")).Date < saturday;
    }

    public void SetLastWeekEndSaleTick(long ticks)
    {
        SetLong("LastWeekEndSaleTick", ticks);
    }

    public void SetNextPack(int pack)
    {
        SetInt("NextPack", pack);
    }

    // The pack to offer: the exclusive one while it is open, else the weekend one on a weekend
    // not yet bought, else the next season pack (the last one stays once all were bought).
    public int FindNextValidPack()
    {
        // The order gives the open exclusive offer priority over the weekend one, and the weekend
        // one priority over season packs.
        if (FailPackageValid())
        {
            return mExclusivePack;
        }
        DayOfWeek day = UnbiasedTime.Instance.Now().DayOfWeek;
        if ((day == DayOfWeek.Saturday || day == DayOfWeek.Sunday) && CanPurchaseWeekEndSale())
        {
            return mWeekendPack;
        }
        // A stored NextPack of 3 or more still returns season pack 2, so the weekend and exclusive
        // ids are only reached by the checks above.
        return Math.Min(GetInt("NextPack", 0), mLastSeasonPack);
    }

    public int GetStarterPackStatus()
    {
        return GetInt("StarterPackStatus", 0);
    }

    public void SetStarterPackStatus(int status)
    {
        SetInt("StarterPackStatus", status);
    }

    public int GetHotDealPurchase()
    {
        return GetInt("HotDealPurchase", 0);
    }

    public void SetHotDealPurchase(int purchased)
    {
        SetInt("HotDealPurchase", purchased);
    }

    public int GetDavinciPurchase()
    {
        return GetInt("DavinciPurchase", 0);
    }

    // Remembers each coin pack whose doubled offer was bought.
    public void PurchasedDoubleCoin(int pack)
    {
        // Pack numbers are kept as comma-joined text, and a pack already listed is not written
        // twice.
        List<string> list = GetList("DoubleCoin");
        if (!list.Contains(pack.ToString()))
        {
            list.Add(pack.ToString());
            SetString("DoubleCoin", string.Join(",", list.ToArray()));
        }
    }

    #endregion

    #region weekly card

    // 1 once today's card coins are given (or the card was bought today); 0 again each new day.
    public int GetWeeklyCardStatus()
    {
        // This counter is one of those CheckNewDay zeroes, so the card coins can be given again
        // each day.
        return GetDaily("WeeklyCardStatus");
    }

    public void SetWeeklyCardStatus(long status)
    {
        // The long is cast to the int that the daily counter holds.
        SetDaily("WeeklyCardStatus", (int)status);
    }

    public long GetWeeklyCardTick()
    {
        return GetLong("WeeklyCardTick");
    }

    public void SetWeeklyCardTick(long ticks)
    {
        SetLong("WeeklyCardTick", ticks);
    }

    public int GetCardRenewStatus()
    {
        return GetInt("CardRenewStatus", 0);
    }

    public void SetCardRenewStatus(long status)
    {
        SetInt("CardRenewStatus", (int)status);
    }

    public int GetCardSaleNotif()
    {
        return GetInt("CardSaleNotif", 0);
    }

    public void SetCardSaleNotif(int status)
    {
        SetInt("CardSaleNotif", status);
    }

    public long GetCardSaleTick()
    {
        return GetLong("CardSaleTick");
    }

    public void SetCardSaleTick(long ticks)
    {
        SetLong("CardSaleTick", ticks);
    }

    public int GetTotalWeekly()
    {
        return GetInt("TotalWeekly", 0);
    }

    public void SetTotalWeekly(int count)
    {
        SetInt("TotalWeekly", count);
    }

    #endregion

    #region purchases

    public int GetIAPCount()
    {
        return GetInt("IAPCount", 0);
    }

    public void SetIAPCount(int count)
    {
        SetInt("IAPCount", count);
    }

    public int GetIAPValue()
    {
        return GetInt("IAPValue", 0);
    }

    /// <summary>
    /// An int of cents; 4.99 is stored as 499.
    /// </summary>
    public void SetIAPValue(int cents)
    {
        SetInt("IAPValue", cents);
    }

    public int GetIAPMax()
    {
        return GetInt("IAPMax", 0);
    }

    public void SetIAPMax(int priceCents)
    {
        SetInt("IAPMax", priceCents);
    }

    public void SetLastIAPTick(long ticks)
    {
        SetLong("LastIAPTick", ticks);
    }

    public long GetTotalStaminaIAPTime()
    {
        return GetLong("TotalStaminaIAPTime");
    }

    public void SetTotalStaminaIAPTime(long count)
    {
        SetLong("TotalStaminaIAPTime", count);
    }

    public long GetTotalHammerIAPTime()
    {
        return GetLong("TotalHammerIAPTime");
    }

    public void SetTotalHammerIAPTime(long count)
    {
        SetLong("TotalHammerIAPTime", count);
    }

    public int GetTotalStaminaPurchaseTime()
    {
        return GetInt("TotalStaminaPurchaseTime", 0);
    }

    public void SetTotalStaminaPurchaseTime(int count)
    {
        SetInt("TotalStaminaPurchaseTime", count);
    }

    public int GetTotalHammerPurchaseTime()
    {
        return GetInt("TotalHammerPurchaseTime", 0);
    }

    public void SetTotalHammerPurchaseTime(int count)
    {
        SetInt("TotalHammerPurchaseTime", count);
    }

    #endregion

    #region ads (per day)

    public int GetAdFreeStaminaTime()
    {
        return GetDaily("AdFreeStaminaTime");
    }

    public void SetAdFreeStaminaTime(int count)
    {
        SetDaily("AdFreeStaminaTime", count);
    }

    public long GetAdFreeStaminaTick()
    {
        return GetLong("AdFreeStaminaTick");
    }

    public void SetAdFreeStaminaTick(long ticks)
    {
        SetLong("AdFreeStaminaTick", ticks);
    }

    public int GetAdFreeHammerTime()
    {
        return GetDaily("AdFreeHammerTime");
    }

    public void SetAdFreeHammerTime(int count)
    {
        SetDaily("AdFreeHammerTime", count);
    }

    public long GetAdFreeHammerTick()
    {
        return GetLong("AdFreeHammerTick");
    }

    public void SetAdFreeHammerTick(long ticks)
    {
        SetLong("AdFreeHammerTick", ticks);
    }

    public int GetAdCoinShopTime()
    {
        return GetDaily("AdCoinShopTime");
    }

    public void SetAdCoinShopTime(int count)
    {
        SetDaily("AdCoinShopTime", count);
    }

    public long GetAdCoinShopTick()
    {
        return GetLong("AdCoinShopTick");
    }

    public void SetAdCoinShopTick(long ticks)
    {
        SetLong("AdCoinShopTick", ticks);
    }

    public int GetPlusFiveAdCount()
    {
        return GetDaily("PlusFiveAdCount");
    }

    public void SetPlusFiveAdCount(int count)
    {
        SetDaily("PlusFiveAdCount", count);
    }

    public void SetPlusFiveAdTicks(long dayTicks)
    {
        SetLong("PlusFiveAdTicks", dayTicks);
    }

    public int GetFreeSkinAdCount()
    {
        return GetDaily("FreeSkinAdCount");
    }

    public void SetFreeSkinAdCount(int count)
    {
        SetDaily("FreeSkinAdCount", count);
    }

    public void SetFreeSkinAdTicks(long freeSkinAdTicks)
    {
        SetLong("FreeSkinAdTicks", freeSkinAdTicks);
    }

    #endregion

    #region themes

    public string GetCurrentThemeType()
    {
        string theme = GetString("CurrentThemeType");
        // Empty text, meaning never set, gives "Classic".
        return theme.Length > 0 ? theme : "Classic";
    }

    public void SetCurrentThemeType(string themeName)
    {
        SetString("CurrentThemeType", themeName);
    }

    public bool HaveObtainedTheme(string themeName)
    {
        return GetList("Themes").Contains(themeName);
    }

    public void ObtainTheme(string themeName)
    {
        List<string> themes = GetList("Themes");
        // Owned themes are comma-joined in "Themes", each name at most once.
        if (!themes.Contains(themeName))
        {
            themes.Add(themeName);
            SetString("Themes", string.Join(",", themes.ToArray()));
        }
    }

    // Theme trial timers by timer id: DateTime ticks of the trial start, 0 unused, -1 offered.
    public List<long> GetAllThemeTimers()
    {
        List<long> timers = new List<long>();
        foreach (string text in GetList("ThemeTimers"))
        {
            // Each entry must be a number, since long.Parse throws on other text in the stored
            // list.
            timers.Add(long.Parse(text));
        }
        return timers;
    }

    public long GetThemeTimerAtIndex(int timerId)
    {
        List<long> timers = GetAllThemeTimers();
        // An id outside the list reads as 0, the same as an unused timer.
        return timerId >= 0 && timerId < timers.Count ? timers[timerId] : 0;
    }

    public void SetThemeTimerAtIndex(int i, long ticks)
    {
        List<long> timers = GetAllThemeTimers();
        // Missing slots are filled with 0 first. With two timers, setting index 4 stores [a, b, 0,
        // 0, ticks].
        while (timers.Count <= i)
        {
            timers.Add(0);
        }
        timers[i] = ticks;
        // The whole list is written back as comma-joined numbers under one key.
        SetString("ThemeTimers", string.Join(",", timers.ConvertAll(t => t.ToString()).ToArray()));
    }

    public int GetLastThemeTimerId()
    {
        return GetInt("LastThemeTimerId", 0);
    }

    public void SetLastThemeTimerId(int id)
    {
        SetInt("LastThemeTimerId", id);
    }

    public int GetLastThemeCount()
    {
        return GetInt("LastThemeCount", 0);
    }

    public void SetLastThemeCount(int count)
    {
        SetInt("LastThemeCount", count);
    }

    public int GetThemeTriggerToday()
    {
        return GetDaily("ThemeTriggerToday");
    }

    public void SetThemeTriggerToday(int count)
    {
        SetDaily("ThemeTriggerToday", count);
    }

    public int GetThemeTriggerTotal()
    {
        return GetInt("ThemeTriggerTotal", 0);
    }

    public void SetThemeTriggerTotal(int count)
    {
        SetInt("ThemeTriggerTotal", count);
    }

    public void SetEnterThemeTrigger(int entered)
    {
        SetInt("EnterThemeTrigger", entered);
    }

    public long GetCatThemeNotifTimer()
    {
        return GetLong("CatThemeNotifTimer");
    }

    public void SetCatThemeNotifTimer(long ticks)
    {
        SetLong("CatThemeNotifTimer", ticks);
    }

    public int GetHalloweenEvent()
    {
        return GetInt("HalloweenEvent", 0);
    }

    public void SetHaveNewSkin(int status)
    {
        SetInt("HaveNewSkin", status);
    }

    #endregion

    #region events

    // The sunflower event runs Friday to Monday. A new event starts its progress and flowers from
    // 0; each event day brings the tickets back up to the daily amount.
    public void UpdateEvent(DateTime currentTime)
    {
        DayOfWeek day = currentTime.DayOfWeek;
        // From Tuesday to Thursday there is no event, so neither progress nor tickets change.
        if (day == DayOfWeek.Tuesday || day == DayOfWeek.Wednesday || day == DayOfWeek.Thursday)
        {
            return;
        }
        // (day + 2) % 7 is the number of days back to the event's Friday: 0 on Friday, 1 on
        // Saturday, 2 on Sunday and 3 on Monday. So the four days of one event share one start
        // tick.
        long eventStart = currentTime.Date.AddDays(-(((int)day + 2) % 7)).Ticks;
        // A different start, including the unset 0, means a new event, and the progress and flower
        // count start from 0.
        if (GetLong("SunflowerEventStart") != eventStart)
        {
            SetLong("SunflowerEventStart", eventStart);
            SetSunflowerProgress(0);
            SetTotalSunflower(0);
        }
        // Tickets are topped up once per calendar date of the time passed in, not of the clock.
        if (GetLong("SunflowerTicketDay") != currentTime.Date.Ticks)
        {
            SetLong("SunflowerTicketDay", currentTime.Date.Ticks);
            // Tickets below the daily amount are raised to it, and extra tickets already held are
            // kept rather than lost.
            SetInt("SunflowerTicket", Math.Max(GetSunflowerTicket(), mDailySunflowerTickets));
        }
    }

    public int GetSunflowerTicket()
    {
        return GetInt("SunflowerTicket", 0);
    }

    public void TryAddSunflowerTicket(int tickets)
    {
        SetInt("SunflowerTicket", GetSunflowerTicket() + tickets);
    }

    public int GetSunflowerProgress()
    {
        return GetInt("SunflowerProgress", 0);
    }

    public void SetSunflowerProgress(int levelNumber)
    {
        SetInt("SunflowerProgress", levelNumber);
    }

    public int GetTotalSunflower()
    {
        return GetInt("TotalSunflower", 0);
    }

    public void SetTotalSunflower(int currentFlowerCount)
    {
        SetInt("TotalSunflower", currentFlowerCount);
    }

    public int GetChristmasTicket()
    {
        return GetInt("ChristmasTicket", 0);
    }

    public int GetChristmasProgress()
    {
        return GetInt("ChristmasProgress", 0);
    }

    #endregion

    #region rewards

    // Rewards waiting to be shown at the next start, each stored as "type:value" pairs.
    public void AddRewardList(RewardList obj)
    {
        // The stored list is read again before the add, so the list written back holds every
        // earlier reward.
        mRewardList = GetRewardList();
        mRewardList.Add(obj);
        SaveData();
    }

    // The stored list; the caller may change it and then call SaveData.
    public List<RewardList> GetRewardList()
    {
        // Lists are separated by ';', rewards within a list by ',', and each reward is
        // "type:value". "1:100,401:2;4:5" gives two lists. Each pair must have that form, as
        // int.Parse and the index of the value need it.
        mRewardList = new List<RewardList>();
        foreach (string entry in GetString("RewardList").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            RewardList rewards = new RewardList();
            foreach (string pair in entry.Split(','))
            {
                string[] parts = pair.Split(':');
                MyReward reward = new MyReward();
                reward.type = (GiftType)int.Parse(parts[0]);
                reward.value = int.Parse(parts[1]);
                rewards.list.Add(reward);
            }
            mRewardList.Add(rewards);
        }
        return mRewardList;
    }

    // Writes back the reward list last handed out.
    public void SaveData()
    {
        // The list is null until GetRewardList or AddRewardList has run in this process. Then
        // nothing is written and the stored list stays as it is.
        if (mRewardList == null)
        {
            return;
        }
        List<string> entries = new List<string>();
        foreach (RewardList rewards in mRewardList)
        {
            List<string> pairs = new List<string>();
            foreach (MyReward reward in rewards.list)
            {
                pairs.Add((int)reward.type + ":" + reward.value);
            }
            // A list with no rewards is left out, so after a save and a reload the list can be
            // shorter than mRewardList.
            if (pairs.Count > 0)
            {
                entries.Add(string.Join(",", pairs.ToArray()));
            }
        }
        SetString("RewardList", string.Join(";", entries.ToArray()));
    }

    public int GetRatingReward()
    {
        return GetInt("RatingReward", 0);
    }

    public void SetRatingReward(int reward)
    {
        SetInt("RatingReward", reward);
    }

    // How many times the rating was asked; each ask records the level it was asked at.
    public int GetRatingTime()
    {
        return GetInt("RatingTime", 0);
    }

    public void SetRatingMaxLevel(int level)
    {
        SetInt("RatingMaxLevel", level);
        // Recording the level of an ask also counts the ask; nothing else raises RatingTime.
        SetInt("RatingTime", GetRatingTime() + 1);
    }

    public int GetFBLikeReward()
    {
        return GetInt("FBLikeReward", 0);
    }

    public void SetFBLikeReward(int reward)
    {
        SetInt("FBLikeReward", reward);
    }

    public int GetFBLikeTime()
    {
        return GetInt("FBLikeTime", 0);
    }

    public void SetFBLikeTime(int count)
    {
        SetInt("FBLikeTime", count);
    }

    public int GetFacebookReward()
    {
        return GetInt("FacebookReward", 0);
    }

    public void SetFacebookReward(int status)
    {
        SetInt("FacebookReward", status);
    }

    public int GetClaimPackage3()
    {
        return GetInt("ClaimPackage3", 0);
    }

    public void SetClaimPackage3(int claimed)
    {
        SetInt("ClaimPackage3", claimed);
    }

    public int GetClaimPackage5()
    {
        return GetInt("ClaimPackage5", 0);
    }

    public void SetClaimPackage5(int claimed)
    {
        SetInt("ClaimPackage5", claimed);
    }

    public int GetClaimPackage7()
    {
        return GetInt("ClaimPackage7", 0);
    }

    public void SetClaimPackage7(int claimed)
    {
        SetInt("ClaimPackage7", claimed);
    }

    // A claw prize not yet shown; -1 when there is none.
    public int GetUnfinishedClawRewardId()
    {
        // -1 means no prize is waiting, so 0 can still be a real reward id.
        return GetInt("UnfinishedClawRewardId", -1);
    }

    public void SetUnfinishedClawRewardId(int id)
    {
        SetInt("UnfinishedClawRewardId", id);
    }

    public int GetDuplicateItemExchange()
    {
        return GetInt("DuplicateItemExchange", 0);
    }

    public void SetDuplicateItemExchange(int exchangeCount)
    {
        SetInt("DuplicateItemExchange", exchangeCount);
    }

    public int GetDuplicateItemType()
    {
        return GetInt("DuplicateItemType", 0);
    }

    public void SetDuplicateItemType(int typeId)
    {
        SetInt("DuplicateItemType", typeId);
    }

    #endregion

    #region feedback and settings

    public int GetFeedback()
    {
        return GetInt("Feedback", 0);
    }

    public void SetFeedback(int count)
    {
        SetInt("Feedback", count);
    }

    public int GetFeedbackDaily()
    {
        return GetDaily("FeedbackDaily");
    }

    public void SetFeedbackDaily(int count)
    {
        SetDaily("FeedbackDaily", count);
    }

    public void SetFeedbackEmail(string text)
    {
        SetString("FeedbackEmail", text);
    }

    // Music, sound and notifications are on until turned off.
    public bool GetMusicToggle()
    {
        // The default 1 keeps the setting on until one is stored, and any stored value other than
        // 1 reads as off.
        return GetInt("MusicToggle", 1) == 1;
    }

    public void SetMusicToggle(long toggle)
    {
        SetInt("MusicToggle", (int)toggle);
    }

    public bool GetSoundToggle()
    {
        return GetInt("SoundToggle", 1) == 1;
    }

    public void SetSoundToggle(long toggle)
    {
        SetInt("SoundToggle", (int)toggle);
    }

    public bool GetNotificationToggle()
    {
        return GetInt("NotificationToggle", 1) == 1;
    }

    public void SetNotificationToggle(int toggle)
    {
        SetInt("NotificationToggle", toggle);
    }

    public string GetVersion()
    {
        return GetString("Version");
    }

    public void SetVersion(string version)
    {
        SetString("Version", version);
    }

    public string GetSaleVersion()
    {
        return GetString("SaleVersion");
    }

    public void SetSaleVersion(string version)
    {
        SetString("SaleVersion", version);
    }

    public long GetABTestId()
    {
        return GetLong("ABTestId");
    }

    #endregion

    #region user

    // The local user: an id made on first use and kept.
    public string GetCurrentUserId()
    {
        // The id is kept under a plain key, not through Key, because Key itself calls this method
        // to build every other key.
        string id = PlayerPrefs.GetString(mUserIdKey, string.Empty);
        if (id.Length == 0)
        {
            // The "N" format gives 32 hex digits with no dashes. It is made once and stored, so
            // later calls return the same id.
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(mUserIdKey, id);
        }
        return id;
    }

    public string GetCurrentUser()
    {
        return GetCurrentUserId();
    }

    // The Facebook account linked to the user; empty while none is.
    public string GetCurrentUserFBId()
    {
        return GetString("FBId");
    }

    public bool FBIdExsits()
    {
        // An empty stored id, which is also what an unset key reads as, counts as no linked
        // account.
        return GetCurrentUserFBId().Length > 0;
    }

    public void SetCurrentUserFBId(string id)
    {
        SetString("FBId", id);
    }

    public string GetName()
    {
        return GetString("Name");
    }

    public string GetIconUrl()
    {
        return GetString("IconUrl");
    }

    public List<byte> GetIcon()
    {
        // Empty text decodes to an empty list. Text that is not valid Base64 makes
        // FromBase64String throw a FormatException.
        return new List<byte>(Convert.FromBase64String(GetString("Icon")));
    }

    public int GetLastUsedCharId()
    {
        return GetInt("LastUsedCharId", 0);
    }

    #endregion
}
