using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Item ids of the two items the fail view reads: coins and lives.
/// </summary>
public enum ItemType
{
    Coin = 1,
    Energy = 4,
}

/// <summary>
/// The current user's item counts, kept in PlayerPrefs under the user's id as "id:count" pairs.
/// Item ids: 1 coins, 4 lives, 5 duplicate-exchange item, 401 hammer, 402 area booster.
/// </summary>
public class UserItemManager
{
    /// <summary>
    /// Coin is an item id; HammerExtra is the reward index of the timed (unlimited) reward.
    /// </summary>
    public enum ItemType
    {
        Coin = 1,
        HammerExtra = 3,
    }

    private const int StaminaItemId = 4;
    private const int DuplicateTipIndex = 1;

    private static UserItemManager sSelf;

    public static UserItemManager Instance
    {
        get
        {
            if (sSelf == null)
            {
                sSelf = new UserItemManager();
            }
            return sSelf;
        }
    }

    /// <summary>
    /// Index of a reward id in the four reward pictures: coins, hammer, lives, unlimited time;
    /// -1 for any other id.
    /// </summary>
    public static int ChangeRewardIdToIndex(int rewardId)
    {
        switch (rewardId)
        {
            case 1:
                return 0;
            case 401:
                return 1;
            case 4:
                return 2;
            case 1001:
                return 3;
        }
        return -1;
    }

    /// <summary>
    /// A user with no saved items yet starts with full lives; the cap is a game value, so this
    /// runs once the game data is loaded.
    /// </summary>
    public void ForceRefresh()
    {
        if (PlayerPrefs.GetString(GetKey(), null) == null)
        {
            Dictionary<int, int> items = new Dictionary<int, int>();
            items[StaminaItemId] = GetMaxStamina();
            Store(items);
        }
    }

    public int GetCount(int itemId)
    {
        int count;
        Load().TryGetValue(itemId, out count);
        return count;
    }

    public int GetCount(global::ItemType type)
    {
        return GetCount((int)type);
    }

    public void AddItem(int itemId, int count)
    {
        Dictionary<int, int> items = Load();
        int current;
        items.TryGetValue(itemId, out current);
        items[itemId] = current + count;
        Store(items);
    }

    /// <summary>
    /// Takes count of the item only if the user has that many.
    /// </summary>
    public bool TryRemoveItem(int itemId, int count)
    {
        Dictionary<int, int> items = Load();
        int current;
        items.TryGetValue(itemId, out current);
        if (current < count)
        {
            return false;
        }
        items[itemId] = current - count;
        Store(items);
        return true;
    }

    /// <summary>
    /// Adds lives without going over the lives cap (game value 11); lives already above it stay.
    /// </summary>
    public void TryToAddStamina(int count)
    {
        int current = GetCount(StaminaItemId);
        int max = GetMaxStamina();
        if (current >= max)
        {
            return;
        }
        AddItem(StaminaItemId, Mathf.Min(count, max - current));
    }

    /// <summary>
    /// Coins, hammers and lives become items; unlimited time goes to the status as value * 60,
    /// as the other reward paths pass it.
    /// </summary>
    public void AddReward(MyReward reward)
    {
        switch (reward.type)
        {
            case GiftType.Coins:
                AddItem(1, reward.value);
                break;
            case GiftType.Hammers:
                AddItem(401, reward.value);
                break;
            case GiftType.Lives:
                AddItem(StaminaItemId, reward.value);
                break;
            case GiftType.UnlimitedLive:
                UserStatusManager.Instance.AddUnlimited((double)(reward.value * 60));
                break;
        }
    }

    /// <summary>
    /// An avatar the user already has is not added again: its count is returned for exchange and
    /// typeId is set to the duplicate tip. Anything else is added, returning 0 and typeId 0.
    /// </summary>
    public int TryToExchangeOrAdd(int rewardId, int count, out int typeId)
    {
        GameDataItem item = GameItemManager.Instance.GetItem(rewardId);
        if (item.Type == ProductType.Avatar && GetCount(rewardId) > 0)
        {
            typeId = DuplicateTipIndex;
            return count;
        }
        AddItem(rewardId, count);
        typeId = 0;
        return 0;
    }

    /// <summary>
    /// True when the user holds the item of the character id itself.
    /// </summary>
    public bool HasAllAllyPieces(int allyId)
    {
        return GetCount(allyId) > 0;
    }

    private int GetMaxStamina()
    {
        return (int)GameValueManager.Instance.GetValue(11).Value;
    }

    private string GetKey()
    {
        return UserStatusManager.Instance.GetCurrentUserId() + "_Items";
    }

    private Dictionary<int, int> Load()
    {
        Dictionary<int, int> items = new Dictionary<int, int>();
        string text = PlayerPrefs.GetString(GetKey(), string.Empty);
        foreach (string pair in text.Split(';'))
        {
            int split = pair.IndexOf(':');
            if (split > 0)
            {
                items[int.Parse(pair.Substring(0, split))] = int.Parse(pair.Substring(split + 1));
            }
        }
        return items;
    }

    private void Store(Dictionary<int, int> items)
    {
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<int, int> pair in items)
        {
            if (text.Length > 0)
            {
                text.Append(';');
            }
            text.Append(pair.Key).Append(':').Append(pair.Value);
        }
        PlayerPrefs.SetString(GetKey(), text.ToString());
    }
}
