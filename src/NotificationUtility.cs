/*
 * Schedules the game's local notifications when the app goes to the background and cancels them
 * when it returns. OnApplicationPause(true) calls ScheduleNotification once GDEDataManagerEx has
 * data. Start and resume call CleanNotification, which cancels every id that ScheduleNotification
 * sends, so each pause schedules a fresh set. ScheduleNotification turns target local times into
 * delays in seconds for SendNotificationWithId. It keeps a few ticks and flags in
 * UserStatusManager so that one-off reminders keep the time first chosen. The id constants are the
 * shared link between scheduling and cancelling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CitrusFramework;
using I2.Loc;
using UnityEngine;

public class NotificationUtility : Singleton<NotificationUtility>
{
    /// <summary>
    /// Sending and cancelling both address notifications by these ids, so a notification is
    /// cancelled only if its id is listed in CleanNotification.
    /// </summary>
    private const int FullStaminaId = 1;
    private const int RemindId = 2;
    private const int Package3 = 3;
    private const int Package5 = 4;
    private const int Package7 = 5;
    private const int CardSaleStart = 101;
    private const int CardRenew = 102;
    private const int LevelStart = 103;
    private const int DoubleCoinStart = 104;
    private const int TicketRestore = 111;
    private const int CatThemeFirstTime = 131;
    private const int CatThemeFinishTrial = 132;
    private const int SFStart = 105;
    private const int SFDay2 = 106;
    private const int SFDay3 = 107;
    private const int SFDay4 = 108;

    /// <summary>
    /// Ids 11 to 40 are cancelled as one range: RandomNoticeId plus RandomNoticeCount times the
    /// three tip hours.
    /// </summary>
    private const int RandomNoticeId = 11;
    private const int RandomNoticeCount = 10;

    private const int TipCount = 3;
    private const int SecondsPerDay = 86400;
    private int[] RandomTipTime = new int[] {12, 18, 21};

    void Start()
    {
        // Keeps this object across scene loads so that pause events keep arriving. The first
        // cleanup removes anything left over from the last session.
        DontDestroyOnLoad(this);

        CleanNotification();
    }

    void OnApplicationPause(bool isPause)
    {
        // isPause is true when the app leaves the foreground. Scheduling waits until game data is
        // loaded.
        if (isPause)
        {
            if (!GDEDataManagerEx.GotData())
            {
                return;
            }

            ScheduleNotification();
        }
        else
        {
            CleanNotification();

            // The card sale time was stored as local-time ticks. If it is still ahead, its
            // reminder was just cancelled, so the flag is reset to let the next pause schedule it
            // again.
            DateTime cardSaleTime = new DateTime().AddTicks(UserStatusManager.Instance.GetCardSaleTick());
            if (cardSaleTime.CompareTo(DateTime.Now) > 0)
            {
                UserStatusManager.Instance.SetCardSaleNotif(0);
            }
        }
    }

    void CleanNotification()
    {
        LocalNotification.CancelNotification(FullStaminaId);
        LocalNotification.CancelNotification(RemindId);

        LocalNotification.CancelNotification(Package3);
        LocalNotification.CancelNotification(Package5);
        LocalNotification.CancelNotification(Package7);

        LocalNotification.CancelNotification(CardSaleStart);
        LocalNotification.CancelNotification(CardRenew);
        LocalNotification.CancelNotification(SFStart);
        LocalNotification.CancelNotification(SFDay2);
        LocalNotification.CancelNotification(SFDay3);
        LocalNotification.CancelNotification(SFDay4);
        LocalNotification.CancelNotification(CatThemeFirstTime);
        LocalNotification.CancelNotification(CatThemeFinishTrial);

        for (int i = RandomNoticeId; i < RandomNoticeId + RandomNoticeCount * RandomTipTime.Length; i++)
        {
            LocalNotification.CancelNotification(i);
        }

        LocalNotification.ClearNotifications();
    }

    private List<string> GetRandomTipsList()
    {
        bool purchasedDavinci = UserStatusManager.Instance.GetDavinciPurchase() == 1;
        bool hotDeal = UserStatusManager.Instance.GetHotDealPurchase() == 1;
        List<string> list = new List<string>();
        for (int i = 1; i <= TipCount; i++)
        {
            list.Add("Notice_random_tips_" + i.ToString());
        }

        if (!purchasedDavinci)
        {
            list.Add("Notice_NoStarterPack");
        }

        if (!hotDeal)
        {
            list.Add("Notice_NoHotSale");
        }

        return list;
    }

    /// <summary>
    /// Only seconds sets the delay, because fireDate is not passed on. repeat picks the interval: 0
    /// fires once, 1 daily, 2 every minute and 7 weekly; any other value sends nothing. Delays are
    /// given in milliseconds, so seconds times 1000 must fit in an int, which is about 24.8 days.
    /// </summary>
    private void SendNotificationWithId(int id, DateTime fireDate, int seconds, string content, string title,
        int repeat)
    {
        if (repeat == 0)
        {
            LocalNotification.SendNotification(id,
                seconds * 1000,
                title,
                content,
                new Color32(255, 68, 68, 255), true, true, true, string.Empty);
        }
        else if (repeat == 1)
        {
            LocalNotification.SendRepeatingNotification(id,
                seconds * 1000,
                SecondsPerDay * 1000,
                title,
                content,
                new Color32(255, 68, 68, 255), true, true, true, string.Empty);
        }
        else if (repeat == 2)
        {
            LocalNotification.SendRepeatingNotification(id,
                seconds * 1000,
                60 * 1000,
                title,
                content,
                new Color32(255, 68, 68, 255), true, true, true, string.Empty);
        }
        else if (repeat == 7)
        {
            LocalNotification.SendRepeatingNotification(id,
                seconds * 1000,
                SecondsPerDay * 1000 * 7,
                title,
                content,
                new Color32(255, 68, 68, 255), true, true, true, string.Empty);
        }
    }

    public void ResetAllNotification()
    {
    }

    private IEnumerator crResetAllNotification()
    {
        CleanNotification();
        
        while( !GDEDataManagerEx.GotData() )
        {
            yield return null;
        }
        
        ScheduleNotification();
    }
    
    private void ScheduleNotification()
    {
        // Nothing is scheduled while the user's notification toggle is off.
        if (UserStatusManager.Instance.GetNotificationToggle())
        {
            int maxStamina = GameValueManager.Instance.GetValue(GameValueSection.MAX_HEART_FOR_USER).Value;
            int waitMinute = GameValueManager.Instance.GetValue(3).Value;
            int currentStamina = UserItemManager.Instance.GetCount(ItemType.Energy);

            // The stamina ticks are compared with UnbiasedTime's UTC clock, while the reminders
            // after the stamina one use local DateTime.Now.
            long tick = UserStatusManager.Instance.GetStaminaTicks();
            DateTime dt = new DateTime().AddTicks(tick);
            DateTime current = UnbiasedTime.Instance.UtcNow();
            int totalSeconds = (int) (current - dt).TotalSeconds;
            int staminaRetrieveTime = totalSeconds / (waitMinute * 60);

            // This is the time left until the last point regenerates. With max 5, current 2, a
            // 30-minute wait and 600 s since the stored tick, it is 3 * 1800 - 600 = 4800 s. When
            // the result is zero or less, nothing is sent.
            int secondsToFull = (maxStamina - currentStamina) * waitMinute * 60 - totalSeconds;
            if (secondsToFull > 0)
            {
                SendNotificationWithId(FullStaminaId,
                    current.AddSeconds(secondsToFull),
                    secondsToFull,
                    ScriptLocalization.Get("Notification_Desc"),
                    ScriptLocalization.Get("Notification_Title"),
                    0);
            }

            DateTime nowTime = DateTime.Now;
            // Always targets 20:30 tomorrow: at 15:00:00 this is (44 - 15) h plus 30 min, or 29.5
            // h. After that it repeats daily.
            int restSeconds = (24 - nowTime.Hour + 20) * 60 * 60 + (30 - nowTime.Minute) * 60 - nowTime.Second;
            SendNotificationWithId(RemindId,
                nowTime.AddSeconds(restSeconds),
                restSeconds,
                "Your DAILY BONUS is waiting! Claim it now!",
                "DAILY BONUS!",
                1);
            {
                string title = "SPECIAL GIFT!";
                string content = "We prepared a SPECIAL GIFT for you! Come and see it!";
                // Fires at 10:00 four days from today. At 15:20
                // that is 91 h minus 20 min. The later packs follow two and four days after, each
                // only while unclaimed.
                int rest = (96 - nowTime.Hour + 10) * 60 * 60 - nowTime.Minute * 60 - nowTime.Second;
                if (UserStatusManager.Instance.GetClaimPackage3() == 0)
                {
                    SendNotificationWithId(Package3, nowTime.AddSeconds(rest), rest, content, title, repeat: 0);
                }

                int rest2 = rest + SecondsPerDay * 2;
                if (UserStatusManager.Instance.GetClaimPackage5() == 0)
                {
                    SendNotificationWithId(Package5, nowTime.AddSeconds(rest2), rest2, content, title, repeat: 0);
                }

                int rest3 = rest2 + SecondsPerDay * 2;
                if (UserStatusManager.Instance.GetClaimPackage7() == 0)
                {
                    SendNotificationWithId(Package7, nowTime.AddSeconds(rest3), rest3, content, title, repeat: 0);
                }
            }
            {
                // Seconds to the next local midnight. At 15:20:00 that is 8 h 40 min, or 31200 s,
                // and adding 36000 lands on 10:00 tomorrow.
                int toMidNightSeconds = (24 - nowTime.Hour) * 60 * 60 - nowTime.Minute * 60 - nowTime.Second;
                string title;
                string content;
                // The flag is set even when no sale reminder is sent. The sale reminder is
                // therefore considered once, until a resume finds a pending sale time and resets
                // the flag.
                if (UserStatusManager.Instance.GetCardSaleNotif() == 0)
                {
                    title = "WEEKLY CARD!";
                    content = "Hot Sale for WEEKLY CARD!";
                    UserStatusManager.Instance.SetCardSaleNotif(1);
                    // Only users with no weekly card tick stored get the sale reminder. Its time
                    // is saved so OnApplicationPause can tell whether it is still pending.
                    if (UserStatusManager.Instance.GetWeeklyCardTick() <= 0)
                    {
                        int cardSaleSeconds = toMidNightSeconds + 36000;
                        UserStatusManager.Instance.SetCardSaleTick(nowTime.AddSeconds(cardSaleSeconds).Ticks);
                        SendNotificationWithId(CardSaleStart, nowTime.AddSeconds(cardSaleSeconds), cardSaleSeconds,
                            content, title, 0);
                    }
                }

                long cardDay = GameUtility.CalculateTheDayAfterTick(UserStatusManager.Instance.GetWeeklyCardTick(),
                    nowTime);
                
                // cardDay 1 is the purchase day, and the reminder aims at 10:00 on day 8: on day 1
                // it is tomorrow plus six days. On day 8 the offset is minus one day, which is
                // today at 10:00; after 10:00 that is not positive, so it is skipped. A tick of 0
                // gives a huge cardDay, so no renew reminder is sent.
                if (cardDay >= 1 && cardDay <= 8 )
                {
                    title = "WEEKLY CARD RENEW!";
                    content = "Renew your WEEKLY CARD to get rewards!";
                    int cardRenewSeconds = toMidNightSeconds + 36000 + SecondsPerDay * (7 - (int)cardDay);
                    if (cardRenewSeconds > 0)
                    {
                        SendNotificationWithId(CardRenew, nowTime.AddSeconds(cardRenewSeconds), cardRenewSeconds,
                            content, title, 0);
                    }
                }
               
            }

            {
                int todayDayOfWeek = (int) nowTime.DayOfWeek;

                string title = "NEW EVENT!";
                string content = "Join the NEW EVENT and win RICH REWARDS!";
                // Friday at 09:00, repeating weekly. SecondsTillNextDayOfWeek takes Sunday as 0.
                int s = SecondsTillNextDayOfWeek(5, nowTime);

                SendNotificationWithId(SFStart, nowTime.AddSeconds(s), s, content, title, repeat: 7);

                title = "NEW EVENT!";
                content = "Daily Tickets are ready for the NEW EVENT!";
                int s2 = SecondsTillNextDayOfWeek(6, nowTime);
                // True means no week is added, because the next Saturday 09:00
                // already falls after this weekend. Otherwise, with sunflower progress of 10 or
                // more, the coming Saturday is skipped for the one after.
                bool alreadyNextWeek = todayDayOfWeek == 0 || todayDayOfWeek == 1 ||
                                    (todayDayOfWeek == 6 && nowTime.Hour >= 9);

                if( UserStatusManager.Instance.GetSunflowerProgress() >= 10 && !alreadyNextWeek)
                {
                    s2 += SecondsPerDay * 7;
                }
                
                SendNotificationWithId(SFDay2, nowTime.AddSeconds(s2), s2, content, title, repeat: 7);

                int s3 = SecondsTillNextDayOfWeek(0, nowTime);

                // The same rule for Sunday: only Monday, or Sunday from 09:00 on, already points
                // past this weekend.
                alreadyNextWeek = todayDayOfWeek == 1 || (todayDayOfWeek == 0 && nowTime.Hour >= 9);

                if( UserStatusManager.Instance.GetSunflowerProgress() >= 10 && !alreadyNextWeek)
                {
                    s3 += SecondsPerDay * 7;
                }
                
                SendNotificationWithId(SFDay3, nowTime.AddSeconds(s3), s3, content, title, repeat: 7);

                int s4 = SecondsTillNextDayOfWeek(1, nowTime);

                // For Monday, only Monday from 09:00 on already counts as next week.
                alreadyNextWeek = todayDayOfWeek == 1 && nowTime.Hour >= 9;

                if( UserStatusManager.Instance.GetSunflowerProgress() >= 10 && !alreadyNextWeek)
                {
                    s4 += SecondsPerDay * 7;
                }
                
                SendNotificationWithId(SFDay4, nowTime.AddSeconds(s4), s4, content, title, repeat: 7);
            }

            //Cat Theme Notification
            if (!UserStatusManager.Instance.HaveObtainedTheme("Catcat"))
            {
                string title = "NEW THEME!";
                string content = "Enjoy the LEISURE-TIME Theme for FREE!";
                // The first-time theme reminder's time is stored as ticks so later pauses reuse
                // it. Once that time has passed, it is not sent again.
                long timer = UserStatusManager.Instance.GetCatThemeNotifTimer();

                if (timer == 0)
                {
                    // Aims at the next 08:00 local time. At 15:20:00 this is -7 h 20 min, which is
                    // negative, so a day is added to give 16 h 40 min.
                    int rest = (8 - nowTime.Hour) * 60 * 60 - nowTime.Minute * 60 - nowTime.Second;

                    if (nowTime.Hour >= 8)
                    {
                        rest += SecondsPerDay;
                    }

                    UserStatusManager.Instance.SetCatThemeNotifTimer(nowTime.AddSeconds(rest).Ticks);
                    SendNotificationWithId(CatThemeFirstTime, nowTime.AddSeconds(rest), rest, content, title, 0);
                }
                else
                {
                    DateTime oldTime = new DateTime().AddTicks(timer);
                    if (oldTime.CompareTo(nowTime) > 0)
                    {
                        SendNotificationWithId(CatThemeFirstTime, oldTime, (int) (oldTime - nowTime).TotalSeconds,
                            content, title, 0);
                    }
                }

                title = "LEISURE-TIME!";
                content = "FREE TRIAL for LEISURE-TIME was over!";
                long timer2 = UserStatusManager.Instance.GetThemeTimerAtIndex(0);
                // A stored value of zero at index 0 means there is no trial timer, and nothing is
                // sent.
                if (timer2 > 0)
                {
                    DateTime oldTime = new DateTime().AddTicks(timer2);
                    // The offset is measured from the stored timer's clock time to the next 09:00,
                    // but it is added to now: a stored 11:30:00 gives 21.5 h from the current
                    // moment.
                    int rest = (9 - oldTime.Hour) * 60 * 60 - oldTime.Minute * 60 - oldTime.Second;
                    if (oldTime.Hour >= 9)
                    {
                        rest += SecondsPerDay;
                    }

                    SendNotificationWithId(CatThemeFinishTrial, nowTime.AddSeconds(rest), rest, content, title, 0);
                }
            }
        }
    }

    private string[] GetRandomStringValue(List<string> stringList)
    {
        int totalCount = stringList.Count;
        int randomIndex = UnityEngine.Random.Range(0, totalCount);
        string tipKey = stringList[randomIndex];
        string tip = ScriptLocalization.Get(tipKey);
        string tipTitleKey = tipKey + "_Title";
        string tipTitle = ScriptLocalization.Get(tipTitleKey);
        string[] valueArray = new string[2];
        if (string.IsNullOrEmpty(tip) || string.IsNullOrEmpty(tipTitle))
        {
            valueArray[0] = tipKey;
            valueArray[1] = tipTitleKey;
        }
        else
        {
            valueArray[0] = tip;
            valueArray[1] = tipTitle;
        }

        return valueArray;
    }

    /// <summary>
    /// Returns the seconds until 09:00 on dayOfWeek, with Sunday as 0. From Wednesday 15:20 to
    /// Friday the distance is 1, giving (9 - 15 + 24 + 24) h - 20 min, or 41 h 40 min. On the
    /// target day from 09:00 on, the distance wraps to 6 and the result is a full week ahead.
    /// </summary>
    private int SecondsTillNextDayOfWeek(int dayOfWeek, DateTime current)
    {
        bool today = (int) current.DayOfWeek == dayOfWeek && current.Hour < 9;
        if (today)
        {
            return (9 - current.Hour) * 60 * 60 - current.Minute * 60 - current.Second;
        }

        int distance = dayOfWeek - (int) current.DayOfWeek - 1;
        if (distance < 0)
        {
            distance = distance + 7;
        }

        return (9 - current.Hour + distance * 24 + 24) * 60 * 60 - current.Minute * 60 - current.Second;
    }
}
