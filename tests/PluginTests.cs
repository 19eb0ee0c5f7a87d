using System.Collections.Generic;
using System.IO;
using System.Text;
using GameDataEditor;
using UnityEngine;
using Xunit;

public class PluginTests
{
    [Fact]
    public void GameDataRecordKeepsSetValuesOverItsDefaultsAcrossRuns()
    {
        string save = GameFixture.Start();
        string bundle = Path.Combine(save, "gde");
        Directory.CreateDirectory(bundle);
        File.WriteAllText(Path.Combine(bundle, "gde_data.json"), "{\"sword\": {\"_gdeSchema\": \"Item\", \"id\": 7, \"value\": 10}}");
        TextAsset data = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(bundle)).LoadAsset<TextAsset>("gde_data");
        Assert.True(GDEDataManager.Init(data, false));
        Dictionary<string, object> record;
        GDEDataManager.Get("sword", out record);

        GDEItemData item = new GDEItemData();
        item.LoadFromDict("sword", record);
        Assert.Equal(10, item.value);
        item.value = 25;

        GameFixture.Restart(save);
        GDEItemData again = new GDEItemData();
        again.LoadFromDict("sword", record);
        Assert.Equal(7, again.id);
        Assert.Equal(25, again.value);
        again.Reset_value();
        Assert.Equal(10, again.value);
        GDEItemData reloaded = new GDEItemData();
        reloaded.LoadFromDict("sword", record);
        Assert.Equal(10, reloaded.value);
    }
}
