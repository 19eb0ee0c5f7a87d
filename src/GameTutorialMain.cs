using System.Collections;
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the tutorials of the game data. A tutorial is the list of steps the data gives for one
/// level and one moment: entering the level, entering it with boosters, or winning it. Each step
/// shows its text in the tutorial box over the mask, lifts its target object above the mask, and
/// ends when the input it waits for arrives: a button id (CheckIsTutorialBtn) or a delayed event id
/// (CheckIsDeleyDone). A finished tutorial is kept in PlayerPrefs and never starts again. The box,
/// mask and arrow live under this object, which stays across scenes.
/// </summary>
public class GameTutorialMain : Singleton<GameTutorialMain>
{
    /// <summary>
    /// Delayed event id given when a puzzle turn starts.
    /// </summary>
    public const int ON_PUZZLE_START = 1;

    // The moments a tutorial starts at: the "type" of its steps in the data.
    const int TYPE_ENTER_LEVEL = 0;
    const int TYPE_BOOSTER = 1;
    const int TYPE_FINISH_LEVEL = 2;

    // Sorting order that draws a step's target above the mask.
    const int TARGET_SORTING_ORDER = 1100;

    UITutorialBox mBox;
    UITutorialMask mMask;
    UITutorialDownArrow mArrow;

    /// <summary>
    /// The running tutorial's steps, or null when none runs.
    /// </summary>
    List<GameDataTutorial.TutorialStep> mSteps;
    int mStepIndex;
    string mDoneKey;
    /// <summary>
    /// The level scene the running tutorial belongs to.
    /// </summary>
    GameMain mLevel;

    Coroutine mTyping;
    List<Canvas> mOverrideCanvases = new List<Canvas>();

    void Awake()
    {
        GameObject view = (GameObject)Instantiate(Resources.Load("UI/Tutorial/TutorialView"));
        view.transform.SetParent(transform, false);
        mBox = view.GetComponentInChildren<UITutorialBox>(true);
        mMask = view.GetComponentInChildren<UITutorialMask>(true);
        mArrow = view.GetComponentInChildren<UITutorialDownArrow>(true);
        HideAllComponents();
    }

    /// <summary>
    /// A tutorial whose level scene has been left ends there without being kept as done, so it
    /// starts again the next time its level is entered.
    /// </summary>
    void Update()
    {
        if (mSteps != null && mLevel == null)
        {
            EndTutorial();
        }
    }

    /// <summary>
    /// Starts the level's tutorial for entering it; true if one started.
    /// </summary>
    public bool CheckTutorialToggleEnterLevel(int levelId)
    {
        return StartTutorial(levelId, TYPE_ENTER_LEVEL);
    }

    /// <summary>
    /// Starts the level's tutorial for entering it with boosters.
    /// </summary>
    public void CheckTutorialBooster(int levelId)
    {
        StartTutorial(levelId, TYPE_BOOSTER);
    }

    /// <summary>
    /// Starts the level's tutorial for winning it.
    /// </summary>
    public void CheckTutorialToggleFinishLevel(int levelId)
    {
        StartTutorial(levelId, TYPE_FINISH_LEVEL);
    }

    /// <summary>
    /// A button was pressed; the running step ends if it waits for this button id.
    /// </summary>
    public void CheckIsTutorialBtn(int btn)
    {
        if (mSteps != null && mSteps[mStepIndex].Button == btn)
        {
            NextStep();
        }
    }

    /// <summary>
    /// A delayed event happened; the running step ends if it waits for this event id.
    /// </summary>
    public void CheckIsDeleyDone(int id)
    {
        if (mSteps != null && mSteps[mStepIndex].Delay == id)
        {
            NextStep();
        }
    }

    /// <summary>
    /// Types the box's text one letter a frame once the box has come in, then tells the arrow the
    /// text has ended.
    /// </summary>
    public void StartType()
    {
        StopTyping();
        mTyping = StartCoroutine(crType(mBox.normalText));
    }

    public void HideAllComponents()
    {
        StopTyping();
        mBox.gameObject.SetActive(false);
        mMask.gameObject.SetActive(false);
        mArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Puts every object lifted above the mask back to its own sorting.
    /// </summary>
    public void RemoveAllOveride()
    {
        foreach (Canvas canvas in mOverrideCanvases)
        {
            // A target of a scene that has been left is gone with it.
            if (canvas != null)
            {
                canvas.overrideSorting = false;
            }
        }
        mOverrideCanvases.Clear();
    }

    bool StartTutorial(int levelId, int type)
    {
        string doneKey = "TutorialDone_" + levelId + "_" + type;
        List<GameDataTutorial.TutorialStep> steps = GameTutorialManager.Instance.GetTutorial(levelId, type);
        if (steps == null || PlayerPrefs.GetInt(doneKey, 0) == 1)
        {
            return false;
        }
        mSteps = steps;
        mStepIndex = 0;
        mDoneKey = doneKey;
        mLevel = GameMain.Instance;
        GameTutorialManager.Instance.RunTutorial = true;
        ShowStep();
        return true;
    }

    void ShowStep()
    {
        GameDataTutorial.TutorialStep step = mSteps[mStepIndex];
        RemoveAllOveride();
        if (!string.IsNullOrEmpty(step.Target))
        {
            LiftAboveMask(GameObject.Find(step.Target));
        }
        StopTyping();
        mMask.gameObject.SetActive(true);
        mMask.ShowMask(true);
        mBox.gameObject.SetActive(true);
        // Mode 2 shows the second text box, for steps that have an extra text.
        mBox.SetMode(string.IsNullOrEmpty(step.ExtraText) ? 1 : 2);
        mBox.UpdateText(step);
        mBox.ShowBox(true);
        mArrow.gameObject.SetActive(true);
        WelnetoFramework.WelnetoEventManager.instance.Raise(new TutorialShowEvent());
    }

    /// <summary>
    /// Shows the next step, or ends the tutorial after the last one and keeps it as done.
    /// </summary>
    void NextStep()
    {
        mStepIndex++;
        if (mStepIndex < mSteps.Count)
        {
            ShowStep();
            return;
        }
        PlayerPrefs.SetInt(mDoneKey, 1);
        EndTutorial();
    }

    void EndTutorial()
    {
        mSteps = null;
        GameTutorialManager.Instance.RunTutorial = false;
        RemoveAllOveride();
        HideAllComponents();
    }

    /// <summary>
    /// Draws the target on its own canvas above the mask, with a raycaster so it still takes taps.
    /// </summary>
    void LiftAboveMask(GameObject target)
    {
        Canvas canvas = target.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = target.AddComponent<Canvas>();
        }
        if (target.GetComponent<GraphicRaycaster>() == null)
        {
            target.AddComponent<GraphicRaycaster>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = TARGET_SORTING_ORDER;
        mOverrideCanvases.Add(canvas);
    }

    IEnumerator crType(Text text)
    {
        string full = text.text;
        for (int i = 1; i <= full.Length; i++)
        {
            text.text = full.Substring(0, i);
            yield return null;
        }
        mTyping = null;
        WelnetoFramework.WelnetoEventManager.instance.Raise(new TutorialTextEndEvent());
    }

    void StopTyping()
    {
        if (mTyping != null)
        {
            StopCoroutine(mTyping);
            mTyping = null;
        }
    }
}
