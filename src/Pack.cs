/// <summary>
/// Indexes of the limited offer packs in the pack tables; 0-2 are the ordinary packs.
/// </summary>
public enum Pack
{
    Weekend = 3,
    Exclusive = 4,
}
