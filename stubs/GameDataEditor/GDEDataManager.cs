// Stand-in for Game Data Editor's data manager: records loaded from a JSON text asset, changed values kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEDataManager
    {
        const string SchemaField = "_gdeSchema";

        static Dictionary<string, object> dataDictionary = new Dictionary<string, object>();

        /// <summary>
        /// Loads the records from the asset's text: { "<key>": { "_gdeSchema": "<Schema>",
        /// "<field>": value, ... }, ... }. Returns false (keeping the records loaded before) when
        /// the asset is missing or its text is not a JSON object. Only plain JSON is read, so
        /// encrypted must be false.
        /// </summary>
        public static bool Init(TextAsset dataFile, bool encrypted = false)
        {
            if (dataFile == null || encrypted)
            {
                return false;
            }
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(dataFile.text) as Dictionary<string, object>;
            if (data == null)
            {
                return false;
            }
            dataDictionary = data;
            return true;
        }

        /// <summary>The record stored under key; null and false if there is none.</summary>
        public static bool Get(string key, out Dictionary<string, object> data)
        {
            object value;
            if (key != null && dataDictionary.TryGetValue(key, out value))
            {
                data = value as Dictionary<string, object>;
                return data != null;
            }
            data = null;
            return false;
        }

        /// <summary>Every record whose "_gdeSchema" is schema, by record key; false if none.</summary>
        public static bool GetAllDataBySchema(string schema, out Dictionary<string, object> data)
        {
            data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in dataDictionary)
            {
                Dictionary<string, object> record = pair.Value as Dictionary<string, object>;
                string recordSchema;
                if (record != null && record.TryGetString(SchemaField, out recordSchema) && recordSchema == schema)
                {
                    data.Add(pair.Key, record);
                }
            }
            return data.Count > 0;
        }

        /// <summary>The saved value under key ("<item>_<field>"), or defaultVal if none is saved.</summary>
        public static int GetInt(string key, int defaultVal)
        {
            return PlayerPrefs.GetInt(key, defaultVal);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static string GetString(string key, string defaultVal)
        {
            return PlayerPrefs.GetString(key, defaultVal);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>Deletes the saved value of the item's field, so the record's own value applies again.</summary>
        public static void ResetToDefault(string itemName, string fieldName)
        {
            PlayerPrefs.DeleteKey(itemName + "_" + fieldName);
        }
    }
}
