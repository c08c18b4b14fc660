using LitJson;
using UnityEngine;
using UnityGame.Core;

namespace UnityGame.Utility
{
    /// <summary>
    /// The localised text table, read from Resources/Text/TextData (JSON:
    /// <c>{ "key": { "ja": "...", "en": "..." } }</c>). Languages other than Japanese read English.
    /// </summary>
    public static class TextData
    {
        private const string Path = "Text/TextData";

        private static TextAsset _Asset;
        private static JsonData _Table;

        /// <summary>
        /// The text for <paramref name="key"/> in the app's language; the key itself when the
        /// table has no such entry, so a missing text shows up on screen.
        /// </summary>
        public static string Get(string key)
        {
            // Parsed again only when the loaded asset changes (e.g. after the host resets).
            var asset = Resources.Load<TextAsset>(Path);
            if (asset != _Asset)
            {
                _Asset = asset;
                _Table = JsonMapper.ToObject(asset.text);
            }
            if (string.IsNullOrEmpty(key) || !_Table.ContainsKey(key))
            {
                return key;
            }

            var texts = _Table[key];
            var lang = AppLanguage.Language == SystemLanguage.Japanese ? "ja" : "en";
            return (string)(texts.ContainsKey(lang) ? texts[lang] : texts["en"]);
        }
    }
}
