using System;
using System.Collections.Generic;
using System.Globalization;
using GameDataEditor;

/// <summary>
/// Base of the game-data managers: reads the records of one schema from the loaded GDE data and
/// the fields of a record.
/// </summary>
public class GameDataManager
{
    /// <summary>
    /// A record handed out by a data manager.
    /// </summary>
    public interface IDataWrapper
    {
    }

    /// <summary>
    /// The records of the schema, keyed by their "id" field; empty while no data is loaded.
    /// </summary>
    protected static Dictionary<int, Dictionary<string, object>> LoadSchema(string schema)
    {
        Dictionary<int, Dictionary<string, object>> records = new Dictionary<int, Dictionary<string, object>>();
        Dictionary<string, object> all;
        if (GDEDataManager.GetAllDataBySchema(schema, out all))
        {
            foreach (KeyValuePair<string, object> pair in all)
            {
                Dictionary<string, object> record = (Dictionary<string, object>)pair.Value;
                records.Add(ReadInt(record, "id"), record);
            }
        }
        return records;
    }

    public static int ReadInt(Dictionary<string, object> record, string field)
    {
        int result;
        record.TryGetInt(field, out result);
        return result;
    }

    public static float ReadFloat(Dictionary<string, object> record, string field)
    {
        object value;
        if (record.TryGetValue(field, out value) && value != null)
        {
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
        return 0f;
    }

    public static bool ReadBool(Dictionary<string, object> record, string field)
    {
        object value;
        return record.TryGetValue(field, out value) && value is bool && (bool)value;
    }

    public static string ReadString(Dictionary<string, object> record, string field)
    {
        string result;
        record.TryGetString(field, out result);
        return result;
    }

    /// <summary>
    /// A list of whole numbers; empty when the field is missing.
    /// </summary>
    public static List<int> ReadIntList(Dictionary<string, object> record, string field)
    {
        List<int> result = new List<int>();
        object value;
        if (record.TryGetValue(field, out value) && value is List<object>)
        {
            foreach (object entry in (List<object>)value)
            {
                result.Add(Convert.ToInt32(entry, CultureInfo.InvariantCulture));
            }
        }
        return result;
    }
}
