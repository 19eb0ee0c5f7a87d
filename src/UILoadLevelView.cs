using UnityEngine;

/// <summary>
/// The level's loading view. The character picked in it (UICharacter) is kept here, one at a time.
/// </summary>
public class UILoadLevelView : MonoBehaviour
{
    public static UICharacter activeCharacter;

    // Play button: the map starts the chosen level.
    public void Play()
    {
        GameMenuMain.Instance.OnStartLevel();
    }
}
