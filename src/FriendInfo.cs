using System.Collections.Generic;

/// <summary>
/// A friend as shown in the friends rank: id, name, picture bytes, cleared level and total stars.
/// </summary>
public class FriendInfo
{
    public string UDID { get; set; }

    public string Name { get; set; }

    public List<byte> Icon { get; set; }

    public int Progress { get; set; }

    public int TotalStar { get; set; }
}

/// <summary>
/// A friend's score on one level: id, name, picture address and the score as text.
/// </summary>
public class FriendScore
{
    public string UDID;

    public string Name;

    public string Image;

    public string Score;
}

/// <summary>
/// A store receipt waiting for its server check: the product, the receipt id, the store's
/// extra values and how far the check has come.
/// </summary>
public class IAPData
{
    public enum IAPState
    {
        FinishPurchase,
        BeginVerify,
        DelayPurchase,
        Verified,
        Failed,
        End,
    }

    public string ItemID { get; set; }

    public string Receipt { get; set; }

    public IAPState State { get; set; }

    public Dictionary<string, string> tokens { get; set; } = new Dictionary<string, string>();
}
