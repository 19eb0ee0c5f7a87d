// The kinds of gift a reward gives; a reward list built from counts takes them in this order.
public enum GiftType
{
    Coins,
    Hammers,
    Lives,
    UnlimitedLive,
    error,
}
