using WelnetoFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIVersionView : UIMoveAnimationView
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadThemeView()
    {
        // Closes first, then opens the theme view only in the starting scene.
        Close();

        if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameStarting)
        {
            GameInitLoading.Instance.ShowThemeView();
        }
    }
}
