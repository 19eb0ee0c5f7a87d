/*
 * Pause menu for a puzzle level, with music, sound and notification toggles, version and account
 * texts, feedback, reset and quit. Each toggle is a pair of buttons: index 0 is shown when on and
 * index 1 when off, and MusicBtn and SoundBtn read the visible button as the current state. Show
 * and Close drive the Animator's bShow bool instead of calling the base versions, and the mask's
 * button stays disabled while the panel opens. Quitting is deferred: QuitLevel sets a flag, and
 * the leave confirmation comes from whichever of PostClose or HideMask runs first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIPuzzleGamePause : UIMoveAnimationView {

    public List<Button> Musics;
    public List<Button> Sounds;

    /// <summary>
    /// Set by QuitLevel and cleared once the confirmation is shown, so it appears once per quit.
    /// </summary>
    private bool isEarlyQuit = false;

    private Animator anim;

	public Text Version;
	public Text DataVersion;
	public Text Client;
	public Text FacebookID;

	public GameObject settingMark;

    private Button maskButton;
    /// <summary>
    /// Musics and Sounds need two entries each; the info texts and settingMark are optional.
    /// </summary>
    void Start ()
    {
        if (Mask)
        {
            maskButton = Mask.GetComponent<Button>();
        }
        anim = GetComponent<Animator>();

        bool isMusicToggle = UserStatusManager.Instance.GetMusicToggle();
        Musics[0].gameObject.SetActive(isMusicToggle);
        Musics[1].gameObject.SetActive(!isMusicToggle);

        bool isSoundToggle = UserStatusManager.Instance.GetSoundToggle();
        Sounds[0].gameObject.SetActive(isSoundToggle);
        Sounds[1].gameObject.SetActive(!isSoundToggle);

		// Version text
		if (Version != null)
		{
			Version.text = "Version:" + Application.version; 
		}

		// DataVersion text
		if (DataVersion != null)
		{
			DataVersion.text = "Data Version:" + CitrusFramework.Singleton<GameAssetManager>.Instance.GetBundleVersionAndId() ;
		}

		// Client text
		if (Client != null)
		{
			string userName = UserStatusManager.Instance.GetName();
			if (!string.IsNullOrEmpty(userName))
			{
				Client.text = "Client:" + userName;
			}
			else
			{
				Client.text = "Client:Guest";
			}
		}

        // Facebook ID text
        if (FacebookID != null)
        {
            string fbId = UserStatusManager.Instance.GetCurrentUserFBId();
            if (!string.IsNullOrEmpty(fbId))
            {
                FacebookID.text = "Facebook ID:" + fbId;
            }
            else
            {
                FacebookID.text = "Facebook ID:Guest";
            }
        }

		if (settingMark != null)
		{
			settingMark.SetActive(UserStatusManager.Instance.GetNotificationToggle());
		}
	}

    void OnEnable()
    {
    }

    void OnDisable()
    {
        
    }

    public void MusicOn()
    {
        SetMusic(true);
    }

    public void MusicOff()
    {
        SetMusic(false);
    }

    public void MusicBtn()
    {
        SetMusic(!Musics[0].gameObject.activeSelf);
    }

    /// <summary>
    /// Stores 1 or 0 and raises a MusicVolumeEvent at full or zero volume so playing music follows
    /// at once; SetSound only stores its toggle.
    /// </summary>
    void SetMusic(bool b)
    {
        Musics[0].gameObject.SetActive(b);
        Musics[1].gameObject.SetActive(!b);

        if (b)
        {
            UserStatusManager.Instance.SetMusicToggle(1);
            CitrusFramework.CitrusEventManager.instance.Raise(new MusicVolumeEvent(1.0f));
        }
        else
        {
            UserStatusManager.Instance.SetMusicToggle(0);
            CitrusFramework.CitrusEventManager.instance.Raise(new MusicVolumeEvent(0.0f));
        }
		GameTutorialMain.Instance.CheckIsTutorialBtn(1);
	}

    public void SoundOn()
    {
        SetSound(true);
    }

    public void SoundOff()
    {
        SetSound(false);
    }

    public void SoundBtn()
    {
        SetSound(!Sounds[0].gameObject.activeSelf);
    }

    void SetSound(bool b)
    {
        Sounds[0].gameObject.SetActive(b);
        Sounds[1].gameObject.SetActive(!b);

        if (b)
        {
            UserStatusManager.Instance.SetSoundToggle(1);
        }
        else
        {
            UserStatusManager.Instance.SetSoundToggle(0);
        }

		GameTutorialMain.Instance.CheckIsTutorialBtn(1);
	}

    /// <summary>
    /// Close only sets the Animator bool, so the confirmation waits for PostClose or HideMask
    /// through ShowEarlyQuit.
    /// </summary>
    public void QuitLevel()
    {
        Close();
		isEarlyQuit = true;

		GameTutorialMain.Instance.CheckIsTutorialBtn(1);
	}
    void ShowEarlyQuit()
    {
        if(isEarlyQuit)
        {
            GameMain.Instance.ShowLeaveConfirmationView();
            isEarlyQuit = false;
        }
    }
    public void ResetLevel()
    {
        Close();
		GameTutorialMain.Instance.CheckIsTutorialBtn(1);
		GameMain.Instance.ResetLevel();
    }


    public override void PostClose()
    {
        base.PostClose();
        ShowEarlyQuit();
    }

    /// <summary>
    /// The mask button stays disabled until PostShow, so taps on the mask during the opening are
    /// ignored.
    /// </summary>
    public override void Show()
    {
        anim.SetBool("bShow", true);
        if (Mask)
        {
            Mask.SetActive(true);
            maskButton.enabled = false;
        }
    }
    public void PostShow()
    {
        if(Mask)
        {
            maskButton.enabled = true;
        }

        UnityScene.GetCurrentScene().HiliteObject(GameMain.Instance.puzzleHub.pauseButton);
    }

    /// <summary>
    /// Disables the mask button at once; the mask itself stays until HideMask.
    /// </summary>
    public override void Close()
    {
        anim.SetBool("bShow", false);
        GameTutorialMain.Instance.RemoveAllOveride();
        if (Mask)
        {
            maskButton.enabled = false;
        }
    }

    public void HideMask()
    {
        if(Mask)
        {
            Mask.SetActive(false);
        }

        ShowEarlyQuit();
    }

	/// <summary>
	/// Flips the stored notification toggle, and settingMark shows the new state.
	/// </summary>
	public void ChangeNotification()
	{
		bool isNotificateOpen = UserStatusManager.Instance.GetNotificationToggle();

		settingMark.SetActive(!isNotificateOpen);

		if (isNotificateOpen)
		{
			UserStatusManager.Instance.SetNotificationToggle(0);
		}
		else
		{
			UserStatusManager.Instance.SetNotificationToggle(1);
		}
	}

    public void ToggleDebug()
    {
    }

	public void ShowFeedbackView()
	{
        // From 10 feedbacks a day on, a Feedback_limit message is raised instead of opening the
        // view.
        if(UserStatusManager.Instance.GetFeedbackDaily()>=10)
        {
            CitrusFramework.CitrusEventManager.instance.Raise(new ShowMessageEvent("Feedback_limit"));
            return;
        }
        GameMenuMain.Instance.ShowFeedback();
	}
}
