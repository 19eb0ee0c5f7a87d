// The kinds of stored status a user has.
public class UserStatus
{
    public enum StatusType
    {
        StaminaTicksUTC,
    }
}
