/*
 * In-level HUD that adapts its layout once in Awake to tall screens and to a banner. It shakes the
 * hammer item when moves run low, and it shows or hides its parts in answer to
 * PuzzleOverlayShowEvent by setting Animator bools. Its buttons forward to GameMain for reset,
 * quit, pause and the fail view.
 */
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIPuzzleHub : MonoBehaviour
{
    public GameObject puzzleBottom;
    public List<RectTransform> locators;
    public List<RectTransform> coLocators;
    public RectTransform CharLocator;
    public GameObject Character;
    public GameObject pauseButton;
    public GameObject puzzleCounter;

    [SerializeField]
    private GameObject Tube;

    [SerializeField]
    private Animator HammerAnimator;

    private PuzzleItemItem Hammer;

    public Text LevelNumber;

    [SerializeField]
    private GameObject ScoreSlot;
    public RectTransform topBG;
    public List<RectTransform> topParts;
    public List<RectTransform> fullMoveParts;
    public List<RectTransform> partMoveParts;
    public List<RectTransform> scaleParts;
    public GameObject sun;
    private Animator mAnimator;

    private void Awake()
    {
        float offset = 0;
        // When height divided by width is above 2.1 (2340 by 1080 gives about 2.17), the top
        // background grows by 100 units and every top part moves down by the same amount.
        if((float)Screen.height / Screen.width > 2.1f)
        {
            offset = 100;
            topBG.sizeDelta = new Vector2(topBG.sizeDelta.x, topBG.sizeDelta.y + offset);
            for (int i = 0; i < topParts.Count; i++)
            {
                topParts[i].anchoredPosition = new Vector2(topParts[i].anchoredPosition.x, topParts[i].anchoredPosition.y - offset);
            }
        }

        float height = 0;
		// With a banner, height -60 shrinks the top background by 60, raises fullMoveParts by 60
		// and partMoveParts by 30, scales scaleParts to 0.9 and sets the first three to fixed
		// positions, so scaleParts needs at least three entries. Index 2 subtracts the tall-screen
		// offset so both adjustments combine.
		if (GameLevelManager.Instance.HaveBanner)
		{
			height = -60;
			topBG.sizeDelta = new Vector2(topBG.sizeDelta.x, topBG.sizeDelta.y + height);
            for (int i=0; i < fullMoveParts.Count; i++)
            {
                fullMoveParts[i].anchoredPosition = new Vector2(fullMoveParts[i].anchoredPosition.x, fullMoveParts[i].anchoredPosition.y - height);
            }

            for (int i = 0; i < partMoveParts.Count; i++)
            {
                partMoveParts[i].anchoredPosition = new Vector2(partMoveParts[i].anchoredPosition.x, partMoveParts[i].anchoredPosition.y - height * 0.5f);
            }

            for (int i = 0; i < scaleParts.Count; i++)
            {
                scaleParts[i].localScale = Vector3.one * 0.9f;
            }
            scaleParts[0].anchoredPosition = new Vector2(-292.5f, 127.1f);
            scaleParts[1].anchoredPosition = new Vector2(-289.1f, -21.7f);
            scaleParts[2].anchoredPosition = new Vector2(8.6f, -34.6f - offset);
            HammerAnimator.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 217.5f);
        }

        mAnimator = GetComponent<Animator>();

		Hammer = HammerAnimator.GetComponentInChildren<PuzzleItemItem>();

		sun.SetActive(GameLevelManager.Instance.IsSpecialLevel);
		ScoreSlot.SetActive(true);
    }

	private void OnEnable()
	{
		CitrusEventManager.instance.AddListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
	}

	private void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<PuzzleOverlayShowEvent>(OnPuzzleEndEvent);
	}



	private void Update()
    {
		if (HammerAnimator != null && GameMain.Instance.Level != null)
		{
			// The hammer shakes only while the game is running, 5 or fewer moves are left, and the
			// hammer can be used.
			HammerAnimator.SetBool("IsDither", GameMain.Instance.State == GameMain.GameState.Running && GameMain.Instance.Level.GetLimitCounter(GameMain.LimitType.Move) <= 5 && Hammer.bCanUse);
		}
    }

	/// <summary>
	/// Show clears all three bools. A hide sets just one bool, in priority order: both flags give
	/// HideAll, else HideTop, else HideBottom. HideGrid is not read, a hide never clears the other
	/// bools, and a default event hides all.
	/// </summary>
	private void OnPuzzleEndEvent(PuzzleOverlayShowEvent e)
	{
		if (e.Show)
		{
			mAnimator.SetBool("HideAll", false);
			mAnimator.SetBool("HideBottom", false);
			mAnimator.SetBool("HideTop", false);
		}
		else if (e.HideBottom && e.HideTop)
		{
			mAnimator.SetBool("HideAll", true);
		}
		else if (e.HideTop)
		{
			mAnimator.SetBool("HideTop", true);
		}
		else if (e.HideBottom)
		{
			mAnimator.SetBool("HideBottom", true);
		}
	}

    public void ResetGame()
    {
        GameMain.Instance.ResetGame();
    }

    public void NextLevle()
    {

    }

    public void QuitLevel()
    {
        GameMain.Instance.Quit(true);
    }

    public void ShowPauseView()
    {
		// Ignored when GameMain reports that the player cannot pause now.
		if(!GameMain.Instance.CanPlayerPause())
			return;
        GameMain.Instance.ShowPauseView(true);
    }

    public void ShowBottomView(bool b)
    {
        puzzleBottom.SetActive(b);
    }
    public void BottomHideFinish()
    {
        GameMain.Instance.ShowGameFail();
    }

}
