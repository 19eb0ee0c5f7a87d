/// <summary>
/// The menu's inputs that a tutorial step can wait for, as button ids for
/// GameTutorialMain.CheckIsTutorialBtn; they follow the ids of EntryGamePlay.Btn.
/// </summary>
public enum TutorialBtns
{
    WORLD_BTN = 4,
}
