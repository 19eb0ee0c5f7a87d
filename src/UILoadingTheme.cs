using UnityEngine;

/// <summary>
/// The themed art of the start screen; its animator takes the screen's "Appear" and "Hide" triggers.
/// </summary>
public class UILoadingTheme : MonoBehaviour
{
    public Animator animator;

    public void SetThemeTrigger(string trigger)
    {
        animator.SetTrigger(trigger);
    }
}
