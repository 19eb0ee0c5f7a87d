using System.Collections.Generic;
using System.IO;
using CitrusFramework;
using GameDataEditor;
using UnityEngine;
using Xunit;

// The game's links to its outside services: the store purchase path and the theme table.
public class ServicesTests
{
    static void LoadGameData()
    {
        WWW www = new WWW(Path.Combine(Application.streamingAssetsPath, "AssetBundles/gamedata"));
        GDEDataManager.Init(www.assetBundle.LoadAsset<TextAsset>("gde_data"));
    }

    // A coin-pack purchase goes to the store, which answers unpaid: no coins, input unblocked.
    // (Through NetworkHost.iapController: UIDiamondView's cells are not in the build yet.)
    [Fact]
    public void CoinPackPurchaseEndsUnpaidWithInputUnblocked()
    {
        GameFixture.Start();
        LoadGameData();
        NetworkHost.Instance.iapController.Init();
        EngineLoop.Run(0.2f);
        Assert.NotNull(NetworkHost.Instance.iapController.GetProductById("com.keplerlite.diamond1"));

        List<bool> blocks = new List<bool>();
        System.Action<BlockUserInput> onBlock = e => blocks.Add(e.bBlockInput);
        CitrusEventManager.instance.AddListener<BlockUserInput>(onBlock);
        int coins = UserItemManager.Instance.GetCount(1);

        NetworkHost.Instance.iapController.ProcessPayment(0.99f, "com.keplerlite.diamond1");
        Assert.Equal(new List<bool> { true }, blocks);
        EngineLoop.Run(0.2f);
        CitrusEventManager.instance.RemoveListener<BlockUserInput>(onBlock);

        Assert.Equal(new List<bool> { true, false }, blocks);
        Assert.Equal(coins, UserItemManager.Instance.GetCount(1));
    }

    // SetupTheme fills GameThemeArray with every theme of the shipped table, in order.
    [Fact]
    public void SetupThemeReadsTheShippedTable()
    {
        GameFixture.Start();
        NetworkHost.Instance.SetupTheme();

        string path = Path.Combine(GameFixture.Assets, "StreamingAssets/AssetBundles/themecontrol/themetable.json");
        List<string> expected = new List<string>();
        foreach (object entry in (List<object>)MiniJSON.Json.Deserialize(File.ReadAllText(path)))
        {
            expected.Add((string)((Dictionary<string, object>)entry)["ThemeName"]);
        }
        Assert.NotEmpty(expected);
        Assert.Equal(expected, NetworkHost.Instance.GameThemeArray.ConvertAll(t => t.ThemeName));
    }
}
