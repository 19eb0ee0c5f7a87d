using UnityEngine;

/// <summary>
/// The level's loading view. The character picked in it (UICharacter) is kept here, one at a time.
/// </summary>
public class UILoadLevelView : MonoBehaviour
{
    public static UICharacter activeCharacter;
}
