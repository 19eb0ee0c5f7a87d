using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// A yes/no popup. Each type has its own group of texts; Yes runs the stored callback, and the
/// popup closes on No or when ConfirmationCloseEvent is raised (the callbacks raise it).
/// </summary>
public class UIConfirmation : UIMoveAnimationView
{
    public enum Type
    {
        Default,
        FreeHammer,
        Sync,
    }

    public Text infoText;
    // One group per Type, in the order of the enum.
    public List<GameObject> typeGroups = new List<GameObject>();

    Callback mYesCallback;

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ConfirmationCloseEvent>(OnConfirmationCloseEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ConfirmationCloseEvent>(OnConfirmationCloseEvent);
    }

    public void SetupInformation(string info, Callback yesCallback, Type type)
    {
        mYesCallback = yesCallback;
        infoText.gameObject.SetActive(!string.IsNullOrEmpty(info));
        infoText.text = info;
        for (int i = 0; i < typeGroups.Count; ++i)
        {
            typeGroups[i].SetActive(i == (int)type);
        }
    }

    public void Yes()
    {
        ToggleButtonActive(false);
        if (mYesCallback != null)
        {
            mYesCallback();
        }
    }

    public void No()
    {
        CommonPopupClose();
    }

    void OnConfirmationCloseEvent(ConfirmationCloseEvent e)
    {
        CommonPopupClose();
    }
}
