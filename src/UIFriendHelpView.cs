/*
 * Runs a friend picker popup with four modes. UpdateWithMode stores the mode, sets the title and
 * panels, and resets the flags. RefreshGrid runs on Start and on each CommonPopupShow. It fills
 * reusable rows from pending friends in Invite mode or from current friends otherwise, and it may
 * switch the layout to invite when a logged-in player has no friends. RefreshGrid reads helpMode
 * and overrides the panels that UpdateWithMode sets, so the mode must be set before a refresh.
 * SendRequest sends the mode's request for every checked visible row. The invite switch closes the
 * view, and PostClose reopens it in Invite mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;
using System;
using RepoDependency;
using I2.Loc;

/// <summary>
/// Class HelpViewCloseEvent.
/// </summary>
public class HelpViewCloseEvent : CitrusGameEvent
{
}

/// <summary>
/// Class UIFriendHelpView.
/// </summary>
public class UIFriendHelpView : UIMoveAnimationView
{
    /// <summary>
    /// Friend help mode.
    /// </summary>
    public enum FriendHelpMode
    {
        /// <summary>
        /// Invite lists PendingFriendList, and the other three modes list CurrentFriendList.
        /// </summary>
        AskForStamina,
        AskForUnlockWorld,
        Invite,
        SendStamina,
    }

    /// <summary>
    /// The help mode
    /// </summary>
    private FriendHelpMode helpMode;
    /// <summary>
    /// The world index
    /// </summary>
    private int worldIndex;
    /// <summary>
    /// The current friend prefab
    /// </summary>
    public GameObject currentFriendPrefab;
    /// <summary>
    /// The grid
    /// </summary>
    public GameObject grid;
    /// <summary>
    /// The check all mark
    /// </summary>
    public GameObject checkAllMark;
    /// <summary>
    /// The select all
    /// </summary>
    public GameObject selectAll;
    /// <summary>
    /// The title
    /// </summary>
    public Text title;
    /// <summary>
    /// The warning text
    /// </summary>
    public Text warningText;

    /// <summary>
    /// The top invite
    /// </summary>
    public GameObject topInvite;
    /// <summary>
    /// The top ask
    /// </summary>
    public GameObject topAsk;
    /// <summary>
    /// The top send
    /// </summary>
    public GameObject topSend;
    /// <summary>
    /// The refill group
    /// </summary>
    public GameObject refillGroup;
    /// <summary>
    /// The unlock group
    /// </summary>
    public GameObject unlockGroup;
    /// <summary>
    /// The invite group
    /// </summary>
    public GameObject inviteGroup;

    /// <summary>
    /// The b change send to invite
    /// </summary>
    private bool bChangeSendToInvite = false;
    /// <summary>
    /// The b show post invite
    /// </summary>
    private bool bShowPostInvite = false;

    /// <summary>
    /// The help callback
    /// </summary>
    static Callback helpCallback;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
        // RefreshGrid uses whatever helpMode holds at this point.
        RefreshGrid();
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Called when [enable].
    /// </summary>
    void OnEnable()
    {
        // HelpViewCloseEvent lets other code close this view. Both listeners are removed in
        // OnDisable.
        CitrusEventManager.instance.AddListener<HelpViewCloseEvent>(OnHelpViewCloseEvent);
        CitrusEventManager.instance.AddListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
    }

    /// <summary>
    /// Called when [disable].
    /// </summary>
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<HelpViewCloseEvent>(OnHelpViewCloseEvent);
        CitrusEventManager.instance.RemoveListener<FacebookLogOutEvent>(OnFacebookLogOutEvent);
    }

    /// <summary>
    /// Called when [facebook log out event].
    /// </summary>
    /// <param name="e">The e.</param>
    void OnFacebookLogOutEvent(FacebookLogOutEvent e)
    {
        // Rows are only hidden, so the next RefreshGrid can reuse them.
        int childrenCount = grid.transform.childCount;
        for (int i = 0; i < childrenCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called when [help view close event].
    /// </summary>
    /// <param name="e">The e.</param>
    void OnHelpViewCloseEvent(HelpViewCloseEvent e)
    {
        Close();
    }

    /// <summary>
    /// Commons the popup show.
    /// </summary>
    /// <param name="bNoFade">if set to <c>true</c> [b no fade].</param>
    /// <param name="onClosed">The on closed.</param>
    public override void CommonPopupShow(bool bNoFade = false, Callback onClosed = null)
    {
        // The grid is refreshed before the base show, using the current helpMode.
        RefreshGrid();
        base.CommonPopupShow(bNoFade);
    }
    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close()
    {
        // Both HelpViewCloseEvent and SendRequest close through the popup close path.
        CommonPopupClose();
    }

    /// <summary>
    /// Updates the with mode.
    /// </summary>
    /// <param name="mode">The mode.</param>
    /// <param name="index">The index.</param>
    public void UpdateWithMode(FriendHelpMode mode, int index = 0)
    {
        // worldIndex is read only by the AskForUnlockWorld request in SendRequest.
        helpMode = mode;
        worldIndex = index;
        if (helpMode == FriendHelpMode.AskForStamina)
        {
            title.text = ScriptLocalization.Get("Ask_Friend_Des_1");
        }
        else if (helpMode == FriendHelpMode.AskForUnlockWorld)
        {
            title.text = ScriptLocalization.Get("Invite_Friend_unlockDes");
        }
        else if (helpMode == FriendHelpMode.Invite)
        {
            title.text = ScriptLocalization.Get("Invite_Friend_Des");
        }
        else if (helpMode == FriendHelpMode.SendStamina)
        {
            title.text = ScriptLocalization.Get("Send_Stamina_Des");
        }
        // topAsk shows for AskForStamina and AskForUnlockWorld. unlockGroup shows for
        // AskForUnlockWorld and SendStamina.
        topInvite.SetActive(helpMode == FriendHelpMode.Invite);
        topAsk.SetActive(helpMode != FriendHelpMode.Invite && helpMode != FriendHelpMode.SendStamina);
        topSend.SetActive(helpMode == FriendHelpMode.SendStamina);
        title.gameObject.SetActive(true);
        selectAll.SetActive(true);
        warningText.gameObject.SetActive(false);
        // These flags are cleared only here, so a new mode also clears any earlier invite switch
        // or pending reopen.
        bChangeSendToInvite = false;
        bShowPostInvite = false;
        refillGroup.SetActive(helpMode == FriendHelpMode.AskForStamina);
        unlockGroup.SetActive(helpMode == FriendHelpMode.AskForUnlockWorld || helpMode == FriendHelpMode.SendStamina);
        inviteGroup.SetActive(helpMode == FriendHelpMode.Invite);
        checkAllMark.SetActive(true);
    }

    /// <summary>
    /// Refreshes the grid.
    /// </summary>
    public void RefreshGrid()
    {
        List<object> friendList = new List<object>();
        if (helpMode == FriendHelpMode.Invite)
        {
            friendList.AddRange(UserSocialManager.Instance.SocialSave.PendingFriendList);
        }
        else
        {
            friendList.AddRange(UserSocialManager.Instance.SocialSave.CurrentFriendList);
            // This is the only place that sets the invite switch. Invite mode never sets it.
            if (Facebook.Unity.FB.IsLoggedIn && friendList.Count <= 0)
                bChangeSendToInvite = true;
        }

        int childCount = grid.transform.childCount;
        for (int i = 0; i < friendList.Count; i++)
        {
            UICurrentFriend friendItem = null;
            // Rows are reused by index and new ones are instantiated past the existing count. With
            // 3 rows, 5 friends reuse 3 rows and create 2, while 2 friends leave the third row
            // hidden below.
            if (i < childCount)
            {
                grid.transform.GetChild(i).gameObject.SetActive(true);
                friendItem = grid.transform.GetChild(i).GetComponent<UICurrentFriend>();
            }
            else
            {
                var friendItemObject = Instantiate(currentFriendPrefab);
                friendItemObject.transform.SetParent(grid.transform, false);
                friendItem = friendItemObject.GetComponent<UICurrentFriend>();
            }

            // Each entry must be a dictionary holding "name", "id" and "picture" → "data" → "url".
            // A missing key throws KeyNotFoundException.
            System.Collections.Generic.Dictionary<string, object> dict = friendList[i] as System.Collections.Generic.Dictionary<string, object>;
            string friendName = dict["name"] as string;
            System.Collections.Generic.Dictionary<string, object> pictureObj = dict["picture"] as Dictionary<string, object>;
            System.Collections.Generic.Dictionary<string, object> pictureDataObj = pictureObj["data"] as Dictionary<string, object>;

            string id = dict["id"] as string;

            friendItem.UpdateInformation(friendName, pictureDataObj["url"] as string, id);
        }
        for (int i = friendList.Count; i < childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Replaces the panels chosen by UpdateWithMode with the invite layout and a warning, and
        // hides the title and select-all.
        if (bChangeSendToInvite)
        {
            refillGroup.SetActive(false);
            unlockGroup.SetActive(false);
            inviteGroup.SetActive(true);
            warningText.gameObject.SetActive(true);
            title.gameObject.SetActive(false);
            selectAll.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the check all.
    /// </summary>
    public void ToggleCheckAll()
    {
        // Flips the master mark, then copies its new state onto every visible row.
        if (checkAllMark.activeInHierarchy)
        {
            checkAllMark.SetActive(false);
        }
        else
        {
            checkAllMark.SetActive(true);
        }
        UICurrentFriend[] friends = grid.GetComponentsInChildren<UICurrentFriend>();
        foreach (UICurrentFriend friend in friends)
        {
            if (!friend.gameObject.activeInHierarchy) continue;
            friend.checkMark.gameObject.SetActive(checkAllMark.activeInHierarchy);
        }
    }

    /// <summary>
    /// Sends the request.
    /// </summary>
    public void SendRequest()
    {
        // In the invite layout, pressing send closes the view. PostClose then reopens it in Invite
        // mode.
        if (bChangeSendToInvite)
        {
            bShowPostInvite = true;
            Close();
            return;
        }
        List<string> facebookIds = new List<string>();
        UICurrentFriend[] friends = grid.GetComponentsInChildren<UICurrentFriend>();
        foreach (UICurrentFriend friend in friends)
        {
            if (!friend.gameObject.activeInHierarchy) continue;
            if (friend.checkMark.gameObject.activeInHierarchy)
            {
                string facebookId = friend.GetFriendFacebookID();
                if (!string.IsNullOrEmpty(facebookId))
                {
                    facebookIds.Add(facebookId);
                }
            }
        }
        // When no row is checked with a usable id, the view closes without sending.
        if (facebookIds.Count <= 0)
        {
            Close();
            return;
        }
        if (helpMode == FriendHelpMode.AskForStamina)
        {
            // Stamina and unlock requests record the ids in SocialSave and save them. SendStamina
            // records nothing.
            Singleton<NetworkHost>.Instance.FacebookRequestStamina(facebookIds);
            UserSocialManager.Instance.SocialSave.RequestStaminaFacebookIds.AddRange(facebookIds);
            UserSocialManager.Instance.SocialSave.Save();
            Close();
        }
        else if (helpMode == FriendHelpMode.AskForUnlockWorld)
        {
            // worldIndex 0 is sent as 2.
            Singleton<NetworkHost>.Instance.FacebookRequestUnlock(facebookIds, worldIndex + 2);
            UserSocialManager.Instance.SocialSave.RequestUnlockFacebookIds.AddRange(facebookIds);
            UserSocialManager.Instance.SocialSave.Save();
            Close();
        }
        else if (helpMode == FriendHelpMode.SendStamina)
        {
            Singleton<NetworkHost>.Instance.FacebookGrantStamina(facebookIds);
            Close();
        }
        else
        {
            // Invite mode sends without closing the view.
            Singleton<NetworkHost>.Instance.InviteFriends(facebookIds);
        }
    }

    /// <summary>
    /// Posts the close.
    /// </summary>
    public override void PostClose()
    {
        base.PostClose();
        if (bShowPostInvite)
        {
            // Input stays blocked for the 0.2 delay. The timer is bound to the current scene
            // object, and the view reopens through GameMain in the puzzle scene or through
            // GameMenuMain otherwise.
            CitrusEventManager.instance.Raise(new BlockUserInput(true));
            UnityTimer.Start(UnityScene.GetCurrentScene(), 0.2f, () =>
            {
                if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
                {
                    GameMain.Instance.ShowFriendHelpView(FriendHelpMode.Invite);
                }
                else
                {
                    GameMenuMain.Instance.ShowFriendHelpView(FriendHelpMode.Invite);
                }
                CitrusEventManager.instance.Raise(new BlockUserInput(false));
            });
        }
    }
}
