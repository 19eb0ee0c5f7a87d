/// <summary>
/// Kind of a game item: an ordinary item, or an avatar (a character skin).
/// </summary>
public enum ProductType
{
    Item,
    Avatar,
}
