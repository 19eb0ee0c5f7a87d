/// <summary>
/// Ids of the arrays that the +5 moves offer and the pack cells name.
/// </summary>
public class GameData
{
    public enum Array
    {
        PlusFiveCost = 0,
        RemoveAd = 1
    }
}
