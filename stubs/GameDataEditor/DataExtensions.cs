// Stand-in for Game Data Editor's Dictionary<string,object> reading helpers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameDataEditor
{
    public static class DataExtensions
    {
        /// <summary>The value under key converted to int; 0 and false if absent or not a number.</summary>
        public static bool TryGetInt(this Dictionary<string, object> dict, string key, out int result)
        {
            result = 0;
            object value;
            if (!dict.TryGetValue(key, out value) || value == null)
            {
                return false;
            }
            try
            {
                result = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        /// <summary>The value under key as text; "" and false if absent.</summary>
        public static bool TryGetString(this Dictionary<string, object> dict, string key, out string result)
        {
            result = string.Empty;
            object value;
            if (!dict.TryGetValue(key, out value) || value == null)
            {
                return false;
            }
            result = value.ToString();
            return true;
        }
    }
}
