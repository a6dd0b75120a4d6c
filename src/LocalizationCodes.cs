/*
 * Defines culture-style language codes with English as DEFAULT, a display order and a Latin-script
 * subset. It also maps Unity's SystemLanguage to a code. Dutch, Norwegian, Swedish, Czech, Slovak
 * and Russian codes exist, but they are absent from LANGUAGE_ORDER and GetCodeForLanguage never
 * returns them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationCodes
{
    public const string ENGLISH = "en-US";
    public const string POLISH = "pl-PL";
    public const string FRENCH = "fr-FR";
    public const string GERMAN = "de-DE";
    public const string SPANISH = "es-ES";
    public const string PORTUGUESE = "pt-BR";
    public const string ITALIAN = "it-IT";
    public const string DUTCH = "nl-NL";
    public const string NORWEGIAN = "nb-NO";
    public const string SWEDISH = "sv-SE";
    public const string CZECH = "cs-CZ";
    public const string SLOVAK = "sk-SK";
    public const string RUSSIAN = "ru-RU";
    public const string JAPANESE = "ja-JP";
    public const string CHINESE_S = "zh-CN";
    public const string CHINESE_T = "zh-TW";
    public const string KOREAN = "ko-KR";
    
    public const string DEFAULT = ENGLISH;
    
    /// <summary>
    /// Mutable static list with 11 entries, and its order is the position of each language in it.
    /// </summary>
    public static List<string> LANGUAGE_ORDER = new List<string>
    {
        ENGLISH,
        POLISH,
        FRENCH,
        GERMAN,
        SPANISH,
        PORTUGUESE,
        ITALIAN,
        JAPANESE,
        CHINESE_S,
        CHINESE_T,
        KOREAN
    };
    
    /// <summary>
    /// The first seven entries of LANGUAGE_ORDER. The Japanese, Chinese and Korean codes are left
    /// out, and those are the codes LocalizedFontSettings gives non-default fonts.
    /// </summary>
    public static List<string> LATIN_LANGUAGES = new List<string>
    {
        ENGLISH,
        POLISH,
        FRENCH,
        GERMAN,
        SPANISH,
        PORTUGUESE,
        ITALIAN,
    };

    // Return the language code that corresponds to a system language from Unity.
    public static string GetCodeForLanguage(SystemLanguage language)
    {
        // Both generic Chinese and ChineseSimplified give zh-CN. Any language not listed, such as
        // SystemLanguage.Dutch, falls through to DEFAULT even though a DUTCH constant exists.
        switch(language)
        {
            case SystemLanguage.English:
                return ENGLISH;
            case SystemLanguage.Polish:
                return POLISH;
            case SystemLanguage.French:
                return FRENCH;
            case SystemLanguage.German:
                return GERMAN;
            case SystemLanguage.Spanish:
                return SPANISH;
            case SystemLanguage.Portuguese:
                return PORTUGUESE;
            case SystemLanguage.Italian:
                return ITALIAN;
            case SystemLanguage.Japanese:
                return JAPANESE;
            case SystemLanguage.Chinese:
                return CHINESE_S;
            case SystemLanguage.ChineseSimplified:
                return CHINESE_S;
            case SystemLanguage.ChineseTraditional:
                return CHINESE_T;
            case SystemLanguage.Korean:
                return KOREAN;
        }

        return DEFAULT;
    }
}
