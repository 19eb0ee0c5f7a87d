using UnityEngine;

/// <summary>
/// The view where the player chooses a character skin.
/// </summary>
public class UISkinChooseView : MonoBehaviour
{
    /// <summary>
    /// Opens the view; the selection is the choice it opens on.
    /// </summary>
    public void ShowWithSelection(int selection, bool bNoFade)
    {
        gameObject.SetActive(true);
    }
}
