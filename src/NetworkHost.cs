using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CitrusFramework;
using Facebook.Unity;
using GameDataEditor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's link to its game server and to Facebook: cloud save, friends, scores, feedback, the
/// theme table and the store controller. No game server is reachable: the data fetch finishes at
/// once with no remote data, uploads and posts go nowhere, friend and score
/// lists stay empty, feedback is accepted and recorded.
/// </summary>
public class NetworkHost : Singleton<NetworkHost>
{
    public List<GameTheme> GameThemeArray = new List<GameTheme>();

    /// <summary>
    /// The receipt of the purchase being verified; empty while none is.
    /// </summary>
    public string currentReceiptID = string.Empty;

    public UnityIAPController iapController = new UnityIAPController();

    /// <summary>
    /// The sunflower ranking of the player's friends and when it was last fetched.
    /// </summary>
    public List<RankUser> rankUsers = new List<RankUser>();
    public DateTime lastRankTimer = DateTime.MinValue;
    public int MyRank = 0;

    /// <summary>
    /// Feedback messages accepted, oldest first.
    /// </summary>
    public List<string> Feedbacks = new List<string>();

    private bool mHaveFetchedData = false;
    private bool mFinishLogIn = true;
    private string mRemoteData = null;
    private FacebookLogInPlace mLogInPlace = FacebookLogInPlace.None;
    private int mLogInWorldIndex = -1;

