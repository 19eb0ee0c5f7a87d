/*
 * Records each analytics call as a line of text in the Records list, in call order, instead of
 * sending it anywhere. Every public method passes its own name and arguments to Record, which
 * formats them. The host's show command prints these lines with an "analytics" prefix when started
 * with --debug. Nothing here clears or trims the list, so it only grows.
 */
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// The game's analytics calls. No analytics service is reachable, so each call is only recorded
/// in Records as "Name(arg, arg, ...)"; nothing is sent.
/// </summary>
public class BIUtility : Singleton<BIUtility>
{
    /// <summary>
    /// FailGame's first argument: why a level was lost (0, 2 and 3 are passed as plain numbers).
    /// </summary>
    public enum FailReason
    {
        RUNOUT = 1,
    }

    /// <summary>
    /// Every analytics call made so far, oldest first.
    /// </summary>
    public List<string> Records = new List<string>();

    /// <summary>
    /// Turns each argument into text with ToString, writing "null" for a null, and joins them with
    /// a comma and a space. PlusStep(35) becomes "PlusStep(35)", and a call with no arguments gives
    /// "StartGame()". Bools print as True or False.
    /// </summary>
    void Record(string name, params object[] args)
    {
        List<string> parts = new List<string>();
        foreach (object arg in args)
        {
            parts.Add(arg == null ? "null" : arg.ToString());
        }
        Records.Add(name + "(" + string.Join(", ", parts.ToArray()) + ")");
    }

    /// <summary>
    /// StartLoading and EndLoading pass no arguments, so their lines carry empty parentheses.
    /// </summary>
    public void StartLoading()
    {
        Record("StartLoading");
    }

    public void EndLoading()
    {
        Record("EndLoading");
    }

    public void NotifBonus()
    {
        Record("NotifBonus");
    }

    public void LinkIAP()
    {
        Record("LinkIAP");
    }

    public void LinkPackage(string place)
    {
        Record("LinkPackage", place);
    }

    public void PressActivity(string activity)
    {
        Record("PressActivity", activity);
    }

    public void StartGame()
    {
        Record("StartGame");
    }

    /// <summary>
    /// Shares its record name with the parameterless overload, so only the argument list tells them
    /// apart: "StartGame(2)" against "StartGame()".
    /// </summary>
    public void StartGame(int startType)
    {
        Record("StartGame", startType);
    }

    /// <summary>
    /// Records the same values as FinishGame, plus bOldScore at the end.
    /// </summary>
    public void CompleteGame(int score, int stars, int plusFiveCount, int hammerUseCount, int rounds, float totalIAP, float totalCoinCost, bool bOldScore)
    {
        Record("CompleteGame", score, stars, plusFiveCount, hammerUseCount, rounds, totalIAP, totalCoinCost, bOldScore);
    }

    public void FinishGame(int score, int stars, int plusFiveCount, int hammerUseCount, int rounds, float totalIAP, float totalCoinCost)
    {
        Record("FinishGame", score, stars, plusFiveCount, hammerUseCount, rounds, totalIAP, totalCoinCost);
    }

    /// <summary>
    /// The reason comes first as a plain int, so FailReason.RUNOUT must be cast to give 1.
    /// </summary>
    public void FailGame(int reason, int score, int stars, int plusFiveCount, int hammerUseCount, int rounds, float totalIAP, float totalCoinCost)
    {
        Record("FailGame", reason, score, stars, plusFiveCount, hammerUseCount, rounds, totalIAP, totalCoinCost);
    }

    public void LevelLifeTime()
    {
        Record("LevelLifeTime");
    }

    public void LevelDoneTime(int days)
    {
        Record("LevelDoneTime", days);
    }

    public void UpdateProfile()
    {
        Record("UpdateProfile");
    }

    public void OutOfLife()
    {
        Record("OutOfLife");
    }

    public void PlusStep(int cost)
    {
        Record("PlusStep", cost);
    }

    public void FillStamina(int price, string location)
    {
        Record("FillStamina", price, location);
    }

    public void PurchaseBattleItem(int price, int itemId, int count)
    {
        Record("PurchaseBattleItem", price, itemId, count);
    }

    public void CancelBattleItem(int itemId)
    {
        Record("CancelBattleItem", itemId);
    }

    public void PurchaseSunflowerTicket()
    {
        Record("PurchaseSunflowerTicket");
    }

    public void UnlockWithType(int unlockType)
    {
        Record("UnlockWithType", unlockType);
    }

    public void PreWatchAd(string place)
    {
        Record("PreWatchAd", place);
    }

    public void ShareContent(string place)
    {
        Record("ShareContent", place);
    }

    /// <summary>
    /// The two flags are recorded as True or False, followed by the seconds.
    /// </summary>
    public void ShopStayEvent(bool bPressPurchase, bool bFinishPurchase, int seconds)
    {
        Record("ShopStayEvent", bPressPurchase, bFinishPurchase, seconds);
    }

    /// <summary>
    /// Every argument, the full receipt included, is kept as text in Records, and a null id prints
    /// as null.
    /// </summary>
    public void IAPStartVerify(string transactionId, string itemId, string fullReceipt, int coins, float price, int hammers)
    {
        Record("IAPStartVerify", transactionId, itemId, fullReceipt, coins, price, hammers);
    }

    public void IAPFailNotice(string button)
    {
        Record("IAPFailNotice", button);
    }

    public void WeeklyCardPurchase(string place)
    {
        Record("WeeklyCardPurchase", place);
    }

    public void GetDailyRewards(int hammerCount, int coinCount, int loginDays, int heartCount, int unlimitedCount)
    {
        Record("GetDailyRewards", hammerCount, coinCount, loginDays, heartCount, unlimitedCount);
    }

    public void GetBackRewards(string gift, int hammerCount, int coinCount, int lifeCount, int unlimitedCount)
    {
        Record("GetBackRewards", gift, hammerCount, coinCount, lifeCount, unlimitedCount);
    }

    public void GetLinkRewards(int hammerCount, int coinCount, int lifeCount, int unlimitedTime)
    {
        Record("GetLinkRewards", hammerCount, coinCount, lifeCount, unlimitedTime);
    }

    public void GetCompleteRewards(int hammerCount, int goldCount, int diamondCount, int unlimitedCount)
    {
        Record("GetCompleteRewards", hammerCount, goldCount, diamondCount, unlimitedCount);
    }

    /// <summary>
    /// Like every method here, it only appends one line and returns nothing.
    /// </summary>
    public void GetFacebookRewards(int rewardCount)
    {
        Record("GetFacebookRewards", rewardCount);
    }
}
