// Stand-in for Unity's PlayerPrefs: typed values by key, kept in PlayerPrefs.json in the save folder, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values live in a dictionary read lazily from the save folder and read again whenever that
    /// folder changes; unlike Unity, this stub has no Save, HasKey, DeleteAll or float methods.
    /// </summary>
    public static class PlayerPrefs
    {
        // Values are stored as "i:<int>" or "s:<string>".
        private static Dictionary<string, string> sValues;
        private static string sFile;

        private static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.sPersistentDataPath, "PlayerPrefs.json");
                if (sValues == null || sFile != file)
                {
                    sFile = file;
                    sValues = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        private static void Write()
        {
            File.WriteAllText(sFile, JsonSerializer.Serialize(sValues));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            int result;
            if (Values.TryGetValue(key, out value) && value.StartsWith("i:") && int.TryParse(value.Substring(2), out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value;
            Write();
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            if (Values.TryGetValue(key, out value) && value.StartsWith("s:"))
            {
                return value.Substring(2);
            }
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        // Makes the next access read the save folder's file again.
        internal static void Reload()
        {
            sValues = null;
        }
    }
}
