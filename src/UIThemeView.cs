/*
 * ThemeSetupEvent asks the theme list to rebuild. UIThemeView is the theme list popup: Awake
 * creates five hidden cells, and then each opening or ThemeSetupEvent runs Setup. Setup gives one
 * cell to each theme in NetworkHost's GameThemeArray, reusing existing children, and ends in
 * PreUIAnimation. When the saved theme count is lower than the current count, the grid starts one
 * cell higher and slides down with input blocked, and the first cell's anim then plays. Only after
 * that is the count saved. crRestoreProcess waits for a purchase restore and verifies stored
 * unfinished receipts one at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CitrusFramework;
using System.Collections.Generic;
using DG.Tweening;

public class ThemeSetupEvent : CitrusGameEvent
{

}

public class UIThemeView : UIMoveAnimationView
{
    public Transform Content;
    public GameObject CellPrefab;
    public List<RectTransform> topParts;
    public RectTransform scrollView;
    public GameObject circle;
    public GameObject restoreGroup;

    /// <summary>
    /// Easing used for the scale-down of the new cell's anim.
    /// </summary>
    public AnimationCurve cellEnter;


    // Use this for initialization
    void Awake ()
    {
        // These cells stay inactive until Setup reuses them by child index, and each one's Button
        // is added to buttons.
        for (int i = 0; i < 5; ++i)
        {
            GameObject obj = Instantiate(CellPrefab, Content,false) as GameObject;
            obj.SetActive(false);

            buttons.Add(obj.GetComponent<Button>());

        }
    }

    void Start()
    {
        restoreGroup.SetActive(false);
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<ThemeSetupEvent>(OnThemeSetupEvent);
        CitrusEventManager.instance.AddListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<ThemeSetupEvent>(OnThemeSetupEvent);
        CitrusEventManager.instance.RemoveListener<ThemeUpdateEvent>(OnThemeUpdateEvent);
    }

    public override void CommonPopupShow(bool bNoFade = false, Callback onClosed = null)
    {
        base.CommonPopupShow(bNoFade, onClosed);
        UserStatusManager.Instance.SetEnterThemeTrigger(1);
        Setup();
    }

    void OnThemeSetupEvent(ThemeSetupEvent e)
    {
        Setup();
    }

    void OnThemeUpdateEvent(ThemeUpdateEvent e)
    {
        RefreshDecoration();
    }

    void Setup()
    {
        // By default GetComponentsInChildren skips inactive objects, so the hidden cells from
        // Awake are not counted here until Setup has activated them.
        UIThemeCell[] themeCells = Content.GetComponentsInChildren<UIThemeCell>();

        // Once every theme has a cell, reopening only reloads their sprites (cleared on disable)
        // instead of setting them up again; the grid is still placed, or its entry animation played.
        if (themeCells.Length > 0 && themeCells.Length >= Singleton<NetworkHost>.Instance.GameThemeArray.Count)
        {
            for (int j = 0; j < themeCells.Length; j++)
            {
                themeCells[j].SetupImage();
            }
            PreUIAnimation();
            return;
        }
        
        // The circle shows only while the theme list is empty.
        circle.SetActive(Singleton<NetworkHost>.Instance.GameThemeArray.Count == 0);
        if (Singleton<NetworkHost>.Instance.GameThemeArray.Count > 0)
        {
   
            for (int i = 0; i < Singleton<NetworkHost>.Instance.GameThemeArray.Count; ++i)
            {
                GameObject obj;
                // Existing children are reused by index and cells are created only past them; with
                // 7 themes and 5 children, two new cells are made. Children beyond the theme count
                // stay inactive.
                if (i < Content.childCount)
                {
                    obj = Content.GetChild(i).gameObject;
                }
                else
                {
                    obj = Instantiate(CellPrefab, Content,false) as GameObject;
                }
                obj.GetComponent<UIThemeCell>().Setup(Singleton<NetworkHost>.Instance.GameThemeArray[i]);
                obj.SetActive(true);
               
            }
            
        }

       
        PreUIAnimation();
    }

    void PreUIAnimation()
    {
        if (gridRect != null)
        {
            // For example, a saved count of 6 and 7 themes now plays the entry animation; equal
            // counts only reset the grid.
            if (UserStatusManager.Instance.GetLastThemeCount() < Singleton<NetworkHost>.Instance.GameThemeArray.Count)
            {
                float cellHeight = gridRect.GetComponent<GridLayoutGroup>().cellSize.y;
                // The grid is raised by one cell height, then moved back down by the same amount
                // over 0.5 s after a 0.8 s delay.
                gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, cellHeight);
                CitrusEventManager.instance.Raise(new BlockUserInput(true, false));
                UIThemeCell newCell = null;
                if(gridRect.childCount > 0)
                {
                    newCell = gridRect.GetChild(0).GetComponent<UIThemeCell>();
                    // The first cell's anim stays hidden until the slide finishes.
                    newCell.anim.gameObject.SetActive(false);
                }
                gridRect.DOBlendableLocalMoveBy(new Vector3(0, -cellHeight, 0), 0.5f).SetDelay(0.8f).OnComplete(()=>
                {
                    if(newCell != null)
                    {
                        newCell.anim.gameObject.SetActive(true);
                        // The anim starts at twice its size, 200 units up and fully transparent,
                        // then fades in, drops to 0 and shrinks to scale 1 over 0.3 s.
                        newCell.anim.localScale = Vector3.one * 2f;
                        newCell.anim.localPosition = new Vector3(0, 200);
                        CanvasGroup animCanvasGroup = newCell.anim.GetComponent<CanvasGroup>();
                        animCanvasGroup.alpha = 0;
                        animCanvasGroup.DOFade(1, 0.3f);
                        newCell.anim.DOLocalMoveY(0, 0.3f);
                        newCell.anim.DOScale(1,0.3f).OnComplete(()=>
                        {
                            // Input is unblocked only here, and the count is saved so the
                            // animation does not play again on later openings.
                            CitrusEventManager.instance.Raise(new BlockUserInput(false, false));
                            UserStatusManager.Instance.SetLastThemeCount(Singleton<NetworkHost>.Instance.GameThemeArray.Count);
                            CitrusEventManager.instance.Raise(new EnterThemeEvent());
                        }).SetEase(cellEnter);
                    }
                });
            }
            else
            {
                gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, 0);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void Restore()
    {
        if(Singleton<NetworkHost>.Instance.GameThemeArray.Count == 0)
        {
            return;
        }
        CommonPopupClose();
    }

    /// <summary>
    /// The override has an empty body and does not call base, so this view skips the base class's
    /// grid reset.
    /// </summary>
    public override void ResetGrid()
    {

    }

    public override void PostClose()
    {
        // If the count is still behind, the grid is raised again and the anim hidden, so the next
        // opening starts the animation from the same state.
        if (UserStatusManager.Instance.GetLastThemeCount() < Singleton<NetworkHost>.Instance.GameThemeArray.Count)
        {
            UIThemeCell newCell = gridRect.GetChild(0).GetComponent<UIThemeCell>();
            newCell.anim.gameObject.SetActive(false);
            float cellHeight = gridRect.GetComponent<GridLayoutGroup>().cellSize.y;
            gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, cellHeight);
        }
        else
        {
            gridRect.anchoredPosition = new Vector2(gridRect.anchoredPosition.x, 0);
        }
        Resources.UnloadUnusedAssets();
    }

    IEnumerator crRestoreProcess()
    {
        CitrusEventManager.instance.Raise(new BlockUserInput(true, true));
        Singleton<AdsUtility>.Instance.SwitchIAPStatus(true);

        Singleton<NetworkHost>.Instance.iapController.RestorePurchases();

        // Polls every frame until the restore has either ended with nothing to restore (Finish) or
        // is ready to process receipts (Restore).
        while (Singleton<NetworkHost>.Instance.iapController.restoreStatus != UnityIAPController.RestoreStatus.Restore && Singleton<NetworkHost>.Instance.iapController.restoreStatus != UnityIAPController.RestoreStatus.Finish)
        {
            yield return null;
        }
        
        if (Singleton<NetworkHost>.Instance.iapController.restoreStatus == UnityIAPController.RestoreStatus.Finish)
        {
            yield break;
        }
        if (Singleton<NetworkHost>.Instance.iapController.restoreStatus == UnityIAPController.RestoreStatus.Restore)
        {
            int iapCount = 0;
            while (UserSocialManager.Instance.SocialSave.VerityIAPDic.Count > 0)
            {
                CitrusEventManager.instance.Raise(new BlockUserInput(true, true));
                Singleton<AdsUtility>.Instance.SwitchIAPStatus(true);

                IAPData data = null;
                // Only the first entry is taken and the loop then breaks, because the dictionary
                // is changed after the foreach ends.
                foreach (string receiptID in UserSocialManager.Instance.SocialSave.VerityIAPDic.Keys)
                {
                    data = UserSocialManager.Instance.SocialSave.VerityIAPDic[receiptID];
                    break;
                }

                // Receipts not waiting for verification, or without tokens, are dropped and not
                // counted as restored items.
                if (data.State != IAPData.IAPState.FinishPurchase && data.State != IAPData.IAPState.BeginVerify)
                {
                    UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove(data.Receipt);
                    continue;
                }
                if (data.tokens.Count == 0)
                {
                    UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove(data.Receipt);
                    continue;
                }

                iapCount++;

    

                GameDebug.Log("I am dealing with one unfinished IAP");
                GameInitLoading.Instance.bDealingIAPs = true;
                Singleton<NetworkHost>.Instance.currentReceiptID = data.Receipt;
                // Verification runs as a separate coroutine, and this loop polls data.State every
                // frame until it leaves the two pending states.
                StartCoroutine(UserSocialManager.Instance.crVerify(data.Receipt, data.tokens, data.ItemID));

                //wait finish
                while (data.State == IAPData.IAPState.FinishPurchase || data.State == IAPData.IAPState.BeginVerify)
                {
                    yield return null;
                }

         
                UserSocialManager.Instance.SocialSave.VerityIAPDic.Remove(data.Receipt);
            
                // The next receipt is not handled until bDealingIAPs is false again.
                while (GameInitLoading.Instance.bDealingIAPs)
                {
                    yield return null;
                }

            }
            CitrusEventManager.instance.Raise(new BlockUserInput(false, true));
            Singleton<AdsUtility>.Instance.SwitchIAPStatus(false);
            if (iapCount == 0)
            {
                CitrusEventManager.instance.Raise(new ShowMessageEvent("You have no items to be restored", null));
            }
            yield return new WaitForSeconds(1);

            // Resetting the status lets UIThemeCell show gain popups for purchases again.
            Singleton<NetworkHost>.Instance.iapController.restoreStatus = UnityIAPController.RestoreStatus.None;
        }
    }
}
