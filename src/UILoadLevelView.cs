using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's loading view. The character picked in it (UICharacter) is kept here, one at a time.
/// Its booster toggles (UIStartBoost) pick the start boosters the level begins with.
/// </summary>
public class UILoadLevelView : MonoBehaviour
{
    public static UICharacter activeCharacter;

    // Play button: the picked boosters the player owns go to the level, which places their pieces;
    // the map starts the chosen level, and the boosters are spent once it does.
    public void Play()
    {
        GameLevelManager.Instance.GoLevelItems.Clear();
        foreach (UIStartBoost boost in GetComponentsInChildren<UIStartBoost>())
        {
            if (boost.GetComponent<Toggle>().isOn && UserItemManager.Instance.GetCount(boost.ItemId) > 0)
            {
                GameLevelManager.Instance.GoLevelItems.Add(boost.ItemId);
            }
        }
        GameLevelManager.Instance.bBoosted = GameLevelManager.Instance.GoLevelItems.Count > 0;
        GameMenuMain.Instance.OnStartLevel();
        if (!GameMenuMain.Instance.bLockScreen)
        {
            // No life to start with: nothing is spent and nothing is handed on.
            GameLevelManager.Instance.GoLevelItems.Clear();
            GameLevelManager.Instance.bBoosted = false;
            return;
        }
        foreach (int itemId in GameLevelManager.Instance.GoLevelItems)
        {
            UserItemManager.Instance.TryRemoveItem(itemId, 1);
        }
    }
}
