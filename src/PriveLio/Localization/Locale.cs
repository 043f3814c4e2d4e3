using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace PriveLio.Localization
{
    /// <summary>
    /// UI strings from Resources/Locale (a JSON object of key to text), read on first use.
    /// </summary>
    public static class Locale
    {
        static Dictionary<string, string> strings;

        // The text for key, or the key itself when there is none.
        public static string GetString(string key)
        {
            if (strings == null)
            {
                var file = Resources.Load<TextAsset>("Locale");
                strings = file != null ? JsonReader.Deserialize<Dictionary<string, string>>(file.text) : new Dictionary<string, string>();
            }
            string text;
            return key != null && strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
