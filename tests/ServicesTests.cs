using System.Collections.Generic;
using System.IO;
using Xunit;

// The game's links to its outside services: the theme table (the store path is tested from the coin shop).
public class ServicesTests
{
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
