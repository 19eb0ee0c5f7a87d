using System.IO;
using GameDataEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    // Starts the engine on the save folder with the shipped game data loaded from its local bundle.
    static void StartOn(string save)
    {
        GameFixture.Restart(save);
        AssetBundle bundle = new WWW(Path.Combine(Path.Combine(Application.streamingAssetsPath, "AssetBundles"), "gamedata")).assetBundle;
        Assert.True(GDEDataManager.Init(bundle.LoadAsset<TextAsset>("gde_data"), false));
    }

    [Fact]
    public void LevelOnesTutorialEndsOnlyOnTheInputsItWaitsForAndNeverStartsAgain()
    {
        string save = GameFixture.Start();
        StartOn(save);
        GameObject board = new GameObject("NodeMoveRoot");

        Assert.False(GameTutorialMain.Instance.CheckTutorialToggleEnterLevel(2));
        Assert.True(GameTutorialMain.Instance.CheckTutorialToggleEnterLevel(1));
        Assert.True(GameTutorialManager.Instance.RunTutorial);
        Text text = Object.FindObjectOfType<UITutorialBox>().normalText;
        Assert.Contains("same colour", text.text);
        Assert.True(board.GetComponent<Canvas>().overrideSorting);

        // The first step waits for a pop: other buttons and a tap on the mask leave it showing.
        GameTutorialMain.Instance.CheckIsTutorialBtn((int)EntryGamePlay.Btn.SETTING);
        EngineLoop.Click(EngineLoop.Find("Mask"));
        Assert.Contains("same colour", text.text);

        GameTutorialMain.Instance.CheckIsTutorialBtn((int)EntryGamePlay.Btn.POP_NODE);
        Assert.Contains("Tap to go on", text.text);
        Assert.False(board.GetComponent<Canvas>().overrideSorting);

        // The second step waits for a tap on the mask, which ends the tutorial.
        EngineLoop.Click(EngineLoop.Find("Mask"));
        Assert.Null(EngineLoop.LastError);
        Assert.False(GameTutorialManager.Instance.RunTutorial);
        Assert.False(text.gameObject.activeInHierarchy);

        StartOn(save);
        Assert.False(GameTutorialMain.Instance.CheckTutorialToggleEnterLevel(1));
        Assert.False(GameTutorialManager.Instance.RunTutorial);
    }
}
