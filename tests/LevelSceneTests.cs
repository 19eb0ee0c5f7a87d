using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

public class LevelSceneTests
{
    // Loads the shipped game data as the start scene does, then opens the level scene on level 1
    // and lets its target intro finish.
    static GameMain StartLevelOne(params int[] startBoosters)
    {
        return StartLevel(false, startBoosters);
    }

    // The same for a sunflower event level (the next one of the track) or a normal level.
    static GameMain StartLevel(bool sunflower, params int[] startBoosters)
    {
        return StartLevel(sunflower, startBoosters, false);
    }

    // keepSave: on the save of the fixture already started, else on a fresh one.
    static GameMain StartLevel(bool sunflower, int[] startBoosters, bool keepSave)
    {
        if (!keepSave)
        {
            GameFixture.Start();
        }
        GameFixture.LoadGameData();
        NetworkHost.Instance.iapController.Init();
        UserStatusManager.Instance.SetLastVisitedLevel(1);
        GameLevelManager.Instance.GoLevelItems.AddRange(startBoosters);
        GameLevelManager.Instance.IsSpecialLevel = sunflower;
        UserStatusManager.Instance.TryAddSunflowerTicket(sunflower ? 2 - UserStatusManager.Instance.GetSunflowerTicket() : 0);
        EngineLoop.LoadScene("GameMain");
        EngineLoop.Run(3f);
        return GameMain.Instance;
    }

    static PuzzleNodeInstance NodeAt(int x, int y)
    {
        return GameMain.Instance.GetScene().GetBlock(x, y).StayingNode;
    }

    // Taps the piece on board cell (x, y); row 0 is the top row.
    static void Tap(int x, int y)
    {
        EngineLoop.Click(NodeAt(x, y).SceneNode.gameObject);
    }

    // Level 1's board rows are RRBGY / BGYRB / GYBRG / YBGYR / RGRBY with 20 moves and 10 reds to
    // collect. The reds at (3,1) and (3,2) form a group under the green at (3,0).
    [Fact]
    public void TappingAGroupPopsItSpendsAMoveCountsTheTargetAndTheColumnFalls()
    {
        GameMain main = StartLevelOne();
        Assert.True(main.CanPlayerClick());
        PuzzleNodeInstance green = NodeAt(3, 0);

        Tap(3, 1);
        Assert.Equal(19, main.Level.GetLimitCounter(GameMain.LimitType.Move));
        EngineLoop.Run(6f);

        Assert.Equal(8, main.Level.GetTargetCounter(0));
        Assert.True(main.Level.GameScore > 0);
        Assert.Same(green, NodeAt(3, 2));
        Assert.NotNull(NodeAt(3, 0));
        Assert.True(main.CanPlayerClick());
    }

    [Fact]
    public void ALonePieceDoesNotPopAndCostsNoMove()
    {
        GameMain main = StartLevelOne();
        PuzzleNodeInstance yellow = NodeAt(4, 0);

        Tap(4, 0);
        EngineLoop.Run(1f);

        Assert.Equal(20, main.Level.GetLimitCounter(GameMain.LimitType.Move));
        Assert.Same(yellow, NodeAt(4, 0));
        Assert.True(main.CanPlayerClick());
    }

    [Fact]
    public void TheHammerPopsThePickedPieceAndSpendsOneHammerButNoMove()
    {
        GameMain main = StartLevelOne();
        UserItemManager.Instance.AddItem(401, 2);
        PuzzleNodeInstance yellow = NodeAt(4, 0);

        EngineLoop.Click(EngineLoop.Find("Hammer"));
        Assert.True(main.IsPicking());
        Tap(4, 0);
        EngineLoop.Run(2f);

        Assert.Equal(1, UserItemManager.Instance.GetCount(401));
        Assert.Equal(20, main.Level.GetLimitCounter(GameMain.LimitType.Move));
        Assert.NotSame(yellow, NodeAt(4, 0));
        Assert.True(main.CanPlayerClick());
    }

