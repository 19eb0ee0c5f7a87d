/*
 * Failure screen for the sunflower event. Show appends a pack offer cell, and PostShow plays the
 * lose sound. Setup shows the next reward and the progress toward its flower threshold, reading
 * dataEvent and lastThreshold that SetReward fills. Retry starts the level when a ticket exists.
 * Otherwise it opens the restore view and marks a pending start, which the restore view's close
 * event then completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UISunflowerFailView : UIMoveAnimationView
{
    public GameObject packPrefab;
    public Transform bottomAnchor;
    public List<Image> rewardImages;
    public Text flowerText;
    public Text rewardText;
    public Text progressText;
    public Image progressBar;

    GameDataEvent dataEvent;
    int lastThreshold;
    /// <summary>
    /// Set only by Retry when no ticket was available, and cleared on the next
    /// RestoreTicketPostCloseEvent whether or not the start then succeeds.
    /// </summary>
    bool bPendingStart = false;

    public GameObject rewardBG;
    public GameObject rewardCountBG;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent);
    }

    void OnRestoreTicketPostCloseEvent(RestoreTicketPostCloseEvent e)
    {
        if(bPendingStart)
        {
            TryStartLevel();
        }
        bPendingStart = false;
    }

    public override void Show()
    {
        base.Show();

        int nextPackIndex = UserStatusManager.Instance.FindNextValidPack();
        GameObject newPack = GameObject.Instantiate(packPrefab, bottomAnchor, false) as GameObject;
		UIPackCell packCell = newPack.GetComponent<UIPackCell>();
		packCell.Setup(nextPackIndex, true);
    }

	public override void PostShow()
	{
		base.PostShow();
		GameMain.Instance.PlayLoseSound();
	}

    public void Setup()
    {
        int rewardLevel = GameEventManager.Instance.GetCurrentRewardLevel();
        int currentFlowerCount = UserStatusManager.Instance.GetTotalSunflower();

        SetReward(rewardLevel);

		progressText.text = currentFlowerCount.ToString() + "/" + dataEvent.Flower.ToString();
		// The fill is measured from the previous threshold and capped at 1. Example: previous 100,
		// target 200 and 150 flowers give 0.5.
		progressBar.fillAmount = Mathf.Min( (currentFlowerCount - lastThreshold) / (float)(dataEvent.Flower - lastThreshold), 1 );
		flowerText.text = Mathf.Max(0, dataEvent.Flower - currentFlowerCount).ToString();
    }

    public void SetReward(int rewardLevel)
    {
        dataEvent = GameEventManager.Instance.GetEventData(rewardLevel);
        int rewardId = dataEvent.Reward[0];
        int rewardCount = dataEvent.Count[0];

        int rewardIndex = UserItemManager.ChangeRewardIdToIndex(rewardId);
        // A level at or past the reward count maps to index 4, which hides all four reward images,
        // clears the text and hides both backgrounds.
        if (rewardLevel >= GameEventManager.Instance.GetTotalRewardCount())
        {
            rewardIndex = 4;
        }

        for (int i = 0; i < 4; i++)
        {
            rewardImages[i].gameObject.SetActive(i == rewardIndex);
        }

        // Index 3 is shown with an "h" suffix. Indices below 3 are shown as "x" plus the count.
        if (rewardIndex == 3)
        {
            rewardText.text = rewardCount.ToString() + "h";
        }
        else if(rewardIndex < 3)
        {
            rewardText.text = "x" + rewardCount;
        }
        else
        {
            rewardText.text = string.Empty;
        }

        // At level 0 this is not updated, so it keeps its previous value, which is 0 on a new
        // instance.
        if (rewardLevel > 0)
        {
            lastThreshold = GameEventManager.Instance.GetEventData(rewardLevel - 1).Flower;
        }

        rewardBG.SetActive(rewardIndex < 4);
        rewardCountBG.SetActive(rewardIndex < 4);
    }

    public override void Close()
    {
		base.Close();
        CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, true, false, false));
        UILoadLevelManager.LoadLoading(true, GameMain.Instance.FaderLayer );
    }
    public void Retry()
    {
        if (!TryStartLevel())
        {            
            CitrusEventManager.instance.Raise(new PuzzleOverlayShowEvent(false, true, false, false));
            bPendingStart = true;
            GameMain.Instance.ShowRestoreTicketView();
        }
    }

    bool TryStartLevel()
    {
        bool bStart = UserStatusManager.Instance.GetSunflowerTicket() > 0;
        if (bStart)
        {
			BIUtility.Instance.StartGame(2);
            GameMain.Instance.ShowGlobalMask(true);
			// base.Close is used so the override's overlay event and loading load are skipped in
			// favour of the level load.
			base.Close();
            UILoadLevelManager.LoadLevle(GameMain.Instance.FaderLayer, true);
        }
        return bStart;
    }
}
