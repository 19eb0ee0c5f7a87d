/*
 * Floating popup text. ShowPopupText acts only on the score type: it prefixes "+", reparents the
 * text under the given layer, floats it upward and unloads it through GameMain after 0.9 seconds.
 */
using UnityEngine;
using CitrusFramework;
using DG.Tweening;


public class PuzzlePopupText : MonoBehaviourEx {

    public enum PopupType
    {
        None,

        PT_Score,           //仅仅显示分数，无动画，无背景
        PT_Text,            //单纯用于显示一些提示信息
    }

    void Awake()
    {

    }

    /// <summary> 显示飘落字体效果 </summary>
    /// <param name="s">字符串</param>
    /// <param name="position">飘字的起始点位置</param>
    /// <param name="layer">产生飘字的层</param>
    public void ShowPopupText(string s, Vector3 position, Transform layer, PopupType pt)
    {
        // Only PT_Score is handled. PT_Text and None leave the object as it is and schedule no
        // unload.
        switch (pt)
        {
            case PopupType.PT_Score:
                this.ShowAddScore(s, position, layer);
                break;
        }
    }

    /// <summary>
    /// A shared upward offset of 100 in the layer's local space.
    /// </summary>
    private static Vector3 Step1 = new Vector3(0.0f, 100.0f, 0.0f);

    /// <summary>
    /// 显示 分数动画
    /// </summary>
    /// <param name="number"></param>
    /// <param name="position"></param>
    /// <param name="layer"></param>
    private void ShowAddScore(string number, Vector3 position, Transform layer)
    {
        string text = "+" + number;
        this.ShowText(text , position, layer);
    }

    /// <summary>
    /// 显示动画的文本
    /// </summary>
    /// <param name="s"></param>
    /// <param name="position"></param>
    /// <param name="layer"></param>
    private void ShowText(string s, Vector3 position, Transform layer)
    {
        this.GetComponent<UnityEngine.UI.Text>().text = s;
        this.transform.SetParent(layer);
        // The position is set in world space after reparenting, 0.1 units above the given point.
        this.transform.position = position + Vector3.up * 0.1f;
        this.transform.localScale = Vector3.one;

        // SetRelative makes Step1 an offset from the current local position, so the text rises 100
        // units over 0.9 seconds.
        transform.DOLocalMove(Step1, 0.9f, false).SetRelative();

        // The unload timer has the same 0.9-second length as the tween, so the text is removed
        // when the rise ends.
        UnityTimer.Start(GameMain.Instance, 0.9f, delegate
        {
            HideText();
        });
    }

    public void HideText()
    {
        //  此时才真正销毁生成的空对象
        GameMain.UnloadObject(gameObject);
    }
}
