// Stand-in for I2 Localization: term lookup from an optional "I2Terms" text asset (lines "term=text") and the current language.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string currentLanguage = "English (United States)";

        public static string CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                currentLanguage = value;
            }
        }
    }

    public static class ScriptLocalization
    {
        static TextAsset termsAsset;
        static Dictionary<string, string> terms = new Dictionary<string, string>();

        /// <summary>
        /// The term's text from Resources "I2Terms" if that file has it, else the term itself.
        /// </summary>
        public static string Get(string term)
        {
            TextAsset asset = Resources.Load<TextAsset>("I2Terms");
            if (!ReferenceEquals(asset, termsAsset))
            {
                termsAsset = asset;
                terms = ReadTerms(asset);
            }
            string text;
            if (term != null && terms.TryGetValue(term, out text))
            {
                return text;
            }
            return term;
        }

        static Dictionary<string, string> ReadTerms(TextAsset asset)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (asset == null)
            {
                return result;
            }
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    result[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            }
            return result;
        }
    }
}
