/*
 * Declares two rank and window events and a view that builds the reward strip and a pool of rank
 * cells once, in Awake. Setup scrolls the strip to the current reward level and toggles the
 * progress, day, ticket and countdown widgets. OnEnable starts the countdown loop, subscribes to
 * the ticket, rank and close events, and draws the ranking from NetworkHost.rankUsers. Update
 * shows edge lines while either list can still scroll. Entering the level needs a ticket;
 * otherwise the restore view opens, and its close event retries the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class RefreshRankGridEvent : CitrusGameEvent
{
	/// <summary>
	/// Defaults to true; false redraws the grid from the current list without starting another
	/// score fetch.
	/// </summary>
	public bool bFetchAgain = true;

	public RefreshRankGridEvent(bool fetchAgain = true)
	{
		bFetchAgain = fetchAgain;
	}
}

public class EventWindowCloseEvent : CitrusGameEvent
{}

public class UISunFlowerEnterView : UIMoveAnimationView
{
    public List<GameObject> blocks;
    public List<GameObject> numbers;
    public Button startButton;
    public GameObject cdBackground;
    public Text cdText;
    public Text ticketText;
    public List<GameObject> days;
    public GameObject completeGroup;
    public Text flowerText;
    public Transform grid;
    public GameObject rewardPrefab;
    public GameObject leftLine;
    public GameObject rightLine;
    public GameObject topLine;
    public GameObject bottomLine;
    public Text dayText;

    public GameObject fetchingCircle;
    public Transform rankGrid;
    public GameObject rankCell;
    List<GameObject> rankCells = new List<GameObject>();

    void Awake()
    {
        int totalRewardCount = GameEventManager.Instance.GetTotalRewardCount();

        RectTransform rectTransform = (grid as RectTransform);
        // Example: 10 rewards with 100-wide cells give a width of -30 + 1000 = 970.
        rectTransform.sizeDelta = new Vector2( -30f + totalRewardCount * grid.GetComponent<GridLayoutGroup>().cellSize.x
                                    , rectTransform.sizeDelta.y );

        for (int i = 0; i < GameEventManager.Instance.GetTotalRewardCount(); i++)
        {
            GameObject reward = GameObject.Instantiate(rewardPrefab, grid, false) as GameObject;
            UIEventRewardCell cell = reward.GetComponent<UIEventRewardCell>();
            cell.Setup(i);
        }

        rankCells.Clear();
        // Twelve cells are pooled and hidden. RefreshRankGrid writes into them by index and hides
        // whatever it does not fill.
        for ( int i = 0; i < 12; i++ )
        {
			GameObject cell = GameObject.Instantiate(rankCell, rankGrid, false) as GameObject;
			rankCells.Add(cell);
			cell.SetActive(false);
        }
    }

    void Update()
    {
        Vector2 gridPos = (grid as RectTransform).anchoredPosition;
        float X = gridPos.x;
        // The left line shows once the strip is scrolled more than 5 units left. The right line
        // shows until the strip's right end is within 5 units of the 748-wide window that Setup
        // clamps against.
        leftLine.SetActive(X < -5f);
        rightLine.SetActive(X > -(grid as RectTransform).sizeDelta.x + 748f + 5f);

        Vector2 listPos = (rankGrid as RectTransform).anchoredPosition;
        float Y = listPos.y;
        // Both vertical lines stay hidden while the fetching circle is visible.
        topLine.SetActive( (Y > 5f) && !fetchingCircle.activeSelf);
        bottomLine.SetActive( (Y < (rankGrid as RectTransform).sizeDelta.y - 420f - 5f ) && !fetchingCircle.activeSelf );
    }

	void OnRefreshRankGridEvent(RefreshRankGridEvent e)
	{
		RefreshRankGrid( e.bFetchAgain);
	}


	public void Setup()
    {
        int currentTicket = UserStatusManager.Instance.GetSunflowerTicket();
        int currentProgress = UserStatusManager.Instance.GetSunflowerProgress();
        int totalSunflower = UserStatusManager.Instance.GetTotalSunflower();
        int rewardLevel = GameEventManager.Instance.GetRewardLevel(totalSunflower);

        RectTransform rectTransform = (grid as RectTransform);
        // Aims the current reward at x = 273, clamped so the strip never leaves the window.
        // Example: with 100-wide cells and width 970, level 5 gives -227, which clamps to the
        // minimum of -222; level 2 gives 73, which clamps to 0.
        float nPosX = Mathf.Clamp( 273f - grid.GetComponent<GridLayoutGroup>().cellSize.x * rewardLevel
            , -rectTransform.sizeDelta.x + 748f
            , 0f );
        rectTransform.anchoredPosition = new Vector2( nPosX, rectTransform.anchoredPosition.y );

        for (int i = 0; i < blocks.Count; i++)
        {
            // The numbers list is indexed in step with blocks, so it needs at least blocks.Count
            // entries.
            blocks[i].SetActive(i < currentProgress);
            numbers[i].SetActive(i < currentProgress);
        }

        int leftDay = GameUtility.GetEventLeftDays();
        for (int i = 0; i < days.Count; i++ )
        {
            // Only the entry matching the days left is active. Example: 3 days left activates
            // days[2], and no entry is active when leftDay falls outside 1..Count.
            days[i].SetActive(i + 1 == leftDay);
        }
        dayText.text = leftDay <= 1 ? "Day" : "Days";

        // A progress of 10 counts as complete, which hides the start button. The countdown shows
        // only while the event is unfinished and no ticket remains.
        bool bCountDownOn = currentProgress < 10 && currentTicket <= 0;
        cdBackground.SetActive(bCountDownOn);
        startButton.gameObject.SetActive(currentProgress < 10);
        ticketText.text = Mathf.Max(UserStatusManager.Instance.GetSunflowerTicket(), 0).ToString();
        cdText.gameObject.SetActive(bCountDownOn);
        completeGroup.SetActive(currentProgress >= 10);
        flowerText.text = UserStatusManager.Instance.GetTotalSunflower().ToString();
    }

    void OnEnable()
    {
        StartCoroutine(crSetup());
        CitrusEventManager.instance.AddListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent);
        CitrusEventManager.instance.AddListener<UpdateTicketEvent>(OnUpdateTicketEvent);
		CitrusEventManager.instance.AddListener<RefreshRankGridEvent>(OnRefreshRankGridEvent);
        CitrusEventManager.instance.AddListener<EventWindowCloseEvent>(OnEventWindowCloseEvent);
		// Draws immediately with a fetch allowed. A RefreshRankGridEvent redraws later, for
		// example once the fetch started here has filled the list.
		RefreshRankGrid();
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<RestoreTicketPostCloseEvent>(OnRestoreTicketPostCloseEvent);
        CitrusEventManager.instance.RemoveListener<UpdateTicketEvent>(OnUpdateTicketEvent);
		CitrusEventManager.instance.RemoveListener<RefreshRankGridEvent>(OnRefreshRankGridEvent);
        CitrusEventManager.instance.RemoveListener<EventWindowCloseEvent>(OnEventWindowCloseEvent);
    }

    void OnUpdateTicketEvent(UpdateTicketEvent e)
    {
        ticketText.text = Mathf.Max(UserStatusManager.Instance.GetSunflowerTicket(), 0).ToString();
    }

    void OnRestoreTicketPostCloseEvent(RestoreTicketPostCloseEvent e)
    {
        TryStartSpecialLevel();
    }
    
    IEnumerator crSetup()
    {
        DateTime timeNow = UnbiasedTime.Instance.Now();
        {
            // Seconds until the next midnight. Example: at 13:20:30 this gives 11*3600 - 1200 - 30
            // = 38370, shown as 10h 39m.
            int secondsLeft = (24 - timeNow.Hour) * 3600 - timeNow.Minute * 60 - timeNow.Second;
            cdText.text = string.Format("<color=#6ecb16>Next try in:</color> {0:00}h {1:00}m", secondsLeft / 3600, (secondsLeft % 3600) / 60);
            yield return new WaitForSeconds(1f);
        }

        // Each run updates the text once, waits a second, then starts a fresh run, so the
        // countdown refreshes every second.
        StartCoroutine(crSetup());
    }

    public void OnEnterLevel()
    {
        // With no ticket, the restore view opens. Its RestoreTicketPostCloseEvent calls
        // TryStartSpecialLevel again.
        if (!TryStartSpecialLevel())
        {            
            GameInitLoading.Instance.ShowRestoreTicketView();
        }
    }

    bool TryStartSpecialLevel()
    {
        bool bStart = UserStatusManager.Instance.GetSunflowerTicket() > 0;
        if (bStart)
        {
			// The view is closed before the special level is entered.
			Close();
            GameInitLoading.Instance.EnterSpecialLevel();
        }
        return bStart;
    }

    void OnEventWindowCloseEvent(EventWindowCloseEvent e)
    {
        Close();
    }

	void RefreshRankGrid(bool willFetch = true)
    {
        // An empty list only shows the spinner, optionally starts a fetch, and returns without
        // touching the cells.
        if (NetworkHost.Instance.rankUsers.Count <= 0)
        {
            fetchingCircle.SetActive(true);
			if (willFetch)
			{
				NetworkHost.Instance.StartCoroutine(NetworkHost.Instance.crTryToGetSunFlowerScore());
			}
            return;
        }
        else
        {
            fetchingCircle.SetActive(false);
        }

        // A list older than 10 minutes triggers a refetch, but the current list is still drawn
        // below.
        DateTime comparedTime = NetworkHost.Instance.lastRankTimer.AddMinutes(10);
        if (comparedTime.CompareTo(UnbiasedTime.Instance.Now()) < 0)
        {
			if (willFetch)
			{
				NetworkHost.Instance.StartCoroutine(NetworkHost.Instance.crTryToGetSunFlowerScore());
			}
        }

        int currentIndex = 0;
        // Without a Facebook id, every fetched user is listed in order, then a self cell with -1
        // and a connect cell follow.
        if (!UserStatusManager.Instance.FBIdExsits())
        {
            for (; currentIndex < NetworkHost.Instance.rankUsers.Count; currentIndex++)
            {
                RankUser user = NetworkHost.Instance.rankUsers[currentIndex];
                UIRankCell cell = rankCells[currentIndex].GetComponent<UIRankCell>();
                cell.UpdateCell(currentIndex + 1, user.facebookName, user.sunflowerScore, user.facebookIcon);
            }
            rankCells[currentIndex].GetComponent<UIRankCell>().UpdateSelfCell(-1);
            currentIndex++;
            rankCells[currentIndex].GetComponent<UIRankCell>().UpdateConnectCell();
            currentIndex++;
        }
        else
        {
            string fbId = UserStatusManager.Instance.GetCurrentUserFBId();
            int mySunflower = UserStatusManager.Instance.GetTotalSunflower();
            // The player's own entry is removed from the shared NetworkHost list itself, so the
            // self cell can be placed by the local sunflower total instead.
            NetworkHost.Instance.rankUsers.RemoveAll(u => u.facebookId == fbId);
            bool bAlreadyUpdated = false;
            for (int i = 0; i < NetworkHost.Instance.rankUsers.Count; i++)
            {
                RankUser user = NetworkHost.Instance.rankUsers[i];
                int sunflower = user.sunflowerScore;
                // The self cell goes before the first user with strictly fewer flowers, so ties
                // rank the player lower. Example: mine 50, users 80, 50, 30 gives 80 as 1, 50 as
                // 2, self as 3 and 30 as 4.
                if (mySunflower > sunflower && !bAlreadyUpdated)
                {
                    bAlreadyUpdated = true;
                    rankCells[currentIndex].GetComponent<UIRankCell>().UpdateSelfCell(currentIndex + 1);
                    currentIndex++;
                }
                UIRankCell cell = rankCells[currentIndex].GetComponent<UIRankCell>();
                cell.UpdateCell(currentIndex + 1, user.facebookName, user.sunflowerScore, user.facebookIcon);
                currentIndex++;
            }

            if (!bAlreadyUpdated)
            {
                // When the player was never inserted, the self cell follows the list. It shows the
                // next position if fewer than 10 cells are used, and otherwise the server-side
                // MyRank.
                if (currentIndex < 10)
                {
                    rankCells[currentIndex].GetComponent<UIRankCell>().UpdateSelfCell(currentIndex + 1);
                }
                else
                {
                    rankCells[currentIndex].GetComponent<UIRankCell>().UpdateSelfCell(NetworkHost.Instance.MyRank);
                }
                currentIndex++;
            }    
        }

        // Hides every pooled cell this pass did not write.
        for (; currentIndex < 12; currentIndex++)
        {
            rankCells[currentIndex].SetActive(false);
        }
    }
}
