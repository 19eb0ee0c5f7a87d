/*
 * Implements the entry view for the Christmas special level, driven by the ticket count and
 * progress, where progress 10 means finished. Setup lays out the backgrounds, progress bar, claim
 * button and one ball per level reached. While enabled, a coroutine refreshes the ticket count and
 * the countdown to midnight every second. Entering spends the path through TryStartSpecialLevel.
 * Without a ticket it opens the restore-ticket view, and closing that view retries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using CitrusFramework;
public class UIChristmasEnterView : UIMoveAnimationView 
{
    public List<GameObject> balls;

    public GameObject cdGroup;
    public GameObject claimButton;
    public Image progressBG;
    public Image progressBar;
	public Text cdText;
    public Text countText;
    /// <summary>
    /// The bar fills by -0.02 + level × 0.104, clamped: level 5 gives 0.5, level 10 gives 1.02
    /// clamped to 1, and level 0 gives 0.
    /// </summary>
    const float UnitLength = 0.104f;
    public GameObject normalBG;
    public GameObject smallBG;

	// Use this for initialization
	void Start () 
    {
	}

    // Update is called once per frame
    void Update () 
    {

    }

    public void Setup()
    {
        int count = UserStatusManager.Instance.GetChristmasTicket();
        int level = UserStatusManager.Instance.GetChristmasProgress();

        normalBG.SetActive(level < 10);
        smallBG.SetActive(level == 10);

        progressBar.gameObject.SetActive(level < 10);
        progressBG.gameObject.SetActive(level < 10);

        // The countdown shows only when no ticket is left and progress is not complete.
        cdGroup.gameObject.SetActive((level < 10) && (count == 0));
        claimButton.gameObject.SetActive(level < 10);
         

        for (int i = 0; i < balls.Count; ++i)
        {
            balls[i].SetActive(i < level);
        }

        progressBar.fillAmount = Mathf.Clamp(-0.02f + level * UnitLength, 0, 1);
    }

    void OnEnable()
    {
        StartCoroutine(crSetup());

        CitrusEventManager.instance.AddListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent, false);
        CitrusEventManager.instance.AddListener<AdRestoreTicketFinishEvent>(OnAdRestoreTicketFinishEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent);
        CitrusEventManager.instance.RemoveListener<AdRestoreTicketFinishEvent>(OnAdRestoreTicketFinishEvent);
    }

	void OnRestoreTicketPostCloseEvent(RestoreTicketPostCloseEvent e) 
	{
        // Retries entry once the restore view closes; the level starts only if a ticket is now
        // available.
        TryStartSpecialLevel();
	}
    void OnAdRestoreTicketFinishEvent(AdRestoreTicketFinishEvent e)
    {
        countText.text = UserStatusManager.Instance.GetChristmasTicket().ToString();
    }

    IEnumerator crSetup()
    {
        int count = UserStatusManager.Instance.GetChristmasTicket();
        int level = UserStatusManager.Instance.GetChristmasProgress();

        countText.text = count.ToString();
        cdGroup.SetActive((count == 0) && (level < 10));

        DateTime current = UnbiasedTime.Instance.Now();
        // Counts the seconds to the next midnight: at 22:30:15 it is 2×3600 − 1800 − 15 = 5385,
        // shown as 1:29:45.
        int secondsLeft = (24 - current.Hour) * 3600 - current.Minute * 60 - current.Second;
        cdText.text = (secondsLeft / 3600) + ":" + (secondsLeft % 3600) / 60 + ":" + (secondsLeft % 3600) % 60;

        yield return new WaitForSeconds(1.0f);

        // Instead of looping, the coroutine starts a fresh copy of itself each second.
        StartCoroutine(crSetup());
    }
    public void OnEnterLevel()
    {
         if (!TryStartSpecialLevel())
            GameInitLoading.Instance.ShowRestoreTicketView();
    }

    bool TryStartSpecialLevel()
    {
        // Closes and enters the level only with at least one ticket; the result tells the caller
        // whether to offer a restore.
        bool bRet = UserStatusManager.Instance.GetChristmasTicket() > 0;
        if (bRet)
        {
            Close();
            GameInitLoading.Instance.EnterSpecialLevel();
        }
       
        return bRet;
    }
}
