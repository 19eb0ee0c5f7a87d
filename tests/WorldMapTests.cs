using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

// The world map scene, started by name: level buttons, map rewards, unlocking the next world, the skin collection,
// the starter pack, the side menu and its tabs, the background.
public class WorldMapTests
{
    // Starts the map on a fresh save with this progress and these coins, and lets it load its data.
    static void StartMap(int cleared, int coins)
    {
        GameFixture.Start();
        UserStatusManager.Instance.TryToSetClearedLevel(cleared);
        UserItemManager.Instance.AddItem(1, coins);
        UserItemManager.Instance.AddItem(4, 5);
        EngineLoop.LoadScene("GameMenuMain");
        for (int i = 0; i < 600 && !GameAssetManager.Instance.IsDownloadEnd(); i++)
        {
            EngineLoop.Frame();
        }
        EngineLoop.Run(1f);
    }

    // Opens the first planet's world.
    static void EnterFirstWorld()
    {
        Press("planetImage");
        Assert.NotNull(Get("GameMenuMain/WorldView/LevelRoot/Level1"));
    }

    [Fact]
    public void ALevelButtonOpensTheLevelViewAndPlayLoadsThatLevel()
    {
        StartMap(1, 0);
        EnterFirstWorld();
        Press("GameMenuMain/WorldView/LevelRoot/Level2");
        Assert.Equal("2", TextOf("GameMenuMain/root/LoadLevelView(Clone)/Panel/Level"));
        Press("GameMenuMain/root/LoadLevelView(Clone)/Panel/Play");
        EngineLoop.Run(2f);
        Assert.NotNull(GameMain.Instance);
        Assert.Equal("Lv.2", TextOf("GameMain/puzzleHub/LevelNumber"));
    }

    [Fact]
    public void AnAvatarRewardOpensTheRewardViewAndOtherRewardsAMessage()
    {
        StartMap(0, 0);
        EnterFirstWorld();
        Press("GameMenuMain/WorldView/LevelRoot/Level5/Group/Reward");
        Assert.Equal("5", TextOf("GameMenuMain/root/MapRewardView(Clone)/Panel/Level"));
        Press("GameMenuMain/root/MapRewardView(Clone)/Panel/Close");
        Press("GameMenuMain/WorldView/LevelRoot/Level10/Group/Reward");
        Assert.Equal("Pass this level to win its reward!", TextOf("GameMenuMain/root/CommonPopUpView/textGroup/messageText"));
    }

