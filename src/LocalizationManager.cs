/*
 * Holds the string tables of every language and the current language. Read loads one
 * LocalizationTable per language code through Resources, e.g. Localization/en-US. A key missing in
 * a language falls back to the default language, and a key missing there to the key itself. Setting Language raises OnLanguageChanged, which every
 * LocalizedTMP_Text follows.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public static class LocalizationManager
{
    private const string RESOURCES_FOLDER = "Resources/";

    public static readonly AEvent OnLanguageChanged = new AEvent();

    private static readonly Dictionary<string, Dictionary<string, string>> m_Tables = new Dictionary<string, Dictionary<string, string>>();
    private static string m_Language = LocalizationCodes.DEFAULT;

    public static string Language
    {
        get { return m_Language; }
        set
        {
            string t_language = string.IsNullOrEmpty(value) ? LocalizationCodes.DEFAULT : value;
            if (t_language != m_Language)
            {
                m_Language = t_language;
                OnLanguageChanged.Invoke();
            }
        }
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Takes the asset folder ("Assets/Resources/Localization") and loads each language's table
    /// from the matching Resources path ("Localization/en-US").
    /// </summary>
    public static void Read(string path)
    {
        string t_folder = path.Replace('\\', '/').TrimEnd('/');
        int t_resourcesIndex = t_folder.IndexOf(RESOURCES_FOLDER);
        if (t_resourcesIndex >= 0)
        {
            t_folder = t_folder.Substring(t_resourcesIndex + RESOURCES_FOLDER.Length);
        }

        m_Tables.Clear();
        for (int i = 0; i < LocalizationCodes.LANGUAGE_ORDER.Count; i++)
        {
            string t_code = LocalizationCodes.LANGUAGE_ORDER[i];
            LocalizationTable t_asset = Resources.Load<LocalizationTable>(t_folder + "/" + t_code);
            if (t_asset != null)
            {
                Dictionary<string, string> t_table = new Dictionary<string, string>();
                for (int j = 0; j < t_asset.Entries.Count; j++)
                {
                    t_table[t_asset.Entries[j].Key] = t_asset.Entries[j].Text;
                }
                m_Tables[t_code] = t_table;
            }
        }
    }

    public static string GetText(string key)
    {
        return GetTextForLanguage(m_Language, key);
    }

    public static string GetTextForLanguage(string languageCode, string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        if (TryGetText(languageCode, key, out string t_text) || TryGetText(LocalizationCodes.DEFAULT, key, out t_text))
        {
            return t_text;
        }

        return key;
    }

    private static bool TryGetText(string languageCode, string key, out string text)
    {
        text = null;
        return languageCode != null && m_Tables.TryGetValue(languageCode, out Dictionary<string, string> t_table)
            && t_table != null && t_table.TryGetValue(key, out text);
    }
}
