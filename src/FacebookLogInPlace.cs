/// <summary>
/// Where a Facebook sign-in was started from, so the flow can go on there once it is done.
/// </summary>
public enum FacebookLogInPlace
{
    None,
    AskForStamina,
    AskForUnlock,
}
