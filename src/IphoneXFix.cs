/*
 * Once, in Awake, adjusts a CanvasScaler on screens narrower than 1080:1920 so that its reference
 * resolution takes the screen's own aspect.
 */
using UnityEngine;
using UnityEngine.UI;

public class IphoneXFix : MonoBehaviour
{
    private CanvasScaler scaler;

    void Awake()
    {
        scaler = GetComponent<CanvasScaler>();
        if (scaler == null)
            return;

        // Compares aspect ratios by cross-multiplying instead of dividing. When the scaler matches
        // mostly by height, width stays 1080 and height follows the screen: a 1125x2436 screen
        // gives about 2338.6.
        bool isIphoneX = (Screen.width * 1920 < Screen.height * 1080);
        if (isIphoneX && scaler.matchWidthOrHeight > 0.9f)
        {
            scaler.referenceResolution = new Vector2(1080f, 1080f * Screen.height / Screen.width);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
