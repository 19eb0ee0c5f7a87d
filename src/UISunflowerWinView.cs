/*
 * Result screen for a won sunflower level. Setup logs the game, stores the new progress and
 * sunflower total, grants the reward of every level crossed, and uploads user data. PostShow then
 * runs crRewardAnimation. It fills the progress bar toward each crossed threshold in turn, replays
 * the reward group, and calls SetReward for the next level, so dataEvent and lastThreshold follow
 * the animation. Buttons stay disabled until the animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UISunflowerWinView : UIMoveAnimationView
{
	int previousRewardLevel;
	int currentRewardLevel;
	int levelNumber;
	int previousFlowerCount;
	int currentFlowerCount;
	int lastThreshold;
	GameDataEvent dataEvent;

	public List<Image> rewardImages;
	public Text levelText;
	public Text rewardText;
	public Text progressText;
	public Image progressBar;
    public Image rewardImage;
    public Text rewardNumber;
	public List<Sprite> rewardSprites;


	public GameObject rewardBG;
	public GameObject rewardCountBG;
    public GameObject rewardGroup;


	void Start()
	{

	}

	void Update()
	{

	}
    
	public void Setup()
	{
		rewardGroup.SetActive(false);
        BIUtility.Instance.CompleteGame(GameMain.Instance.Level.GameScore, GameMain.Instance.Level.GetStarsNum(), GameMain.Instance.nPlusFiveCount, GameMain.Instance.nHammerUseCount, GameMain.Instance.Level.PlayerRoundCounter, GameMain.Instance.fTotalIAP, GameMain.Instance.fTotalCoinCost, false);
		GameSoundManager.Instance.Play(GameSoundManager.Instance.christmasWin, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

		previousRewardLevel = GameEventManager.Instance.GetCurrentRewardLevel();
		previousFlowerCount = UserStatusManager.Instance.GetTotalSunflower();
		// The level's GameScore is added on top of the stored total.
		currentFlowerCount = previousFlowerCount + GameMain.Instance.Level.GameScore;

		levelNumber = GameMain.Instance.Level.Id - GameUtility.SunflowerLevelOffset;
		UserStatusManager.Instance.SetSunflowerProgress(levelNumber);
		UserStatusManager.Instance.SetTotalSunflower(currentFlowerCount);
		
		// previousRewardLevel is read before the new total is stored and this one after. The loop
		// below grants each level from the first up to but not including the second.
		currentRewardLevel = GameEventManager.Instance.GetCurrentRewardLevel();
		levelText.text = "LEVEL "+ levelNumber;

		SetReward(previousRewardLevel);
		
		progressText.text = previousFlowerCount.ToString() + "/" + dataEvent.Flower.ToString();
		progressBar.fillAmount = Mathf.Min( (previousFlowerCount - lastThreshold) / (float)(dataEvent.Flower - lastThreshold), 1 );

		for (int i = previousRewardLevel; i < currentRewardLevel; i++)
		{
            // Levels past the reward table are skipped, so crossing the last reward grants nothing
            // more.
            if (i >= GameEventManager.Instance.GetTotalRewardCount())
            {
                continue;
            }
			GameDataEvent rewardEvent = GameEventManager.Instance.GetEventData(i);
			if (rewardEvent.Reward[0] != 1001)
			{
				UserItemManager.Instance.AddItem(rewardEvent.Reward[0], rewardEvent.Count[0]);
			}
			else
			{
				// Reward id 1001 is not added as an item. Its count is multiplied by 60 and passed
				// to AddUnlimited.
				UserStatusManager.Instance.AddUnlimited(rewardEvent.Count[0] * 60);
			}
		}

        NetworkHost.Instance.UploadAllUserData(false);
	}

	public void OnPressNext()
	{
		BIUtility.Instance.StartGame(1);
		GameMain.Instance.ShowGlobalMask(true);
		Close();

		// Quits 0.4 seconds after closing, behind the global mask.
		UnityTimer.Start(GameMain.Instance, 0.4f, 
		delegate()
		{
			GameMain.Instance.Quit(true);
		});
	}

	public void SetReward(int rewardLevel)
	{
		dataEvent = GameEventManager.Instance.GetEventData(rewardLevel);
		int rewardId = dataEvent.Reward[0];
		int rewardCount = dataEvent.Count[0];

		int rewardIndex = UserItemManager.ChangeRewardIdToIndex(rewardId);
        if (rewardLevel >= GameEventManager.Instance.GetTotalRewardCount())
        {
            rewardIndex = 4;
        }

		for (int i = 0; i < 4; i++)
		{
			rewardImages[i].gameObject.SetActive(i == rewardIndex);
		}

		if (rewardIndex == 3)
		{
			rewardText.text = rewardCount.ToString() + "h";
		}
		else if (rewardIndex < 3 )
		{
			rewardText.text = "x"+rewardCount;
		}
		else
		{
			rewardText.text = string.Empty;
		}

        // rewardNumber mirrors the text just chosen, including the empty text for index 4.
        rewardNumber.text = rewardText.text;

		if (rewardLevel > 0)
		{
			lastThreshold = GameEventManager.Instance.GetEventData(rewardLevel-1).Flower;
		}

        if (rewardIndex < 4)
        {
            // The sprite is only set for indices 0 to 3, so at index 4 it keeps whatever it showed
            // last.
            rewardImage.sprite = rewardSprites[rewardIndex];
        }
        rewardBG.SetActive(rewardIndex < 4);
		rewardCountBG.SetActive(rewardIndex < 4);
	}

	public override void PostShow()
	{
		base.PostShow();
		StartCoroutine(crRewardAnimation());
	}

	IEnumerator crRewardAnimation()
	{
		ToggleButtonActive(false);
		int current = previousRewardLevel;

		if (current == currentRewardLevel)
		{
			// Same level: one fill from the old count to the new one.
			yield return StartCoroutine(crIncreaseScores(previousFlowerCount, currentFlowerCount, lastThreshold, dataEvent.Flower));
		}
		else
		{
			yield return StartCoroutine(crIncreaseScores(previousFlowerCount, dataEvent.Flower, lastThreshold, dataEvent.Flower));
			
			// Switching the group off and on restarts its activation each time a reward is
			// reached.
			rewardGroup.SetActive(false);
            rewardGroup.SetActive(true);
			
			yield return new WaitForSeconds(4f);
			current++;
			SetReward(current);

			while (current < currentRewardLevel)
			{
				// Each middle level fills from its own threshold to its target.
				yield return StartCoroutine(crIncreaseScores(lastThreshold, dataEvent.Flower, lastThreshold, dataEvent.Flower));

				rewardGroup.SetActive(false);
				rewardGroup.SetActive(true);

				yield return new WaitForSeconds(4f);
				current++;
				SetReward(current);
			}

			yield return StartCoroutine(crIncreaseScores(lastThreshold, currentFlowerCount, lastThreshold, dataEvent.Flower));
		}
		
		ToggleButtonActive(true);
	}

	IEnumerator crIncreaseScores(int fromScore, int toScore, int startPoint, int endPoint)
	{
		// Steps through about 100 frames. Example: from 0 to 250 the step is 3, and the last value
		// 252 is clamped to 250 before the loop exits at 253; equal values still draw one frame.
		int speed = (toScore - fromScore) / 100 + 1;
		for (int i = fromScore; i < toScore + speed; i += speed)
		{
			if (i > toScore)
			{
				i = toScore;
			}
			progressText.text = i.ToString() + "/" + endPoint.ToString();
			progressBar.fillAmount = Mathf.Min((i - startPoint) / (float)(endPoint - startPoint), 1);

			yield return null;
		}
		yield return null;
	}
}
