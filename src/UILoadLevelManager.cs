using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes: to the level scene (GameMain) or back to the start scene (GameInitLoading). With
/// bFade and a SceneFader in the fader layer, the screen is covered first.
/// </summary>
public class UILoadLevelManager
{
    const string LevelScene = "GameMain";
    const string LoadingScene = "GameInitLoading";

    public static void LoadLevle(Transform faderLayer, bool bFade)
    {
        Load(LevelScene, faderLayer, bFade);
    }

    public static void LoadLoading(bool bFade, Transform faderLayer)
    {
        Load(LoadingScene, faderLayer, bFade);
    }

    static void Load(string scene, Transform faderLayer, bool bFade)
    {
        SceneFader fader = faderLayer == null ? null : faderLayer.GetComponentInChildren<SceneFader>(true);
        if (bFade && fader != null)
        {
            fader.FadeIn(() => SceneManager.LoadScene(scene));
        }
        else
        {
            SceneManager.LoadScene(scene);
        }
    }
}
