using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using System;
using I2.Loc;

/// <summary>
/// Class FeedbackCloseEvent.
/// </summary>
public class FeedbackCloseEvent : CitrusGameEvent
{
}

/// <summary>
/// Class UIFeedback.
/// </summary>
public class UIFeedback : UIMoveAnimationView
{
    /// <summary>
    /// The input
    /// </summary>
    public InputField input;

    /// <summary>
    /// The email
    /// </summary>
    public InputField email;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
    }


    /// <summary>
    /// Sends the message.
    /// </summary>
    public void SendMessage()
    {
        // Feedback text needs at least 20 characters. The email check only requires it to be
        // non-empty and to contain "@".
        if (input.text.Length < 20)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Feedback_words_lack"));
            return;
        }
        if (email.text.Length <= 0)
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Feedback_Email_Empty"));
            return;
        }
        if (!email.text.Contains("@"))
        {
            CitrusEventManager.instance.Raise(new ShowMessageEvent("Feedback_Email_Wrong"));
            return;
        }

        // The view closes before the message is sent. PostClose clears both fields, but input.text
        // and email.text are read in this same call, before that happens.
        Close ();
		UserStatusManager.Instance.SetFeedback(UserStatusManager.Instance.GetFeedback() + 1);
		UserStatusManager.Instance.SetFeedbackDaily(UserStatusManager.Instance.GetFeedbackDaily() + 1);
        // The email is appended to the message body, so the server receives it even without a
        // separate field.
        Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.crFeedback(input.text + " Email: " + email.text));

        CitrusEventManager.instance.Raise(new FeedbackCloseEvent());
        UserStatusManager.Instance.SetFeedbackEmail(email.text);
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Posts the close.
    /// </summary>
    public override void PostClose()
    {
        // Clearing after close keeps a sent or abandoned draft from reappearing next time.
        base.PostClose();
        input.text = string.Empty;
        email.text = string.Empty;
    }

    /// <summary>
    /// Values the changed.
    /// </summary>
    public void ValueChanged()
    {
    }

    /// <summary>
    /// Ends the edit.
    /// </summary>
    public void EndEdit()
    {
    }
}
