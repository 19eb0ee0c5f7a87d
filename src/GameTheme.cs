using System.Collections.Generic;

/// <summary>
/// One theme of the theme table: its names, store product and price, trial timer slot (-1 for
/// none), texts, and the progress of its download (-1 while none runs).
/// </summary>
public class GameTheme
{
    public string ThemeName;
    public string ShownName;
    public string ProductId;
    public string Price;
    public int TimerId;
    public string NoticeKey;
    public string UnlockDesc;
    public bool bHaveFreeTrial;
    public bool IsInEvent;
    public float Progress = -1f;

    /// <summary>
    /// Takes the fields of one entry of the theme table, keyed by the field names.
    /// </summary>
    public GameTheme(Dictionary<string, object> data)
    {
        ThemeName = GameDataManager.ReadString(data, "ThemeName");
        ShownName = GameDataManager.ReadString(data, "ShownName");
        ProductId = GameDataManager.ReadString(data, "ProductId");
        Price = GameDataManager.ReadString(data, "Price");
        TimerId = GameDataManager.ReadInt(data, "TimerId");
        NoticeKey = GameDataManager.ReadString(data, "NoticeKey");
        UnlockDesc = GameDataManager.ReadString(data, "UnlockDesc");
        bHaveFreeTrial = GameDataManager.ReadBool(data, "bHaveFreeTrial");
        IsInEvent = GameDataManager.ReadBool(data, "IsInEvent");
    }
}
