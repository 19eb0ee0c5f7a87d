using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using DG.Tweening;

/// <summary>
/// Base of the popups. Show and CommonPopupShow move the panel (enterAnimation) in from below and
/// then run the view's enter-end handlers (PostShow unless the view names others); Close and
/// CommonPopupClose move it out, hide the view, run its close-end handlers (PostClose unless the
/// view names others) and then the handler given to CommonPopupShow. Buttons stay off while the
/// panel moves.
/// </summary>
public class UIMoveAnimationView : MonoBehaviour
{
    public List<Button> buttons = new List<Button>();
    public RectTransform gridRect;
    public GameObject Mask;
    public Transform enterAnimation;
    // Children named after a theme type; RefreshDecoration shows the current theme's one.
    public Transform decoration;
    // Public methods of the view called when the panel is in / out.
    public List<string> showEndCalls = new List<string> { "PostShow" };
    public List<string> closeEndCalls = new List<string> { "PostClose" };

    const float MoveTime = 0.3f;
    const float MoveDistance = 2000f;

    Callback mOnClosed;
    bool mClosing;
    // Whether this view counts as an open popup layer (see UpdatePopupLayerCount).
    bool mCounted;

    /// <summary>
    /// A hidden instance of the prefab at path, under parent; its Show opens it.
    /// </summary>
    public static T LoadView<T>(string path, Transform parent) where T : Component
    {
        GameObject obj = Object.Instantiate(Resources.Load<GameObject>(path)) as GameObject;
        TransformUtility.SetParent(obj.transform, parent, false);
        obj.SetActive(false);
        return obj.GetComponent<T>();
    }

    public virtual void Show()
    {
        mOnClosed = null;
        Open(true);
    }

    public virtual void CommonPopupShow(bool bNoFade = false, Callback onClosed = null)
    {
        mOnClosed = onClosed;
        Open(!bNoFade);
    }

    public virtual void Close()
    {
        Leave();
    }

    public virtual void CommonPopupClose()
    {
        Leave();
    }

    public virtual void PostShow()
    {
        ToggleButtonActive(true);
    }

    public virtual void PostClose()
    {
    }

    public virtual bool IfShowOpenSound()
    {
        return true;
    }

    /// <summary>
    /// The grid starts scrolled to its top each time the view opens.
    /// </summary>
    public virtual void ResetGrid()
    {
        if (gridRect != null)
        {
            gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, 0);
        }
    }

    public void RefreshDecoration()
    {
        if (decoration == null)
        {
            return;
        }
        string theme = UserStatusManager.Instance.GetCurrentThemeType();
        for (int i = 0; i < decoration.childCount; ++i)
        {
            Transform child = decoration.GetChild(i);
            child.gameObject.SetActive(child.name == theme);
        }
    }

    public void ToggleButtonActive(bool bActive)
    {
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                button.enabled = bActive;
            }
        }
    }

    void Open(bool bFade)
    {
        mClosing = false;
        gameObject.SetActive(true);
        CountLayer(true);
        ToggleButtonActive(false);
        ResetGrid();
        if (Mask != null)
        {
            Mask.SetActive(true);
            CanvasGroup group = Mask.GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = bFade ? 0f : 1f;
                group.DOFade(1f, MoveTime);
            }
        }
        if (enterAnimation == null)
        {
            CallAll(showEndCalls);
            return;
        }
        enterAnimation.DOKill();
        enterAnimation.localPosition = new Vector3(enterAnimation.localPosition.x, -MoveDistance, enterAnimation.localPosition.z);
        enterAnimation.DOLocalMoveY(0f, MoveTime).OnComplete(() => CallAll(showEndCalls));
    }

    void Leave()
    {
        if (mClosing || !gameObject.activeSelf)
        {
            return;
        }
        mClosing = true;
        ToggleButtonActive(false);
        if (enterAnimation == null)
        {
            Closed();
            return;
        }
        enterAnimation.DOKill();
        enterAnimation.DOLocalMoveY(-MoveDistance, MoveTime).OnComplete(Closed);
    }

    void Closed()
    {
        if (!mClosing)
        {
            return;
        }
        mClosing = false;
        gameObject.SetActive(false);
        CountLayer(false);
        CallAll(closeEndCalls);
        Callback onClosed = mOnClosed;
        mOnClosed = null;
        if (onClosed != null)
        {
            onClosed();
        }
    }

    // An open popup adds one layer and its close takes it away, so the scene knows when no popup is open.
    void CountLayer(bool bOpen)
    {
        if (mCounted == bOpen)
        {
            return;
        }
        mCounted = bOpen;
        CitrusEventManager.instance.Raise(new UpdatePopupLayerCount(bOpen ? 1 : -1));
    }

    // Calls each named public method (no arguments) of this view.
    void CallAll(List<string> names)
    {
        foreach (string name in names)
        {
            MethodInfo method = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }
}
