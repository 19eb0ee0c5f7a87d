/*
 * Keeps this object's Image or RawImage in step with the current theme, refreshing on enable and
 * on every theme update event. The listener lives from Awake to OnDestroy, so it also runs while
 * the object is disabled. The Classic theme uses the default asset. Other themes load spriteName
 * from "theme/" plus the lowercased theme name, with an optional fallback to the default. When
 * nothing is found the image is hidden by a clear color. For Image targets, a special level with
 * bUseSpecial set takes precedence over the theme.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIBundleImage : MonoBehaviour
{
    public Sprite paddingSprite;//主题图片找不到替换图用默认
    public Sprite defaultSprite;//经典主题的图片
    public string spriteName;
    public bool bNativeSize;
    /// <summary>
    /// Lets a theme that lacks the asset fall back to the default sprite or texture.
    /// </summary>
    public bool bTryUseDefault;

    /// <summary>
    /// When set, all work goes to UpdateRawImage, and the special-level and padding settings are
    /// unused.
    /// </summary>
    public bool bIsRawImage;
    private Image image;
    public Texture defaultTexture;
    private RawImage rawImage;
    public bool bUseSpecial;
    public Sprite specialSprite;
    void Awake()
    {
        CitrusEventManager.instance.AddListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
    }
    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
    }
    void Update()
    {

    }
    void OnEnable()
    {
        UpdateImage();
    }
    void OnThemeUpdateEvent(ThemeUpdateEvent e)
    {
        UpdateImage();
    }
    void UpdateImage()
    {
        if (bIsRawImage)
        {
            UpdateRawImage();
            return;
        }
        if (image == null)
            image = GetComponent<Image>();
        // The special-level branch returns before any theme lookup and never calls SetNativeSize.
        if (bUseSpecial && GameLevelManager.Instance.IsSpecialLevel)
        {
            if (specialSprite == null)
            {
                image.color = Color.clear;//隐藏掉
                if (paddingSprite != null) //如果有占位图就是占位
                    image.sprite = paddingSprite;
            }
            else
            {
                image.color = Color.white;
                image.sprite = specialSprite;
            }
            return;
        }
        string theme = UserStatusManager.Instance.GetCurrentThemeType();
        Sprite sprite = null;
        if (theme == "Classic")
        {
            if (defaultSprite != null)
                sprite = defaultSprite;
        }
        else
        {
            // A non-classic theme becomes a lowercase folder: a theme Foo loads spriteName from
            // "theme/foo".
            string dir = theme.ToLower();
            Sprite theSprite = Singleton<GameAssetManager>.Instance.LoadTheme<Sprite>("theme/" + dir, spriteName);
            if (theSprite != null)
                sprite = theSprite;
        }
        if (bTryUseDefault && sprite == null && defaultSprite != null)
            sprite = defaultSprite;
        if (sprite == null)
        {
            // Hiding uses a clear color rather than deactivation, so the object keeps its place in
            // the layout.
            image.color = Color.clear;//隐藏掉
            if (paddingSprite != null) //如果有占位图就是占位
                image.sprite = paddingSprite;
        }
        else
        {
            image.color = Color.white;
            image.sprite = sprite;
            if (bNativeSize)
                image.SetNativeSize();
        }
    }
    void UpdateRawImage()
    {
        if (rawImage == null)
            rawImage = GetComponent<RawImage>();
        string theme = UserStatusManager.Instance.GetCurrentThemeType();
        Texture texture = null;
        if (theme == "Classic")
        {
            if (defaultTexture != null)
                texture = defaultTexture;
        }
        else
        {
            string dir = theme.ToLower();
            Texture theTexture = Singleton<GameAssetManager>.Instance.LoadTheme<Texture>("theme/" + dir, spriteName);
            if (theTexture != null)
                texture = theTexture;
        }
        if (bTryUseDefault && texture == null && defaultTexture != null)
            texture = defaultTexture;
        // The raw path has no padding texture, so the previous texture stays assigned but
        // invisible.
        if (texture == null)
        {
            rawImage.color = Color.clear;//隐藏掉
        }
        else
        {
            rawImage.color = Color.white;
            rawImage.texture = texture;
            if (bNativeSize)
                rawImage.SetNativeSize();
        }
    }

}
