using System.Collections.Generic;

/// <summary>
/// One shop offer: its pictures, name, coin cost, item counts and discount (negative for none).
/// </summary>
public class GameDataShop : GameDataManager.IDataWrapper
{
    public string Icon;
    public string BgPic;
    public string LeftTipPic;
    public string RightTipPic;
    public string Name;
    public int CostCount;
    public List<int> Item_count;
    public int Discount;
}