    /// <summary>
    /// Starts Facebook, the store, and the fetch of the cloud save.
    /// </summary>
    public void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        iapController.Init();
        StartCoroutine(crFetchData());
    }

    /// <summary>
    /// Fetches the player's cloud save. The server is not reachable, so the fetch ends at once with
    /// no remote data.
    /// </summary>
    IEnumerator crFetchData()
    {
        mRemoteData = null;
        mHaveFetchedData = true;
        yield break;
    }

    public bool HaveFetchedData()
    {
        return mHaveFetchedData;
    }

    public bool HaveRemoteData()
    {
        return !string.IsNullOrEmpty(mRemoteData);
    }

    /// <summary>
    /// The fetched cloud save as JSON: { "Misc": { "mlv": level, "items": { "id": "count" } } }.
    /// </summary>
    public string GetRemoteData()
    {
        return mRemoteData;
    }

    public void ResetRemote()
    {
        mRemoteData = null;
    }

    public string GetUDID()
    {
        return UserStatusManager.Instance.GetCurrentUserId();
    }

    /// <summary>
    /// Replaces the local progress with the cloud save's Misc block: cleared level and item counts.
    /// </summary>
    public void OverwriteData(JSONObject remoteMisc)
    {
        UserStatusManager.Instance.TryToSetClearedLevel((int)remoteMisc.GetField("mlv").n);
        foreach (KeyValuePair<string, string> pair in remoteMisc.GetField("items").ToDictionary())
        {
            int itemId = int.Parse(pair.Key, CultureInfo.InvariantCulture);
            int difference = int.Parse(pair.Value, CultureInfo.InvariantCulture) - UserItemManager.Instance.GetCount(itemId);
            if (difference > 0)
            {
                UserItemManager.Instance.AddItem(itemId, difference);
            }
            else if (difference < 0)
            {
                UserItemManager.Instance.TryRemoveItem(itemId, -difference);
            }
        }
        UserStatusManager.Instance.SaveData();
    }

    /// <summary>
    /// Uploads the player's state to the cloud save. The server is not reachable, so the upload
    /// goes nowhere; bForce (overwrite a newer cloud save) changes nothing then.
    /// </summary>
    public void UploadAllUserData(bool bForce = false)
    {
    }

    /// <summary>
    /// Signs in with Facebook from the given place (worldIndex: the world to unlock). The game
    /// server login that follows finds no server, so no remote data comes with it.
    /// </summary>
    public void LoginWithFB(FacebookLogInPlace place, int worldIndex = -1)
    {
        mFinishLogIn = false;
        mLogInPlace = place;
        mLogInWorldIndex = worldIndex;
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, OnFBLogIn);
    }

    void OnFBLogIn(ILoginResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            GameDebug.Log("Facebook login failed at " + mLogInPlace);
            mFinishLogIn = true;
            return;
        }
        UserStatusManager.Instance.SetCurrentUserFBId(result.AccessToken.UserId);
        StartCoroutine(crFetchData());
        mFinishLogIn = true;
        CitrusEventManager.instance.Raise(new FacebookLogInEvent());
        // The first sign-in pays the connect reward.
        if (UserStatusManager.Instance.GetFacebookReward() == 0)
        {
            CitrusEventManager.instance.Raise(new FacebookRewardAnimationEvent());
        }
        if (mLogInPlace == FacebookLogInPlace.AskForStamina)
        {
            CitrusEventManager.instance.Raise(new ShowAskForStaminaEvent());
        }
        else if (mLogInPlace == FacebookLogInPlace.AskForUnlock && GameMenuMain.Instance != null)
        {
            // The unlock view kept the world index for the ask that follows the login.
            GameMenuMain.Instance.ShowFriendHelpView(UIFriendHelpView.FriendHelpMode.AskForUnlockWorld, mLogInWorldIndex);
        }
        GameDebug.Log("Facebook login done at " + mLogInPlace + " " + mLogInWorldIndex);
        mLogInPlace = FacebookLogInPlace.None;
        mLogInWorldIndex = -1;
    }

    /// <summary>
    /// False while a Facebook login is running.
    /// </summary>
    public bool HaveFinishLogIn()
    {
        return mFinishLogIn;
    }

    /// <summary>
    /// Fills GameThemeArray from the theme table ("themetable") of the themecontrol bundle. The
    /// theme server is not reachable, so the bundle is the local one the asset loader falls back to.
    /// </summary>
    public void SetupTheme()
    {
        WWW www = new WWW(Path.Combine(Application.streamingAssetsPath, Path.Combine("AssetBundles", "themecontrol")));
        AssetBundle bundle = www.assetBundle;
        TextAsset table = bundle == null ? null : bundle.LoadAsset<TextAsset>("themetable");
        if (table == null)
        {
            return;
        }
        List<GameTheme> themes = new List<GameTheme>();
        foreach (object entry in (List<object>)MiniJSON.Json.Deserialize(table.text))
        {
            themes.Add(new GameTheme((Dictionary<string, object>)entry));
        }
        GameThemeArray = themes;
    }

    /// <summary>
    /// Asks the server for the friends' profiles; no server answers, so none arrive.
    /// </summary>
    public void FetchFriends(List<string> facebookIds)
    {
        GameDebug.Log("No game server: " + facebookIds.Count + " friend profiles not fetched");
    }

    /// <summary>
    /// Sends a store receipt to the server's purchase record; no server answers, so it goes nowhere.
    /// </summary>
    public void PurchaseItem(string itemID, string receipt, Dictionary<string, string> tokens)
    {
        GameDebug.Log("No game server: purchase " + itemID + " " + receipt + " not recorded");
    }

    /// <summary>
    /// Sends a feedback message: accepted and recorded in Feedbacks.
    /// </summary>
    public IEnumerator crFeedback(string message)
    {
        Feedbacks.Add(message);
        yield break;
    }

    /// <summary>
    /// Fetches the friends' sunflower ranking; with no server it is empty.
    /// </summary>
    public IEnumerator crTryToGetSunFlowerScore()
    {
        rankUsers = new List<RankUser>();
        MyRank = 0;
        lastRankTimer = UnbiasedTime.Instance.Now();
        yield break;
    }

    /// <summary>
    /// Loads a profile picture into the image; an empty url or a failed download keeps the
    /// image's sprite.
    /// </summary>
    public IEnumerator UpdateImage(string url, Image image, bool bSelf = false, string facebookId = "")
    {
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }
        WWW www = new WWW(url);
        float timer = 0f;
        while (!www.isDone && timer < 10f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        if (!www.isDone || !string.IsNullOrEmpty(www.error) || image == null)
        {
            yield break;
        }
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(www.bytes))
        {
            image.sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Shares a result on Facebook; the stand-in Facebook has no sharing, so nothing is posted.
    /// </summary>
    public void TryToShare(FacebookShareMode mode, int levelId, int score, string friendName)
    {
        GameDebug.Log("No Facebook sharing: " + mode + " level " + levelId + " " + friendName);
    }

    /// <summary>
    /// Facebook app requests to friends; the stand-in Facebook has no requests, so none are sent.
    /// </summary>
    public void FacebookRequestStamina(List<string> facebookIds)
    {
        GameDebug.Log("No Facebook requests: lives asked from " + facebookIds.Count + " friends");
    }

    public void FacebookRequestUnlock(List<string> facebookIds, int worldIndex)
    {
        GameDebug.Log("No Facebook requests: unlock of world " + worldIndex + " asked from " + facebookIds.Count + " friends");
    }

    public void FacebookGrantStamina(List<string> facebookIds)
    {
        GameDebug.Log("No Facebook requests: lives sent to " + facebookIds.Count + " friends");
    }

    public void InviteFriends(List<string> facebookIds)
    {
        GameDebug.Log("No Facebook requests: " + facebookIds.Count + " friends invited");
    }

    /// <summary>
    /// Deletes a friend message on the server; with no server there is none to delete.
    /// </summary>
    public void DeleteMessage(string id)
    {
        GameDebug.Log("No game server: message " + id + " not deleted");
    }
}
