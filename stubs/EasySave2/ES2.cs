// Stand-in for Easy Save 2: a file per name under Application.persistentDataPath holding tagged values as JSON.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace ES2Internal
{
    // The namespace exists so that its using line compiles; nothing in it is used.
    internal static class Unused
    {
    }
}

/// <summary>Reads the tagged values of one save file; a missing file has no tags.</summary>
public class ES2Reader
{
    readonly Dictionary<string, JsonElement> tags;

    ES2Reader(Dictionary<string, JsonElement> tags)
    {
        this.tags = tags;
    }

    /// <summary>Opens the file named name under Application.persistentDataPath (or an absolute path).</summary>
    public static ES2Reader Create(string name)
    {
        return new ES2Reader(ES2File.ReadTags(ES2File.PathOf(name)));
    }

    public bool TagExists(string tag)
    {
        return tags.ContainsKey(tag);
    }

    /// <summary>The dictionary saved under tag; throws KeyNotFoundException if there is none.</summary>
    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
    {
        return tags[tag].Deserialize<Dictionary<TKey, TValue>>();
    }
}

/// <summary>Collects tagged values for one save file; Save writes them over the file's same tags, keeping the others.</summary>
public class ES2Writer
{
    readonly string path;
    readonly Dictionary<string, JsonElement> tags;

    ES2Writer(string path)
    {
        this.path = path;
        tags = ES2File.ReadTags(path);
    }

    /// <summary>Opens the file named name under Application.persistentDataPath (or an absolute path).</summary>
    public static ES2Writer Create(string name)
    {
        return new ES2Writer(ES2File.PathOf(name));
    }

    public void Write<TKey, TValue>(Dictionary<TKey, TValue> data, string tag)
    {
        tags[tag] = JsonSerializer.SerializeToElement(data);
    }

    public void Save()
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, JsonSerializer.Serialize(tags));
    }
}

static class ES2File
{
    public static string PathOf(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    public static Dictionary<string, JsonElement> ReadTags(string path)
    {
        if (!File.Exists(path))
        {
            return new Dictionary<string, JsonElement>();
        }
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
    }
}
