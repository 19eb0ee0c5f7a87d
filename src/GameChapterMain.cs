using UnityEngine;

/// <summary>
/// The chapter list: each chapter (15 levels) has a hidden level that opens with enough stars and
/// a reward for all of its stars. Both views show the chapter's stars against what they ask for.
/// </summary>
public class GameChapterMain : MonoBehaviour
{
    // Levels in a chapter, and the stars one level can give.
    private const int ChapterLevels = 15;
    private const int LevelStars = 3;

    public Transform root;

    private static GameChapterMain mSelf;
    public static GameChapterMain Instance
    {
        get
        {
            if (mSelf == null)
            {
                mSelf = GameObject.FindObjectOfType<GameChapterMain>();
            }
            return mSelf;
        }
    }

    GameObject _hiddenLevelView;
    GameObject _maxStarsRewardView;

    private GameObject HiddenLevelView
    {
        get
        {
            if (_hiddenLevelView == null)
            {
                _hiddenLevelView = LoadView("UI/Menu/HiddenLevelView");
            }
            return _hiddenLevelView;
        }
    }
    private GameObject MaxStarsRewardView
    {
        get
        {
            if (_maxStarsRewardView == null)
            {
                _maxStarsRewardView = LoadView("UI/Menu/MaxStarsRewardView");
            }
            return _maxStarsRewardView;
        }
    }

    GameObject LoadView(string path)
    {
        GameObject obj = GameAssetManager.LoadGameObject(path, false);
        TransformUtility.SetParent(obj.transform, root, false);
        obj.SetActive(false);
        return obj;
    }

    int GetChapterStars(int id)
    {
        return UserDataManager.Instance.LevelDataSave.GetLevelStarCount(id * ChapterLevels, (id + 1) * ChapterLevels);
    }

    public void ShowHiddenLevelView(int id)
    {
        int needed = GameLevelManager.Instance.GetDeblockingData(id).UnlockLevelStars;
        UIUtility.SetText(HiddenLevelView.transform, UIUtility.GetFractionText(GetChapterStars(id), needed, false, false));
        HiddenLevelView.GetComponent<UIMoveAnimationView>().Show();
    }

    public void ShowMaxStarsRewardView(int id)
    {
        UIUtility.SetText(MaxStarsRewardView.transform, UIUtility.GetFractionText(GetChapterStars(id), ChapterLevels * LevelStars, false, false));
        MaxStarsRewardView.GetComponent<UIMoveAnimationView>().Show();
    }
}
