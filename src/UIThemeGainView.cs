/*
 * Popup that announces a newly gained theme. SetUpWithThemeName fills in the theme's shown name,
 * loads the "_gain" sprite variant and plays the gain sound. On the puzzle main scene, closing the
 * popup starts the loading screen instead of a plain close.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;


public class UIThemeGainView : UIMoveAnimationView
{
  
    public Image themeImage;
    public Text themeText;
    // Use this for initialization
    void Start ()
    {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void SetUpWithThemeName(string themeName)
    {
        GameTheme theTheme = Singleton<NetworkHost>.Instance.GameThemeArray.Find(th => (th.ThemeName == themeName));
        // When no theme matches the name, the text is left unchanged, but the sprite is still
        // loaded and the sound still plays.
        if(theTheme != null)
        {
            string shownName = theTheme.ShownName;
            themeText.text = "THE <color=#FCFF10FF>" + shownName.ToUpper() + " THEME</color> IS IN YOUR COLLECTION NOW!";
        }
        themeImage.sprite = Singleton<GameAssetManager>.Instance.LoadAsset<Sprite>("assets/abbundlesource/themecontroller/" + themeName.ToLower() + "_gain", false);
        themeImage.SetNativeSize();
        Singleton<GameSoundManager>.Instance.Play(Singleton<GameSoundManager>.Instance.themeGain);
    }

    public override void Close()
    {
        if(UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
        {
            // The buttons are disabled so the popup cannot be used while the loading screen
            // starts.
            ToggleButtonActive(false);
            UILoadLevelManager.LoadLoading(true, GameMain.Instance.FaderLayer);
        }
        else
        {
            base.Close();
        }
        
    }
}
