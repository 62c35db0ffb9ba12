/*
 * Answers text lookups by key, in the current language or a given one, against a table that is
 * parsed from the resource on the first lookup and then kept for the whole run. Setting
 * CurrentLanguage stores the code and raises OnLanguageChanged, so that listening text components
 * can redraw themselves.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's texts in every language, read from the "Localization" text asset: one object per
/// language code, each mapping keys to texts. A missing key gives the key itself.
/// </summary>
public static class Localization
{
    private static Dictionary<string, Dictionary<string, string>> languages;
    private static string currentLanguage = "en";

    /// <summary>
    /// The event starts with an empty handler, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event Action<string> OnLanguageChanged = (string a) => { };

    public static string CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            // The value is stored and announced even when it equals the current one. It is not
            // checked against the table, so with an unknown code every lookup returns its key.
            currentLanguage = value;
            OnLanguageChanged(value);
        }
    }

    private static Dictionary<string, Dictionary<string, string>> Languages
    {
        get
        {
            if (languages == null)
            {
                languages = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                    Resources.Load<TextAsset>("Localization").text);
            }
            return languages;
        }
    }

    public static bool HasString(string key)
    {
        return Languages.TryGetValue(currentLanguage, out var texts) && texts.ContainsKey(key);
    }

    public static string GetString(string key)
    {
        return GetString(currentLanguage, key);
    }

    public static string GetString(string language, string key)
    {
        // When either the language or the key is missing, the key comes back. For example,
        // GetString("xx", "Popup.WaitingToConnect.3") with no "xx" entry returns
        // "Popup.WaitingToConnect.3".
        return Languages.TryGetValue(language, out var texts) && texts.TryGetValue(key, out string text) ? text : key;
    }

    public static string GetStringFormatted(string key, params object[] args)
    {
        // The found text, or the key itself, is used as the format string, so its placeholders
        // must match args or string.Format throws.
        return string.Format(GetString(key), args);
    }

    public static string GetStringFormatted(string language, string key, params object[] args)
    {
        return string.Format(GetString(language, key), args);
    }
}
