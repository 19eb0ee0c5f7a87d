using WelnetoFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIValueScrollBar : MonoBehaviour
{
    public enum TextType
    {
        None,
        Percent,
        Fraction,
    }

    private Scrollbar mScrollBar;

    /// <summary>
    /// Lazily cached; the Unity null check also refetches when the component was destroyed.
    /// </summary>
    public Scrollbar scrollBar
    {
        get
        {
            if (!mScrollBar)
            {
                mScrollBar = this.gameObject.GetComponent<Scrollbar>();
            }
            return mScrollBar;
        }
    }

    public Transform text;

    // Use this for initialization
    void Start()
    {
        // Without a Scrollbar the object turns itself off so later Set calls have nothing to act
        // on.
        if (!scrollBar)
        {
            GameDebug.LogError("Can't find UIScrollBar! " + name);
            this.gameObject.SetActive(false);
        }
    }

    public void Set(double current, double total, TextType type = TextType.None)
    {
        // Fill is current / total; for 3 of 4 the size is 0.75. A total of 0 gives infinity or NaN, not
        // an exception.
        float size = (float)(current / total);
        scrollBar.size = size;

        switch (type)
        {
            case TextType.Percent:
                UIUtility.SetText(text, UIUtility.GetPercentText(size));
                break;
            case TextType.Fraction:
                // Fraction text truncates both values to int, so 2.9 of 5 shows as 2/5.
                UIUtility.SetText(text, UIUtility.GetFractionText((int)current, (int)total));
                break;
            case TextType.None:
                // None clears the label instead of leaving the old text.
                UIUtility.SetText(text, (string)null);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
