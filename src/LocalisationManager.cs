using System.Collections.Generic;
using LitJson;
using UnityEngine;
using IxdaBex.Common;

/// <summary>
/// Looks up the game's strings for the language the Language preference holds. The strings ship
/// as Resources/strings.json: one object per language code, each mapping keys to text.
/// </summary>
[RequireComponent(typeof(Singleton))]
public class LocalisationManager : MonoBehaviour
{
    /// <summary>
    /// Codes in the order of Preferences.Language, so the preference's value indexes them.
    /// </summary>
    private static readonly string[] languageCodes = { "en", "zh", "de", "es", "fr", "it", "ja", "ko", "ms", "pt", "ru" };

    private Dictionary<string, Dictionary<string, string>> strings;

    public static LocalisationManager get()
    {
        return Singleton.get<LocalisationManager>();
    }

    public string languageCode()
    {
        return languageCodes[Preferences.getPreferenceValue<int>(Preferences.Key.Language)];
    }

    /// <summary>
    /// A key missing in the chosen language falls back to English, then to the key itself.
    /// </summary>
    public string GetLocalisedValue(string key)
    {
        if (strings == null)
        {
            strings = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(Resources.Load<TextAsset>("strings").text);
        }

        string value;
        if (TryGetValue(languageCode(), key, out value) || TryGetValue(languageCodes[0], key, out value))
        {
            return value;
        }
        return key;
    }

    private bool TryGetValue(string language, string key, out string value)
    {
        Dictionary<string, string> table;
        value = null;
        return strings.TryGetValue(language, out table) && table.TryGetValue(key, out value);
    }
}
