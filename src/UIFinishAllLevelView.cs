using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using UIExtension;
using I2.Loc;

/// <summary>
/// Class UIFinishAllLevelView.
/// </summary>
public class UIFinishAllLevelView : UIMoveAnimationView
{
    /// <summary>
    /// The information text
    /// </summary>
    public Text infoText;
    /// <summary>
    /// The callback
    /// </summary>
    Callback callback;



    /// <summary>
    /// Shows the with callback.
    /// </summary>
    /// <param name="cb">The cb.</param>
    public void ShowWithCallback(Callback cb = null)
    {
        // The callback is stored after base.Show, and it replaces any callback from an earlier
        // call.
        base.Show();
        this.callback = cb;
        if (!GameLevelManager.Instance.IsSpecialLevel)
            infoText.text = "Memorable moment! \nYou've completed \nall levels so far! \nNew levels will coming soon! ";
        else
            infoText.text = "Memorable moment! \nYou've completed \nall event levels! ";
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
        // With a callback, the callback must close the view itself; here only the buttons are
        // disabled, so it cannot be triggered twice.
        if (callback == null)
        {
            base.Close();
        }
        else
        {
            ToggleButtonActive(false);
            callback();
        }
    }
}
