/*
 * Loads a manifest of locales from Resources when constructed. SetLocale loads the chosen locale's
 * JSON table of key-to-format strings, falling back to the English entry for unknown codes. It
 * then sets IsInitialized and CurrentLocale and raises LocaleSwitched. Translate looks a key up in
 * the loaded table and formats it with any arguments. CurrentLocale starts as the system language
 * name, but no table is loaded until SetLocale runs, so Translate finds no keys before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Services.Localization
{
    public class LocalizationService : ILocalizationService, ILocalizationController
    {
        public event Action<string> LocaleSwitched = delegate {};

        public string CurrentLocale { get; private set; }

        public IEnumerable<string> SupportedLocales => _manifest.Keys.AsEnumerable();

        public bool IsInitialized { get; private set; }

        private const string MANIFEST_PATH = "Localization/locales.json";

        private readonly Dictionary<string, LocaleDescriptor> _manifest;

        private Dictionary<string, string> _localizationData = new Dictionary<string, string>();

        public LocalizationService()
        {
            IsInitialized = false;
            _manifest = GetManifest(MANIFEST_PATH);
            // The SystemLanguage enum name, for example "English". This is the same form SetLocale
            // uses for its fallback key.
            CurrentLocale = Application.systemLanguage.ToString();
        }

        public string GetLocaleName(string code)
        {
            // The dictionary indexer throws KeyNotFoundException for a code that is not in the
            // manifest.
            return _manifest[code].Name;
        }

        public string GetCodeOfLocale(string locale)
        {
            // The part of ResourcePath before its first '.', for example "en.json" gives "en". A
            // path with no '.' makes IndexOf return -1, so Substring throws.
            return _manifest[locale].ResourcePath.Substring(0, _manifest[locale].ResourcePath.IndexOf('.'));
        }

        public string GetIsoCodeOfLocale(string locale)
        {
            return _manifest[locale].CodeIso;
        }

        public bool HasTranslationFor(string key)
        {
            return _localizationData.ContainsKey(key);
        }

        /// <summary>
        /// A missing key is logged and the key itself is returned. With no values the format is
        /// returned unchanged, so braces in it are not parsed. Otherwise, for example, "Level {0}"
        /// with 5 gives "Level 5".
        /// </summary>
        public string Translate(string key, params object[] values)
        {
            string format;

            var keyPresent = _localizationData.TryGetValue(key, out format);

            if (keyPresent == false)
            {
                Debug.LogError($"[LocalizationService] Key '{key}' not found in locale '{CurrentLocale}'");
                return key;
            }

            string tValue = string.Empty;
            // cant use params keyworks if need to pass null as is value
            if (values == null || values.Length == 0)
            {
                tValue = format;
            }
            else
            {
                tValue = string.Format(format, values);
            }

            return tValue;
        }

        public void SetLocale(string code)
        {
            Debug.Log($"Switching locale to '{code}'");
            if (!_manifest.ContainsKey(code))
            {
                // If the manifest also lacks "English", the indexer below throws.
                code = SystemLanguage.English.ToString();
            }
            var locale = _manifest[code];
            // Resources.Load takes the path without a file extension.
            var path = $"Localization/locales/{locale.ResourcePath}";
            var file = Resources.Load<TextAsset>(path);

            if (file == null)
            {
                throw new Exception($"Failed to load localization data from '{locale.ResourcePath}'");
            }

            // Replaces the whole table, so no keys from the previous locale remain.
            _localizationData = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
            IsInitialized = true;
            CurrentLocale = code;
            LocaleSwitched(code);
        }

        private Dictionary<string, LocaleDescriptor> GetManifest(string path)
        {
            var manifestFile = Resources.Load<TextAsset>(path);
            if (manifestFile == null)
            {
                throw new Exception($"Failed to load localizations manifest from '{path}'");
            }

            return JsonConvert.DeserializeObject<Dictionary<string, LocaleDescriptor>>(Resources.Load<TextAsset>(path).text);
        }
    }
}

/// <summary>
/// One manifest entry: its display name, its file under Localization/locales, and its ISO 639-1
/// code, mapped from the JSON names shown.
/// </summary>
internal class LocaleDescriptor
{
    [JsonProperty("name")]
    public string Name;

    [JsonProperty("src")]
    public string ResourcePath;

    [JsonProperty("code_iso_639_1")]
    public string CodeIso;
}
