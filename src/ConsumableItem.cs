/// <summary>
/// Item ids of the consumable goods: coins are item 1, hammers item 401.
/// </summary>
public enum ConsumableItem
{
    DIAMOND = 0,
    COIN = 1,
    HAMMER = 401,
}
