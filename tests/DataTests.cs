/*
 * Checks the game data that ships in the local bundles, each test starting over on a fresh save.
 * LoadShippedData runs the asset manager's download until it reports done, then loads the GDE
 * data. The facts then go through the managers built on that data: login bonus, welcome-back
 * arrays, coin packs, game values and arrays, and the sunflower reward steps.
 */
using System.Collections.Generic;
using System.IO;
using GameDataEditor;
using MiniJSON;
using UnityEngine;
using Xunit;

public class DataTests
{
    // Loads the shipped data as the start does: the remote host fails, the local bundles load,
    // then the GDE data is read from its bundle.
    static void LoadShippedData()
    {
        GameFixture.Start();
        GameAssetManager assets = CitrusFramework.Singleton<GameAssetManager>.Instance;
        assets.StartDownloading();
        // At most 900 frames; at the 30 frames per game second the fixture's waits use, that is 30
        // game seconds.
        for (int i = 0; i < 900 && !assets.IsDownloadEnd(); i++)
        {
            EngineLoop.Frame();
        }
        // Failing here names the stalled download instead of letting later lookups fail on data
        // that never loaded.
        Assert.True(assets.IsDownloadEnd());
        GDEDataManagerEx.InitData("assets/abbundlesource/gde_data");
        Assert.True(GDEDataManagerEx.GotData());
    }

    [Fact]
    public void EveryDayOfTheDailyBonusHasCountsForItsItems()
    {
        LoadShippedData();
        Dictionary<int, GameDataManager.IDataWrapper> bonusDic = GameLoginBonusManager.Instance.BonusDic;
        for (int day = 1; day <= 7; day++)
        {
            // Days 1 to 7 map to keys 0 to 6, so day 3 reads key 2.
            GameDataLoginBonus bonus = bonusDic[(day - 1) % 7] as GameDataLoginBonus;
            Assert.NotEmpty(bonus.RewardIds);
            // Counts are paired with ids by position, so the two lists must be the same length.
            Assert.Equal(bonus.RewardIds.Count, bonus.RewardCounts.Count);
            foreach (int itemId in bonus.RewardIds)
            {
                // Each reward id must resolve to an item known to the item manager.
                Assert.NotNull(GameItemManager.Instance.GetItem(itemId));
            }
        }
    }

    [Fact]
    public void EachWelcomeBackGiftHasCoinsHammersLivesAndHours()
    {
        LoadShippedData();
        for (int rewardIndex = 6; rewardIndex <= 8; rewardIndex++)
        {
            // Welcome-back rewards at indexes 6, 7 and 8 each hold exactly four entries.
            Assert.Equal(4, GameArrayManager.Instance.GetWelcomeBackReward(rewardIndex).Count);
        }
        // The first entry grows from the smallest gift (index 6) to the largest (index 8).
        Assert.True(GameArrayManager.Instance.GetWelcomeBackReward(8)[0] > GameArrayManager.Instance.GetWelcomeBackReward(6)[0]);
    }

    [Fact]
    public void ACoinPackIsFoundByItsProductId()
    {
        LoadShippedData();
        GameDataDiamond pack = GameDiamondManager.Instance.GetDiamondDataByItemId("com.keplerlite.diamond2");
        Assert.Equal(550, pack.diamondInformation.Diamond);
        Assert.Equal(4.99f, pack.diamondInformation.Price);
        // The weekly card id gives no result from this lookup, though it shares the coin packs' id
        // prefix.
        Assert.Null(GameDiamondManager.Instance.GetDiamondDataByItemId("com.keplerlite.weeklycard"));
    }

    [Fact]
    public void EveryValueAndArrayTheGameNamesIsShipped()
    {
        LoadShippedData();
        // Bare numbers and named constants are checked alike: each id must give a non-null value.
        int[] valueIds =
        {
            3, 11, 34, 57, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101, 114,
            GameValueSection.HEART_MONEY_UNIT, GameValueSection.MAX_HEART_FOR_USER,
            GameValueSection.MAX_FREE_STAMINA_VIDEO, GameValueSection.MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO,
            GameValueSection.MIN_ACCUMULATE_PLAY_DAYS_NEW_PLAYER, GameValueSection.MAX_FREE_STAMINE_VIDEO_FOR_FIRST_DAY,
            GameValueSection.MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_FIRST_DAY, GameValueSection.MAX_FREE_STAMINA_VIDEO_FOR_PAYMENT,
            GameValueSection.MIN_CLEARED_LEVEL_FOR_STAMINA_VIDEO_FOR_PAYMENT, GameValueSection.MIN_ACCUMULATE_PLAY_DAYS_PAYMENTER,
            GameValueSection.MAX_FREE_STAMINE_VIDEO_FOR_PAYMENT, GameValueSection.MAX_FREE_STAMINE_VIDEO_INTERVAL_FOR_PAYMENT,
            (int)Data.GameValue.PlusStepPrice, (int)Data.GameValue.PlusStepDiscountPrice
        };
        foreach (int id in valueIds)
        {
            Assert.NotNull(GameValueManager.Instance.GetValue(id));
        }
        // Every member of the value type enum must also resolve.
        foreach (GameValueManager.GameValueType type in System.Enum.GetValues(typeof(GameValueManager.GameValueType)))
        {
            Assert.NotNull(GameValueManager.Instance.GetValue(type));
        }
        // The +5 moves discount applies only while the price is still the first (base) price.
        List<int> plusFive = (GameArrayManager.Instance.ArrayDic[(int)GameData.Array.PlusFiveCost] as GameDataArray).Value;
        Assert.Equal(GameValueManager.Instance.GetValue((int)Data.GameValue.PlusStepPrice).Value, plusFive[0]);
        foreach (int arrayId in new[] { 4, 5, (int)GameArrayManager.ArrayType.LevelValue, (int)GameData.Array.RemoveAd })
        {
            Assert.NotEmpty((GameArrayManager.Instance.ArrayDic[arrayId] as GameDataArray).Value);
        }
        // Array 5's first entry is a level that must ask for Facebook; the level after it must
        // not.
        int fbLevel = (GameArrayManager.Instance.ArrayDic[5] as GameDataArray).Value[0];
        Assert.True(GameArrayManager.Instance.NeedFBInLevel(fbLevel));
        Assert.False(GameArrayManager.Instance.NeedFBInLevel(fbLevel + 1));
    }

    [Fact]
    public void SunflowerTotalsReachRewardStepsInOrder()
    {
        LoadShippedData();
        GameEventManager events = GameEventManager.Instance;
        int count = events.GetTotalRewardCount();
        Assert.True(count >= 3);
        int second = events.GetEventData(1).Flower;
        // A flower total one short of the second step's Flower is still reward level 1; reaching
        // it exactly gives level 2.
        Assert.Equal(1, events.GetRewardLevel(second - 1));
        Assert.Equal(2, events.GetRewardLevel(second));
        // The last step's flower total gives the top level, equal to the reward count.
        Assert.Equal(count, events.GetRewardLevel(events.GetEventData(count - 1).Flower));
        // An index past the last step gives the same object as the last one: with 3 steps, index 3
        // returns step 2.
        Assert.Same(events.GetEventData(count - 1), events.GetEventData(count));
    }
}