    [Fact]
    public void EnoughCoinsUnlockTheNextWorldAndOpenIt()
    {
        StartMap(45, 100);
        Assert.Equal("60", TextOf("GameMenuMain/root/UnlockWorldView(Clone)/Panel/Unlock/UnlockPrice"));
        Press("GameMenuMain/root/UnlockWorldView(Clone)/Panel/Unlock");
        Assert.Equal(40, UserItemManager.Instance.GetCount(1));
        Assert.Equal(3, UserStatusManager.Instance.GetUnlockWorld());
        Assert.Equal("46", TextOf("GameMenuMain/WorldView/LevelRoot/Level46/Group/numberText"));
        Assert.Null(EngineLoop.Find("GameMenuMain/root/UnlockWorldView(Clone)"));
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinShopAndUnlockNothing()
    {
        StartMap(45, 30);
        Press("GameMenuMain/root/UnlockWorldView(Clone)/Panel/Unlock");
        Assert.NotNull(Get("GameMenuMain/root/DiamondView"));
        Assert.Equal(30, UserItemManager.Instance.GetCount(1));
        Assert.Equal(0, UserStatusManager.Instance.GetUnlockWorld());
        Assert.Null(EngineLoop.Find("GameMenuMain/WorldView"));
    }

    // Signed out, asking friends for the unlock signs in first and then opens the friend view.
    [Fact]
    public void AskingFriendsForTheUnlockSignsInAndOpensTheFriendView()
    {
        StartMap(45, 0);
        Press("GameMenuMain/root/UnlockWorldView(Clone)/Panel/AskFriends");
        Assert.NotNull(Get("GameMenuMain/root/FriendHelpView/Panel/inviteGroup/Invite"));
        Assert.True(Facebook.Unity.FB.IsLoggedIn);
    }

    // With no life left, Play offers the refill, and asking friends there signs in and opens the friend view.
    [Fact]
    public void AskingFriendsForLivesSignsInAndOpensTheFriendView()
    {
        StartMap(6, 0);
        UserItemManager.Instance.TryRemoveItem(4, 5);
        EnterFirstWorld();
        Press("GameMenuMain/WorldView/LevelRoot/Level7");
        Press("GameMenuMain/root/LoadLevelView(Clone)/Panel/Play");
        Press("GameMenuMain/root/RestoreLifeView/Panel/AskFriends");
        Assert.NotNull(Get("GameMenuMain/root/FriendHelpView/Panel/inviteGroup/Invite"));
    }

    [Fact]
    public void AGainedSkinShowsItsNameInTheSkinCollectionUntilClosed()
    {
        StartMap(0, 0);
        GameMenuMain.Instance.StartCoroutine(GameMenuMain.Instance.crProcessSkinGain(1));
        EngineLoop.Run(1f);
        Assert.Equal("Cat", TextOf("GameMenuMain/root/SkinCollectionView(Clone)/Panel/petName"));
        Assert.True(GameMenuMain.Instance.HaveSkinCollection());
        Press("GameMenuMain/root/SkinCollectionView(Clone)/Panel/Close");
        Assert.False(GameMenuMain.Instance.HaveSkinCollection());
    }

    // 15 levels a world, 3 worlds a planet: after 45 cleared levels the player is on planet 1, which
    // stays locked (and asks to be unlocked on entering the map) until the world after planet 0 is unlocked.
    [Fact]
    public void ThePlanetAfterFortyFiveLevelsIsTheOneToUnlock()
    {
        StartMap(45, 0);
        Assert.Equal(0, GameLevelManager.Instance.ChangeLevelToPlanet(44));
        Assert.Equal(1, GameLevelManager.Instance.ChangeLevelToPlanet(45));
        Assert.True(GameMenuMain.Instance.NeedUnlockEnteringMap(45));
        Assert.False(GameMenuMain.Instance.NeedUnlockEnteringMap(44));
        UserStatusManager.Instance.SetUnlockWorld(3);
        Assert.False(GameMenuMain.Instance.NeedUnlockEnteringMap(45));
    }

    [Fact]
    public void APickedBoosterIsPlacedOnTheBoardAndUsedUp()
    {
        StartMap(0, 0);
        UserItemManager.Instance.AddItem(402, 1);
        EnterFirstWorld();
        Press("GameMenuMain/WorldView/LevelRoot/Level1");
        Press("GameMenuMain/root/LoadLevelView(Clone)/Panel/Boost402");
        Press("GameMenuMain/root/LoadLevelView(Clone)/Panel/Play");
        EngineLoop.Run(3f);
        Assert.Equal(0, UserItemManager.Instance.GetCount(402));
        Assert.NotNull(Get("PuzzleNodeItemArea3"));
    }

    // Registered today, the player sees the starter pack's countdown to 3 days after registration; registered 4 days
    // ago, no button.
    [Fact]
    public void TheStarterPackButtonCountsDownThreeDaysFromRegistration()
    {
        StartMap(0, 0);
        Assert.Equal("2D 23H\nRemaining", TextOf("GameMenuMain/mapHud/SellEventButton/CountDown"));
        string key = UserStatusManager.Instance.GetCurrentUserId() + "_Status.RegisterDate";
        PlayerPrefs.SetString(key, DateTime.Now.AddDays(-4).Ticks.ToString());
        EngineLoop.LoadScene("GameMenuMain");
        EngineLoop.Run(1f);
        Assert.Null(Get("GameMenuMain/mapHud/SellEventButton"));
    }

    [Fact]
    public void TheStarterPackBuyEndsUnpaidAndCloseHidesIt()
    {
        StartMap(0, 30);
        Press("GameMenuMain/mapHud/SellEventButton");
        Press("GameMenuMain/mapHud/SellEventView/BuyBtn");
        Assert.NotNull(Get("FailPurchaseView(Clone)"));
        Assert.Equal(30, UserItemManager.Instance.GetCount(1));
        Press("GameMenuMain/mapHud/SellEventView/CloseBtn");
        Assert.Null(Get("GameMenuMain/mapHud/SellEventView"));
        Assert.NotNull(Get("GameMenuMain/mapHud/SellEventButton"));
    }

    // The mail tab slides the side menu out and shows the inbox, empty with no friends; the shield slides it back.
    [Fact]
    public void TheMailTabSlidesTheSideMenuOutWithTheInboxAndTheShieldBack()
    {
        StartMap(0, 0);
        Transform menu = Get("GameMenuMain/RightColume").transform;
        Press("GameMenuMain/RightColume/Tabs/MailTab");
        Assert.Equal(-300f, menu.localPosition.x);
        Assert.NotNull(Get("GameMenuMain/RightColume/Views/MailView/emptyGroup"));
        Assert.Null(Get("GameMenuMain/RightColume/Views/MailView/nonEmptyGroup"));
        Press("GameMenuMain/RightColume/shield");
        Assert.Equal(0f, menu.localPosition.x);
        Assert.Null(Get("GameMenuMain/RightColume/Views/MailView"));
    }

    [Fact]
    public void TheNewsTabListsTheNoticesOfTheGameData()
    {
        StartMap(0, 0);
        Press("GameMenuMain/RightColume/Tabs/NewsTab");
        UISystemNoticeCell[] cells = Get("GameMenuMain/RightColume/Views/NewsView").GetComponentsInChildren<UISystemNoticeCell>();
        Assert.Equal(new[] { "Welcome", "Sunflower event", "Themes" }, Array.ConvertAll(cells, c => c.title.text));
    }

    // Every ten seconds on the map the player's icon shows a speech bubble, for five seconds.
    [Fact]
    public void ThePlayerIconShowsABubbleForFiveSeconds()
    {
        StartMap(0, 0);
        Assert.NotEmpty(WaitFor("GameMenuMain/PlayerIcon/Bubble").GetComponent<Text>().text);
        EngineLoop.Run(6f);
        Assert.Null(Get("GameMenuMain/PlayerIcon/Bubble"));
    }

    // The far layer follows the planet list's scroll at 0.3 of its speed, the clouds at 0.6.
    [Fact]
    public void TheBackgroundFollowsThePlanetList()
    {
        StartMap(0, 0);
        Transform grid = Get("GameMenuMain/PlanetIndex/planetGrid").transform;
        UIPlanetBackground background = Get("GameMenuMain/PlanetBackground").GetComponent<UIPlanetBackground>();
        grid.localPosition = Vector3.zero;
        EngineLoop.Frame();
        float back = background.mostBackGroup.localPosition.y;
        float clouds = background.cloudGroup.localPosition.y;
        grid.localPosition = new Vector3(0f, 100f, 0f);
        EngineLoop.Frame();
        Assert.Equal(30f, background.mostBackGroup.localPosition.y - back, 3);
        Assert.Equal(60f, background.cloudGroup.localPosition.y - clouds, 3);
    }

    // The Facebook button opens the connect offer with its reward; its LogIn signs in, which closes it and pays the
    // reward once; after that LogIn pays nothing more, and Close closes it.
    [Fact]
    public void TheFacebookButtonOffersTheConnectRewardThatLogInPaysOnce()
    {
        StartMap(1, 0);
        Press("GameMenuMain/FacebookTrigger");
        Assert.Equal("+100", TextOf("GameMenuMain/root/FacebookTriggerView/earning"));
        Press("GameMenuMain/root/FacebookTriggerView/LogIn");
        Assert.Null(Get("GameMenuMain/root/FacebookTriggerView"));
        Assert.Equal("x100", TextOf("GameMenuMain/root/CommonPopUpView/rewardGroup/rewardGrid/RewardCell(Clone)/number"));
        Assert.Equal(100, UserItemManager.Instance.GetCount(1));
        Press("GameMenuMain/root/CommonPopUpView/Close");

        Press("GameMenuMain/FacebookTrigger");
        Press("GameMenuMain/root/FacebookTriggerView/LogIn");
        Assert.Equal(100, UserItemManager.Instance.GetCount(1));
        Press("GameMenuMain/root/FacebookTriggerView/Close");
        Assert.Null(Get("GameMenuMain/root/FacebookTriggerView"));
    }
}
