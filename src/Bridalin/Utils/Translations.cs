/*
 * Keeps the current language and a table of texts by key, parsed from a JSON object. Translate and
 * TranslateFormat read texts from that table.
 */
using System.Collections.Generic;
using MiniJSON;

namespace Bridalin.Utils
{
    /// <summary>
    /// The key/text table of the current language, loaded from the server's lang file.
    /// A missing key translates to itself.
    /// </summary>
    public class Translations
    {
        public enum LANG { en, ru }

        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LANG Lang { get; private set; }

        public static void setLang(LANG lang)
        {
            Lang = lang;
        }

        public static void ParseString(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            // Input that is not a JSON object leaves the previous table in place.
            if (dict == null) return;
            // A fresh table replaces the old one, so keys from an earlier file do not linger.
            texts = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in dict)
            {
                // A null value becomes an empty text; any other value is stored as its ToString.
                texts[pair.Key] = pair.Value == null ? string.Empty : pair.Value.ToString();
            }
        }

        public static string Translate(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }

        public static string TranslateFormat(string key, params object[] args)
        {
            return string.Format(Translate(key), args);
        }
    }
}
