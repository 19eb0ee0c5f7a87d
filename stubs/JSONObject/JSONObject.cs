// Stand-in for the JSONObject class: a parsed JSON value with fields, number, bool, string and child list.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
    /// <summary>Number value as float (0 for other kinds).</summary>
    public float n;
    /// <summary>Bool value (false for other kinds).</summary>
    public bool b;
    /// <summary>String value (null for other kinds).</summary>
    public string str;
    /// <summary>Children of an array or the values of an object, in order.</summary>
    public List<JSONObject> list = new List<JSONObject>();
    // Field names of an object, in the order of list.
    List<string> keys = new List<string>();
    JsonValueKind kind = JsonValueKind.Null;
    string numberText;

    /// <summary>
    /// Parses the text. Text that is not JSON gives a null value (no fields, no children).
    /// maxDepth, storeExcessLevels and strict are accepted and not used.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(str))
            {
                Fill(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            kind = JsonValueKind.Null;
            list.Clear();
            keys.Clear();
        }
    }

    JSONObject(JsonElement e)
    {
        Fill(e);
    }

    void Fill(JsonElement e)
    {
        kind = e.ValueKind;
        switch (kind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                numberText = e.GetRawText();
                n = (float)e.GetDouble();
                break;
            case JsonValueKind.True:
                b = true;
                break;
        }
    }

    /// <summary>The value of field name of an object, or null if there is none.</summary>
    public JSONObject GetField(string name)
    {
        if (kind == JsonValueKind.Object)
        {
            int i = keys.IndexOf(name);
            if (i >= 0)
            {
                return list[i];
            }
        }
        return null;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    /// <summary>
    /// An object's fields as text: strings as they are, numbers as written in the JSON, bools as
    /// "True"/"False"; other kinds are left out.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        for (int i = 0; i < keys.Count; i++)
        {
            JSONObject v = list[i];
            switch (v.kind)
            {
                case JsonValueKind.String:
                    result[keys[i]] = v.str;
                    break;
                case JsonValueKind.Number:
                    result[keys[i]] = v.numberText;
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    result[keys[i]] = v.b.ToString(CultureInfo.InvariantCulture);
                    break;
            }
        }
        return result;
    }
}
