/// <summary>
/// Item ids of the goods that are not bought directly: lives are item 4.
/// </summary>
public enum NonConsumableItem
{
    HEART = 4,
}
