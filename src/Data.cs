/// <summary>
/// Ids of values and items that the +5 moves offer names.
/// </summary>
public class Data
{
    public enum GameValue
    {
        PlusStepPrice = 35,
        PlusStepDiscountPrice = 36
    }

    public enum ItemID
    {
        Diamond = 1
    }
}
