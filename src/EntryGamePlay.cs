/// <summary>
/// The level scene's inputs that a tutorial step can wait for.
/// </summary>
public class EntryGamePlay
{
    /// <summary>
    /// Button ids for GameTutorialMain.CheckIsTutorialBtn; 1 (the button a step points at) and -1
    /// (a tap on the tutorial mask) are taken.
    /// </summary>
    public enum Btn
    {
        POP_NODE = 2,
        SETTING = 3,
    }
}
