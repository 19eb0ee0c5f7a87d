/*
 * Tutorial speech box controlled through an Animator. ShowBox sets "bShow", SetLocation sets
 * "nAnimationMode" and CharAnimation fires "bChar". The mode set with SetMode decides what
 * UpdateImage and UpdateText fill: mode 1 uses the head portrait and one text, and mode 2 uses the
 * large image and two texts. SetMode therefore has to be called before those two methods.
 * OnFinish, OnCompleteShow and NextButtonPressed pass progress back to GameTutorialMain.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UITutorialBox : MonoBehaviour
{

	public Image headImage;
    public Image image;

	public List<Sprite>  headList;
    public List<Sprite> imageList;

    /// <summary>
    /// Shared by both modes: it is indexed by faceIndex in mode 1 and by imageIndex in mode 2.
    /// </summary>
    public List<Vector2> positionList;

    public Text normalText;
    public Text extraText;

	/// <summary>
	/// Set only by ShowBox(true) and cleared only by OnFinish; ShowBox(false) leaves it true.
	/// </summary>
	bool isShow;
    Animator anim;

    int nBoxMode = 1;       // 1->normal; 2->extra
    // Use this for initialization
    void Start () {
        // ShowBox skips the Animator until this cache is filled, and CharAnimation reads it
        // without a check.
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowBox(bool bShow)
    { 
        if (anim != null)
        {
            anim.SetBool("bShow", bShow);
        }

        if (bShow)
        {
            isShow = true;
        }
    }

    public void SetLocation(int nAnimationMode)
    {
        // It fetches its own Animator, so it also works before Start has run.
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetInteger("nAnimationMode", nAnimationMode);
        }
    }

    /// <summary>
    /// The indices are 1-based: faceIndex 1 selects headList[0] and positionList[0].
    /// </summary>
    public void UpdateImage(int faceIndex, int imageIndex)
    { 
        if(nBoxMode == 1)
        {
            if (headImage != null)
            {
                headImage.GetComponent<RectTransform>().anchoredPosition = positionList[faceIndex - 1];
                headImage.sprite = headList[faceIndex - 1];
                headImage.SetNativeSize();
            }
        }
        else
        {
            image.sprite = imageList[imageIndex - 1];
            image.GetComponent<RectTransform>().anchoredPosition = positionList[imageIndex - 1];
            image.SetNativeSize();
        }

    }

    public void UpdateText(GameDataTutorial.TutorialStep data)
    {
        RectTransform normalRect = normalText.GetComponent<RectTransform>();
        RectTransform extraRect = null;
        if (nBoxMode == 2)
        {
            extraRect = extraText.GetComponent<RectTransform>();
        }
        if (!GameUtility.NeedUsingDefaultFont())
        {
            normalText.text = data.GetLocalizedText();

            if (nBoxMode == 2)
            {
                // In English (United States) the scale is 1; in every other language it is 0.84,
                // which gives a width of 925 / 0.84 ≈ 1101.2 and a local scale of 0.95 × 0.84 =
                // 0.798. Either way the box stays 925 × 0.95 ≈ 878.75 wide on screen, while the
                // text in other languages is drawn smaller.
                float scale = I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)" ? 1f : 0.84f;
                extraText.rectTransform.sizeDelta = new Vector2(925f / scale, 195f);
                normalText.rectTransform.sizeDelta = new Vector2(925f / scale, 195f);
                extraText.transform.localScale = Vector3.one * 0.95f * scale;
                normalText.transform.localScale = Vector3.one * 0.95f * scale;
                extraText.text = data.GetLocalizedExtraText();
                normalRect.localPosition = new Vector3(1,494,0);
                extraRect.localPosition = new Vector3(-1, -128, 0);
            }
            else
            {
                normalRect.localPosition = new Vector3(115, -127, 0);
            }
        }
        else
        {
            // When the default font is needed, both texts switch to Unity's built-in Arial at a
            // fixed size and color and get their own positions.
            normalText.font = Resources.GetBuiltinResource(typeof(Font),"Arial.ttf") as Font;
            normalText.fontSize = 70;
            normalText.lineSpacing = 1;
            normalText.color = new Color(0.545f, 0.373f, 0.396f);
            normalText.text = data.GetLocalizedText();

            if (nBoxMode == 2)
            {
                extraText.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                extraText.fontSize = 70;
                extraText.lineSpacing = 1;
                extraText.color = new Color(0.545f, 0.373f, 0.396f);
                extraText.text = data.GetLocalizedExtraText();
                normalRect.localPosition = new Vector3(1, 450, 0);
                extraRect.localPosition = new Vector3(-1, -162, 0);
            }
            else
            {
                normalRect.localPosition = new Vector3(115, -201, 0);
            }
        }
    }

    public void SetMode(int mode)
    {
        nBoxMode = mode;
    }

    public void OnFinish()
    {
        isShow = false;
        // When the tutorial is no longer running, all tutorial components are hidden after the box
        // finishes.
        GameTutorialMain.Instance.CheckIsDeleyDone(2);

        if (!GameTutorialManager.Instance.RunTutorial)
        {
            GameTutorialMain.Instance.HideAllComponents();
        }
   
    }

    public void NextButtonPressed()
    {
        GameTutorialMain.Instance.CheckIsTutorialBtn(1);
    }

    public void OnCompleteShow()
    {
        GameTutorialMain.Instance.StartType();
    }

    public bool IsTutorialShow()
    {
        return isShow;
    }

    public void CharAnimation()
    {
        anim.SetTrigger("bChar");
    }



}
