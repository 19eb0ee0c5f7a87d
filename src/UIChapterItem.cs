using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIChapterItem : MonoBehaviourEx 
{
    public int id;

    public Image image;
	public Image hiddenLevelImg;
    public Transform hiddenStarsNum;
    public Transform nowStarsNum;
	
    public Button EnterHiddenLevelBtn;
    public Button MaxStarsRewardBtn;

    // Use this for initialization
    void Start()
    {
        var deblocking = GameLevelManager.Instance.GetDeblockingData(id);

        // Each chapter spans 15 levels: chapter 2 counts the stars of levels 31 up to 45.
        int stars = UserDataManager.Instance.LevelDataSave.GetLevelStarCount(id * 15, (id + 1) * 15);

        UIUtility.SetText(nowStarsNum, stars);

        UIUtility.SetText(hiddenStarsNum, UIUtility.GetFractionText(stars, deblocking.UnlockLevelStars, false, false));
       
    }

    // Update is called once per frame
    void Update()
    {
		
    }

    public void OnMaxStarsReward()
    {
        GameChapterMain.Instance.ShowMaxStarsRewardView(id);
    }

    public void OnEnterHiddenLevel()
    {
        GameChapterMain.Instance.ShowHiddenLevelView(id);
    }

  
}
