/*
 * Round-trips the item store, the level results and the social save through a restart on one save
 * folder, and checks how friends are ranked. Each persistence test writes through one instance,
 * calls GameFixture.Restart on the same folder, then builds a new manager or UserSocial that reads
 * back what was written.
 */
using System.Collections.Generic;
using SampleClassLibrary;
using UnityEngine;
using Xunit;

// The user's items, level results and social save kept on the save folder.
public class UserSocialTests
{
    [Fact]
    public void ItemsSurviveANewManagerOnTheSameSaveFolder()
    {
        string save = GameFixture.Start();
        UserItemManager.Instance.AddItem(1, 30);
        UserItemManager.Instance.AddItem(401, 2);
        // Removing 12 of 30 coins leaves 18, while removing 3 of only 2 of item 401 fails and
        // leaves that count at 2.
        Assert.True(UserItemManager.Instance.TryRemoveItem(1, 12));
        Assert.False(UserItemManager.Instance.TryRemoveItem(401, 3));

        GameFixture.Restart(save);
        UserItemManager items = new UserItemManager();
        Assert.Equal(18, items.GetCount(1));
        Assert.Equal(2, items.GetCount(401));
    }

    [Fact]
    public void LevelResultsKeepTheBestAndSurviveARestart()
    {
        string save = GameFixture.Start();
        UserLevelData levels = UserDataManager.Instance.LevelDataSave;
        levels.SetLevelStarNum(1, 3);
        levels.SetLevelStarNum(2, 2);
        // A lower star count or score set after a higher one does not replace it, so level 2 keeps
        // 2 stars and 900 points.
        levels.SetLevelStarNum(2, 1);
        levels.SetLevelScores(2, 900);
        levels.SetLevelScores(2, 400);
        levels.SetLevelStarNum(16, 1);

        GameFixture.Restart(save);
        UserLevelData reloaded = new UserDataManager().LevelDataSave;
        Assert.Equal(2, reloaded.GetLevelStarNum(2));
        Assert.Equal(900, reloaded.GetLevelScores(2));
        // Level 1's 3 stars plus level 2's 2 give 5 for the range up to 15, while level 16's
        // single star falls only in the range from 15 to 30.
        Assert.Equal(5, reloaded.GetLevelStarCount(0, 15));
        Assert.Equal(1, reloaded.GetLevelStarCount(15, 30));
    }

    [Fact]
    public void ReceiptStatesAndFriendsSurviveANewSocialSave()
    {
        string save = GameFixture.Start();
        string user = UserStatusManager.Instance.GetCurrentUserId();
        UserSocial social = new UserSocial(user);
        IAPData data = new IAPData();
        data.ItemID = "com.keplerlite.weeklycard";
        data.Receipt = "r1";
        data.State = IAPData.IAPState.FinishPurchase;
        data.tokens["signature"] = "sig";
        social.VerityIAPDic.Add(data.Receipt, data);
        Dictionary<string, object> url = new Dictionary<string, object> { { "url", "http://pic.example/a" } };
        Dictionary<string, object> picture = new Dictionary<string, object> { { "data", url } };
        social.CurrentFriendList.Add(new Dictionary<string, object> { { "id", "f1" }, { "name", "Ann" }, { "picture", picture } });
        // The state changes after the receipt is added, and the reload shows the changed state
        // along with the nested token and the friend's nested picture dictionaries.
        social.SetIAPState("r1", IAPData.IAPState.BeginVerify);

        GameFixture.Restart(save);
        UserSocial reloaded = new UserSocial(user);
        Assert.True(reloaded.ReceiptWaiting("r1"));
        Assert.Equal("sig", reloaded.VerityIAPDic["r1"].tokens["signature"]);
        Dictionary<string, object> friend = reloaded.CurrentFriendList[0] as Dictionary<string, object>;
        Dictionary<string, object> data2 = (friend["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>;
        Assert.Equal("http://pic.example/a", data2["url"]);

        reloaded.SetIAPState("r1", IAPData.IAPState.Verified);
        // A fresh UserSocial built right after SetIAPState, with no restart, already reads
        // Verified, so the state change is written at once.
        Assert.False(new UserSocial(user).ReceiptWaiting("r1"));
    }

    [Fact]
    public void FriendsRankOrdersByProgressThenStars()
    {
        GameFixture.Start();
        UserSocial social = new UserSocial(UserStatusManager.Instance.GetCurrentUserId());
        UserSocialManager.Instance.SocialSave = social;
        AddFriend(social, "a", 10, 20);
        AddFriend(social, "b", 12, 5);
        AddFriend(social, "c", 10, 25);
        // An ID with no entry in FriendInfoDic is left out of the rank.
        social.FriendIDs.Add("unknown");

        List<FriendInfo> rank = UserSocialManager.Instance.GetFriendsRank();
        // b leads on progress 12, while c and a tie on 10 and c's 25 stars put it before a's 20.
        Assert.Equal(new[] { "b", "c", "a" }, rank.ConvertAll(f => f.UDID).ToArray());
    }

    /// <summary>
    /// Registers a friend in both the info dictionary and the ID list, which the rank needs
    /// together.
    /// </summary>
    static void AddFriend(UserSocial social, string id, int progress, int stars)
    {
        FriendInfo info = new FriendInfo();
        info.UDID = id;
        info.Progress = progress;
        info.TotalStar = stars;
        social.FriendInfoDic[id] = info;
        social.FriendIDs.Add(id);
    }
}
