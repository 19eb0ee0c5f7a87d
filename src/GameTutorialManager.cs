/// <summary>
/// Whether a tutorial is running now; the tutorial sets and clears it.
/// </summary>
public class GameTutorialManager
{
    private static GameTutorialManager mInstance;

    public bool RunTutorial;

    public static GameTutorialManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameTutorialManager();
            }
            return mInstance;
        }
    }
}