    // Runs frames until the condition holds (at most the given game seconds).
    static bool RunUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++)
        {
            EngineLoop.Frame();
        }
        return done();
    }

    // The largest poppable group on the board, preferring the colour asked for; null when none.
    static PuzzleNodeInstance BestGroup(PuzzleNodeInstance.NodeValue prefer, bool avoid)
    {
        PuzzleNodeInstance best = null;
        int bestScore = 0;
        foreach (PuzzleBlock b in GameMain.Instance.GetScene().PuzzleBlocks)
        {
            PuzzleNodeInstance node = b.StayingNode;
            if (node == null || node.SceneNode == null || !node.IsNormalNode())
            {
                continue;
            }
            PuzzlePopGroupClick group = new PuzzlePopGroupClick(node, 1);
            if (!group.CanPop())
            {
                continue;
            }
            bool match = node.Value == prefer;
            int score = group.PopList.Count + (match == !avoid ? 100 : 0);
            if (score > bestScore)
            {
                bestScore = score;
                best = node;
            }
        }
        return best;
    }

    // Taps the best group and waits until the player may tap again or the level is ending.
    static void TapGroup(PuzzleNodeInstance.NodeValue prefer, bool avoid)
    {
        GameMain main = GameMain.Instance;
        EngineLoop.Click(BestGroup(prefer, avoid).SceneNode.gameObject);
        RunUntil(() => main.CanPlayerClick() || main.State != GameMain.GameState.Running, 10f);
    }

    // The button there is open and takes presses (popups turn theirs off while they move in).
    static bool Pressable(string path)
    {
        return Get(path) != null && Get(path).GetComponent<Button>().enabled;
    }

    // From a fresh start: the day-one bonus is collected and the start screen's "Level 1" opens the level. The life it
    // charges at the cap starts the refill timer: it comes back once the refill time has passed.
    [Fact]
    public void LevelOneOnTheStartScreenOpensTheLevelAndItsLifeComesBackAfterTheRefillTime()
    {
        GameFixture.Start();
        EngineLoop.LoadScene("GameInitLoading");
        Assert.True(RunUntil(() => EngineLoop.Find("Collect") != null, 15f));
        EngineLoop.Click(EngineLoop.Find("Collect"));
        Assert.True(RunUntil(() => EngineLoop.Find("JumpToNextScene1") != null, 10f));
        Assert.Equal("Level 1", EngineLoop.Find("JumpToNextScene1").GetComponentInChildren<Text>().text);
        int lives = UserItemManager.Instance.GetCount(4);

        EngineLoop.Click(EngineLoop.Find("JumpToNextScene1"));
        Assert.True(RunUntil(() => GameMain.Instance != null && GameMain.Instance.CanPlayerClick(), 10f));

        Assert.Equal("Lv.1", TextOf("puzzleHub/LevelNumber"));
        Assert.Equal("20", TextOf("puzzleHub/Moves/realNumber"));
        Assert.Equal(lives - 1, UserItemManager.Instance.GetCount(4));

        long refill = TimeSpan.FromMinutes(GameValueManager.Instance.GetValue(3).Value).Ticks;
        string key = UserStatusManager.Instance.GetCurrentUserId() + "_Status.StaminaTicksUTC";
        long started = UserStatusManager.Instance.GetStaminaTicks();
        PlayerPrefs.SetString(key, (started - refill + TimeSpan.FromMinutes(1).Ticks).ToString());
        UserStatusManager.Instance.RefreshStatus();
        Assert.Equal(lives - 1, UserItemManager.Instance.GetCount(4));
        PlayerPrefs.SetString(key, (started - refill).ToString());
        UserStatusManager.Instance.RefreshStatus();
        Assert.Equal(lives, UserItemManager.Instance.GetCount(4));
    }

    // Reds first until the ten reds are in: the left moves become items, the stars, score and the
    // star rewards are kept and the end screen names the level.
    [Fact]
    public void ReachingTheTargetWinsWithLastBonusStarsAndRewards()
    {
        GameMain main = StartLevelOne();
        int coins = UserItemManager.Instance.GetCount(1);
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => main.State == GameMain.GameState.None && Get("PuzzleGameEndUI/Next") != null, 30f), "no end screen; " + EngineLoop.LastError);
        Assert.True(main.Level.TrueForWin);

        Assert.Equal(0, main.Level.GetLimitCounter(GameMain.LimitType.Move));
        Assert.Equal("LEVEL 1", TextOf("PuzzleGameEndUI/levelNum"));
        Assert.Equal(1, UserStatusManager.Instance.GetClearedLevel());
        int stars = UserDataManager.Instance.LevelDataSave.GetLevelStarNum(1);
        Assert.True(stars >= 1);
        Assert.Equal(main.Level.GameScore, UserDataManager.Instance.LevelDataSave.GetLevelScores(1));
        Assert.Equal(coins + new[] { 0, 10, 30, 60 }[stars], UserItemManager.Instance.GetCount(1));
    }
    // Wins level 1 by popping reds first and waits for the end screen.
    static GameMain WinLevelOne()
    {
        GameMain main = StartLevelOne();
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => main.State == GameMain.GameState.None && Get("PuzzleGameEndUI/Next") != null, 30f), "no end screen; " + EngineLoop.LastError);
        return main;
    }

    // Wins level 1, counts the cleared levels as this many, presses Next and waits until the offer that then opens in
    // place of the next level has this button pressable.
    static void NextAtClearedLevel(int cleared, string offerButton)
    {
        WinLevelOne();
        // The start scene, which these tests skip, registers the menu pool with the reward popup.
        PoolManager.Init(Resources.Load("Pool/PoolMenu") as GameObject);
        UserStatusManager.Instance.TryToSetClearedLevel(cleared);
        EngineLoop.Click(Get("PuzzleGameEndUI/Next"));
        Assert.True(RunUntil(() => Pressable(offerButton), 10f), "no " + offerButton + "; " + EngineLoop.LastError);
    }

    // Next as soon as the end screen is there: the next level opens in place of the end screen.
    [Fact]
    public void NextOnTheEndScreenOpensLevelTwo()
    {
        WinLevelOne();
        EngineLoop.Click(Get("PuzzleGameEndUI/Next"));

        Assert.True(RunUntil(() => GameMain.Instance != null && GameMain.Instance.CanPlayerClick(), 15f), "no level 2; " + EngineLoop.LastError);
        Assert.Equal(2, UserStatusManager.Instance.GetLastVisitedLevel());
        Assert.Equal("Lv.2", TextOf("puzzleHub/LevelNumber"));
        Assert.Null(Get("PuzzleGameEndUI"));
    }

    // Next after a win that brings the cleared levels to a rating level (8) offers the rating in
    // place of the next level; Rate earns its coins, and the next level opens after.
    [Fact]
    public void NextAtARatingLevelOffersTheRatingWhoseRateEarnsCoins()
    {
        NextAtClearedLevel(8, "HiliteLayer/RatingView(Clone)/Panel/Rate");
        int coins = UserItemManager.Instance.GetCount(1);

        EngineLoop.Click(Get("HiliteLayer/RatingView(Clone)/Panel/Rate"));
        Assert.True(RunUntil(() => Get("HiliteLayer/CommonPopUpView/Close") != null, 10f), "no reward; " + EngineLoop.LastError);
        Assert.Equal(coins + 25, UserItemManager.Instance.GetCount(1));
        EngineLoop.Click(Get("HiliteLayer/CommonPopUpView/Close"));
        Assert.True(RunUntil(() => GameMain.Instance != null && GameMain.Instance.CanPlayerClick(), 20f), "no next level; " + EngineLoop.LastError);
        Assert.Equal("Lv.9", TextOf("puzzleHub/LevelNumber"));
    }

    // The other offers in place of the next level: at a remove-ads level (12) the offer opens the
    // coin shop; at a page-like level (14) liking earns coins once the game comes back.
    [Fact]
    public void NextAtAnAdsOrLikeLevelOffersTheShopOrThePage()
    {
        NextAtClearedLevel(12, "HiliteLayer/NoAdsView(Clone)/Panel/Shop");
        EngineLoop.Click(Get("HiliteLayer/NoAdsView(Clone)/Panel/Shop"));
        Assert.True(RunUntil(() => Get("HiliteLayer/DiamondView") != null, 5f), "no shop; " + EngineLoop.LastError);

        NextAtClearedLevel(14, "HiliteLayer/FBLikeView(Clone)/Panel/Like");
        int coins = UserItemManager.Instance.GetCount(1);
        EngineLoop.Click(Get("HiliteLayer/FBLikeView(Clone)/Panel/Like"));
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        Assert.True(RunUntil(() => Get("HiliteLayer/CommonPopUpView/Close") != null, 10f), "no reward; " + EngineLoop.LastError);
        Assert.Equal(coins + 25, UserItemManager.Instance.GetCount(1));
    }

    // Next after a win at a connect level (6) offers the Facebook sign-in; signing in there pays the connect reward
    // with its popup.
    [Fact]
    public void SigningInAtTheConnectPromptAfterAWinPaysTheConnectReward()
    {
        NextAtClearedLevel(6, "HiliteLayer/FBConnectView(Clone)/Panel/SignIn");
        int coins = UserItemManager.Instance.GetCount(1);
        EngineLoop.Click(Get("HiliteLayer/FBConnectView(Clone)/Panel/SignIn"));
        Assert.True(RunUntil(() => Get("HiliteLayer/CommonPopUpView/rewardGroup") != null, 5f), "no reward; " + EngineLoop.LastError);
        Assert.Equal("x100", TextOf("HiliteLayer/CommonPopUpView/rewardGroup/rewardGrid/RewardCell(Clone)/number"));
        Assert.Equal(coins + 100, UserItemManager.Instance.GetCount(1));
        Assert.Equal(2, UserStatusManager.Instance.GetFacebookReward());
    }

    // Next after the last level: the finish-all view says so, and closing it returns to the start.
    [Fact]
    public void NextAfterTheLastLevelShowsTheFinishAllView()
    {
        WinLevelOne();
        UserStatusManager.Instance.TryToSetClearedLevel(GameLevelManager.Instance.GetLevelCount());
        EngineLoop.Click(Get("PuzzleGameEndUI/Next"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/FinishAllLevelView(Clone)/Panel/Close"), 10f), "no finish view; " + EngineLoop.LastError);
        Assert.StartsWith("Memorable moment!", TextOf("HiliteLayer/FinishAllLevelView(Clone)/Panel/infoText"));

        EngineLoop.Click(Get("HiliteLayer/FinishAllLevelView(Clone)/Panel/Close"));
        Assert.True(RunUntil(() => EngineLoop.Find("GameInitLoading") != null, 20f), "no start screen; " + EngineLoop.LastError);
    }

    // Level 1 with one move left, spent on a group that is not red: the +5 offer opens.
    static GameMain RunOutOfMoves(int coins)
    {
        GameMain main = StartLevelOne();
        UserItemManager.Instance.AddItem(1, coins - UserItemManager.Instance.GetCount(1));
        main.AddMoveStep(19);
        TapGroup(PuzzleNodeInstance.NodeValue.Red, true);
        Assert.True(RunUntil(() => Pressable("PlusStepView/AddStep"), 15f), "no +5 offer; " + EngineLoop.LastError);
        return main;
    }

    [Fact]
    public void OutOfMovesBuysFiveMoreForCoins()
    {
        GameMain main = RunOutOfMoves(500);
        int coins = UserItemManager.Instance.GetCount(1);
        int price = ((GameDataArray)GameArrayManager.Instance.ArrayDic[(int)GameData.Array.PlusFiveCost]).Value[0];
        Assert.Equal(price.ToString(), TextOf("PlusStepView/normalPrice"));

        EngineLoop.Click(Get("PlusStepView/AddStep"));
        EngineLoop.Run(1f);

        Assert.Equal(coins - price, UserItemManager.Instance.GetCount(1));
        Assert.Equal("5", TextOf("puzzleHub/Moves/realNumber"));
        Assert.Null(Get("PlusStepView"));
        Assert.True(main.CanPlayerClick());
    }

    // Too few coins: the coin shop opens and nothing is spent; refusing the offer shows the fail
    // screen, whose retry spends a life and replays level 1.
    [Fact]
    public void TooFewCoinsOpensTheShopAndRefusingShowsTheFailScreenWhoseRetrySpendsALife()
    {
        GameMain main = RunOutOfMoves(0);
        UserItemManager.Instance.AddItem(4, 3);

        EngineLoop.Click(Get("PlusStepView/AddStep"));
        EngineLoop.Run(1f);
        Assert.NotNull(Get("HiliteLayer/DiamondView/Panel/CloseShop"));
        EngineLoop.Click(Get("HiliteLayer/DiamondView/Panel/CloseShop"));
        EngineLoop.Run(1f);
        Assert.Equal("0", TextOf("puzzleHub/Moves/realNumber"));
        Assert.Equal(0, UserItemManager.Instance.GetCount(1));

        EngineLoop.Click(Get("PlusStepView/Close"));
        Assert.True(RunUntil(() => Pressable("PuzzleGameFail/Retry"), 15f), "no fail screen; " + EngineLoop.LastError);
        Assert.Equal("Level 1", TextOf("PuzzleGameFail/LoseComment"));
        EngineLoop.Click(Get("PuzzleGameFail/Retry"));

        Assert.True(RunUntil(() => GameMain.Instance != main && GameMain.Instance != null && GameMain.Instance.CanPlayerClick(), 15f), "no retry; " + EngineLoop.LastError);
        Assert.Equal("20", TextOf("puzzleHub/Moves/realNumber"));
        Assert.Equal(2, UserItemManager.Instance.GetCount(4));
    }

    [Fact]
    public void HomeOnTheFailScreenReturnsToTheStartScreen()
    {
        RunOutOfMoves(0);
        EngineLoop.Click(Get("PlusStepView/Close"));
        Assert.True(RunUntil(() => Pressable("PuzzleGameFail/Close"), 15f), "no fail screen; " + EngineLoop.LastError);

        EngineLoop.Click(Get("PuzzleGameFail/Close"));

        // The start scene opens; on this first visit the day's bonus comes first.
        Assert.True(RunUntil(() => EngineLoop.Find("Collect") != null || EngineLoop.Find("JumpToNextScene1") != null, 20f), "no start screen; " + EngineLoop.LastError);
        Assert.NotNull(EngineLoop.Find("GameInitLoading"));
        Assert.Null(EngineLoop.Find("GameMain"));
    }

    // The level's settings: music and sound switch off and stay off; quit returns to the start scene.
    [Fact]
    public void PauseSwitchesMusicAndSoundAndQuitLeavesTheLevel()
    {
        StartLevelOne();
        EngineLoop.Click(Get("puzzleHub/pauseButton"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/SettingView1(Clone)/Panel/QuitGroup/Quit"), 5f), "no settings; " + EngineLoop.LastError);

        EngineLoop.Click(Get("HiliteLayer/SettingView1(Clone)/Panel/MusicGroup/MusicOn"));
        EngineLoop.Click(Get("HiliteLayer/SettingView1(Clone)/Panel/SoundGroup/SoundOn"));
        Assert.NotNull(Get("HiliteLayer/SettingView1(Clone)/Panel/MusicGroup/MusicOff"));
        Assert.False(UserStatusManager.Instance.GetMusicToggle());
        Assert.False(UserStatusManager.Instance.GetSoundToggle());
        EngineLoop.Click(Get("HiliteLayer/SettingView1(Clone)/Panel/QuitGroup/Quit"));

        Assert.True(RunUntil(() => EngineLoop.Find("Collect") != null || EngineLoop.Find("JumpToNextScene1") != null, 20f), "no start screen; " + EngineLoop.LastError);
        Assert.Null(EngineLoop.Find("GameMain"));
    }

    [Fact]
    public void PauseRetrySpendsALifeAndStartsTheLevelAgain()
    {
        GameMain main = StartLevelOne();
        UserItemManager.Instance.AddItem(4, 3);
        Tap(3, 1);
        Assert.True(RunUntil(() => main.CanPlayerClick(), 10f));
        EngineLoop.Click(Get("puzzleHub/pauseButton"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/SettingView1(Clone)/Panel/RetryGroup/Retry"), 5f), "no settings; " + EngineLoop.LastError);

        EngineLoop.Click(Get("HiliteLayer/SettingView1(Clone)/Panel/RetryGroup/Retry"));

        Assert.True(RunUntil(() => GameMain.Instance != main && GameMain.Instance != null && GameMain.Instance.CanPlayerClick(), 15f), "no retry; " + EngineLoop.LastError);
        Assert.Equal("20", TextOf("puzzleHub/Moves/realNumber"));
        Assert.Equal(2, UserItemManager.Instance.GetCount(4));
    }

    // No life left for a retry: the refill view's ask-friends signs in, and a player none of whose
    // friends plays gets the friend view's invite, which reopens it in invite mode.
    [Fact]
    public void AskingFriendsForLivesOffersTheInviteWhenNoFriendPlays()
    {
        StartLevelOne();
        // The sign-in pays the connect reward; its popup comes from the menu pool that the skipped start scene registers.
        PoolManager.Init(Resources.Load("Pool/PoolMenu") as GameObject);
        UserItemManager.Instance.TryRemoveItem(4, UserItemManager.Instance.GetCount(4));
        EngineLoop.Click(Get("puzzleHub/pauseButton"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/SettingView1(Clone)/Panel/RetryGroup/Retry"), 5f), "no settings; " + EngineLoop.LastError);
        EngineLoop.Click(Get("HiliteLayer/SettingView1(Clone)/Panel/RetryGroup/Retry"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/RestoreLifeView/Panel/AskFriends"), 5f), "no refill view; " + EngineLoop.LastError);

        EngineLoop.Click(Get("HiliteLayer/RestoreLifeView/Panel/AskFriends"));
        Assert.True(RunUntil(() => Pressable("HiliteLayer/FriendHelpView/Panel/inviteGroup/Invite"), 5f), "no friend view; " + EngineLoop.LastError);
        Assert.True(Facebook.Unity.FB.IsLoggedIn);
        Assert.NotNull(Get("HiliteLayer/FriendHelpView/Panel/warningText"));
        EngineLoop.Click(Get("HiliteLayer/FriendHelpView/Panel/inviteGroup/Invite"));
        Assert.True(RunUntil(() => Get("HiliteLayer/FriendHelpView/Panel/title") != null, 5f), "no invite; " + EngineLoop.LastError);
        Assert.Equal("Invite your friends to play!", TextOf("HiliteLayer/FriendHelpView/Panel/title"));
    }

    // With no hammer left, the hammer offers three for coins at the item's price.
    [Fact]
    public void WithNoHammerLeftTheHammerBuysThreeForCoins()
    {
        StartLevelOne();
        UserItemManager.Instance.AddItem(1, 500);
        int price = GameItemManager.Instance.GetItem(401).Value;
        Assert.Equal(0, UserItemManager.Instance.GetCount(401));

        EngineLoop.Click(Get("puzzleHub/HammerAnimator/Hammer"));
        Assert.True(RunUntil(() => Get("battleItemView/Buy") != null, 5f), "no offer; " + EngineLoop.LastError);
        Assert.Equal(price.ToString(), TextOf("battleItemView/price"));
        EngineLoop.Click(Get("battleItemView/Buy"));
        EngineLoop.Run(1f);

        Assert.Equal(3, UserItemManager.Instance.GetCount(401));
        Assert.Equal(500 - price, UserItemManager.Instance.GetCount(1));
        Assert.Null(Get("battleItemView"));
        Assert.Equal("3", TextOf("puzzleHub/HammerAnimator/Hammer/CountText"));
    }

    // A start booster picked before the level (402, the area bomb) is on the board when play starts.
    [Fact]
    public void AStartBoosterPutsItsItemOnTheBoard()
    {
        GameMain main = StartLevelOne(402);

        Assert.True(RunUntil(() => main.CanPlayerClick(), 5f));
        List<PuzzleBlockInstance> items = main.GetScene().GetItemBlocks(PuzzleNodeInstance.ItemType.None, false);
        Assert.Single(items);
        Assert.Equal(PuzzleNodeInstance.ItemType.Area3, items[0].StayingNode.Item);
        Assert.Equal(20, main.Level.GetLimitCounter(GameMain.LimitType.Move));
    }

    // Event level 1 (11001: 9 reds in 20 moves) costs a ticket; winning it adds its score as flowers,
    // sets the track's progress and grants the rewards whose flower count was crossed.
    [Fact]
    public void ASunflowerLevelSpendsATicketAndItsWinAddsFlowersAndProgress()
    {
        GameMain main = StartLevel(true);
        Assert.Equal(1, UserStatusManager.Instance.GetSunflowerTicket());
        Assert.Equal(11001, (int)main.Level.Id);
        int coins = UserItemManager.Instance.GetCount(1);
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => Get("HiliteLayer/SunflowerWinView(Clone)/Panel/Next") != null, 30f), "no win view; " + EngineLoop.LastError);

        int flowers = main.Level.GameScore;
        Assert.Equal(flowers, UserStatusManager.Instance.GetTotalSunflower());
        Assert.Equal(1, UserStatusManager.Instance.GetSunflowerProgress());
        // A won event level gives its ticket back.
        Assert.Equal(2, UserStatusManager.Instance.GetSunflowerTicket());
        Assert.Equal("LEVEL 1", TextOf("HiliteLayer/SunflowerWinView(Clone)/Panel/levelText"));
        Assert.True(flowers >= 10);
        Assert.True(UserItemManager.Instance.GetCount(1) >= coins + 20);
    }

    // Out of moves on an event level and the +5 refused: the event's fail view tells the flowers
    // still missing for the first reward (5000).
    [Fact]
    public void ASunflowerLevelLostShowsTheEventFailView()
    {
        GameMain main = StartLevel(true);
        main.AddMoveStep(19);
        TapGroup(PuzzleNodeInstance.NodeValue.Red, true);
        Assert.True(RunUntil(() => Get("PlusStepView/Close") != null, 15f), "no +5 offer; " + EngineLoop.LastError);
        EngineLoop.Click(Get("PlusStepView/Close"));

        Assert.True(RunUntil(() => Get("HiliteLayer/SunflowerFailView(Clone)/Panel/Close") != null, 15f), "no fail view; " + EngineLoop.LastError);
        Assert.Equal("5000", TextOf("HiliteLayer/SunflowerFailView(Clone)/Panel/flowerText"));
        Assert.Null(Get("PuzzleGameFail"));
        Assert.Equal(0, UserStatusManager.Instance.GetSunflowerProgress());
    }

    // The rules the jobs rest on.

    // Each move left at the win turns one normal piece into an item before the items pop.
    [Fact]
    public void EveryMoveLeftAtTheWinBecomesOneLastBonusItem()
    {
        GameMain main = StartLevelOne();
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => main.State == GameMain.GameState.LastBonusStart, 10f));
        int movesLeft = main.Level.GetLimitCounter(GameMain.LimitType.Move);
        Assert.True(movesLeft > 0);
        Assert.Empty(main.GetScene().GetItemBlocks(PuzzleNodeInstance.ItemType.None, false));

        Assert.True(RunUntil(() => main.State == GameMain.GameState.InLastBouns, 10f));

        Assert.Equal(movesLeft, main.GetScene().GetItemBlocks(PuzzleNodeInstance.ItemType.None, false).Count);
        Assert.Equal(0, main.Level.GetLimitCounter(GameMain.LimitType.Move));
    }

    // With two stars already saved for level 1, a win gives only the third star's reward (30 coins
    // and a hammer), or the repeat reward (5 coins) when it brings no new star.
    [Fact]
    public void AWinRewardsOnlyTheStarsAboveTheSavedOnes()
    {
        GameFixture.Start();
        UserDataManager.Instance.LevelDataSave.SetLevelStarNum(1, 2);
        GameMain main = StartLevel(false, new int[0], true);
        int coins = UserItemManager.Instance.GetCount(1);
        int hammers = UserItemManager.Instance.GetCount(401);
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => Get("PuzzleGameEndUI/Next") != null, 30f), "no end screen; " + EngineLoop.LastError);

        bool third = main.Level.GetStarsNum() == 3;
        Assert.Equal(coins + (third ? 30 : 5), UserItemManager.Instance.GetCount(1));
        Assert.Equal(hammers + (third ? 1 : 0), UserItemManager.Instance.GetCount(401));
    }

    // With 24 stars from levels 2 to 9, a win of level 1 passes the second chest's 25: the star bar
    // counts this level's stars in and Next waits until the chest, one hammer, is opened.
    [Fact]
    public void TheStarChestAtALaterThresholdOpensAndBringsBackNext()
    {
        GameMain main = StartLevelOne();
        for (int level = 2; level <= 9; level++)
        {
            UserDataManager.Instance.LevelDataSave.SetLevelStarNum(level, 3);
        }
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        int stars = main.Level.GetStarsNum();
        Assert.True(RunUntil(() => Get("PuzzleGameEndUI/StarText") != null && TextOf("PuzzleGameEndUI/StarText") == (14 + stars) + "/15", 30f), "no star bar; " + EngineLoop.LastError);
        Assert.Null(Get("PuzzleGameEndUI/Next"));

        Press("PuzzleGameEndUI/TreasureBoxButton");
        Assert.NotNull(Get("PuzzleGameEndUI/Next"));
        Assert.Equal("x1", TextOf("PuzzleGameEndUI/Gift/Amount"));
        Assert.Equal((stars - 1) + "/20", TextOf("PuzzleGameEndUI/StarText"));
    }

    // The same 24 stars from levels 2 to 9: the win of level 1 that passes 25 also grants that
    // chest's hammer, on top of the third star's one.
    [Fact]
    public void AWinOfAnEarlierLevelThatPassesAThresholdGrantsItsChest()
    {
        GameMain main = StartLevelOne();
        for (int level = 2; level <= 9; level++)
        {
            UserDataManager.Instance.LevelDataSave.SetLevelStarNum(level, 3);
        }
        int hammers = UserItemManager.Instance.GetCount(401);
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => Get("PuzzleGameEndUI/StarText") != null, 30f), "no end screen; " + EngineLoop.LastError);

        Assert.Equal(hammers + 1 + (main.Level.GetStarsNum() == 3 ? 1 : 0), UserItemManager.Instance.GetCount(401));
    }

    // Level 1 replayed with its three stars saved and the total at the first chest's 10: the win
    // pays only the repeat reward (5 coins), not that chest's 20 coins again, and the end screen's
    // bar stays at 0 of the next chest's 15 with Next shown and no chest to open.
    [Fact]
    public void AReplayWithNoNewStarGrantsNoChestAgain()
    {
        GameFixture.Start();
        for (int level = 1; level <= 3; level++)
        {
            UserDataManager.Instance.LevelDataSave.SetLevelStarNum(level, 3);
        }
        UserDataManager.Instance.LevelDataSave.SetLevelStarNum(4, 1);
        GameMain main = StartLevel(false, new int[0], true);
        int coins = UserItemManager.Instance.GetCount(1);
        while (main.State == GameMain.GameState.Running)
        {
            TapGroup(PuzzleNodeInstance.NodeValue.Red, false);
        }
        Assert.True(RunUntil(() => Get("PuzzleGameEndUI/StarText") != null, 30f), "no end screen; " + EngineLoop.LastError);
        EngineLoop.Run(8f);

        Assert.Equal(coins + 5, UserItemManager.Instance.GetCount(1));
        Assert.Equal("0/15", TextOf("PuzzleGameEndUI/StarText"));
        Assert.NotNull(Get("PuzzleGameEndUI/Next"));
    }

    // The +5 price climbs with each purchase in the level (90, 150, 250) and stays at the last one.
    [Fact]
    public void ThePlusFivePriceFollowsTheTableByUseCount()
    {
        GameMain main = RunOutOfMoves(2000);
        foreach (int price in new[] { 90, 150, 250, 250 })
        {
            Assert.Equal(price.ToString(), TextOf("PlusStepView/normalPrice"));
            int coins = UserItemManager.Instance.GetCount(1);
            EngineLoop.Click(Get("PlusStepView/AddStep"));
            Assert.Equal(coins - price, UserItemManager.Instance.GetCount(1));
            Assert.True(RunUntil(() => main.CanPlayerClick(), 5f));
            main.AddMoveStep(4);
            TapGroup(PuzzleNodeInstance.NodeValue.Red, true);
            Assert.True(RunUntil(() => Pressable("PlusStepView/AddStep"), 15f), "no +5 offer; " + EngineLoop.LastError);
        }
    }
}
