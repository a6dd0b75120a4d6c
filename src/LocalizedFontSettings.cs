/*
 * Chooses a TextMeshPro font for a language code. Japanese and Korean get their own fonts, both
 * Chinese codes share one, and everything else gets the default font, including unknown and null
 * codes. The string switch matches exactly, so "ja-jp" in lower case gets the default font.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "NewLocalizedFontSettings", menuName = "TrainConnector/New Localized Font Settings", order = 11)]
public class LocalizedFontSettings : ScriptableObject
{
    public TMP_FontAsset m_DefaultFont;  // Fonts with Roman characters
    public TMP_FontAsset m_JapaneseFont;  // Fonts with Japanese characters
    public TMP_FontAsset m_ChineseFont; // Fonts with Chinese characters
    public TMP_FontAsset m_KoreanFont; // Fonts with Korean characters

    public TMP_FontAsset GetFontAssetForCode(string code)
    {
        switch (code)
        {
            case LocalizationCodes.JAPANESE:
                return m_JapaneseFont;
            case LocalizationCodes.CHINESE_S:
                return  m_ChineseFont;
            case LocalizationCodes.CHINESE_T:
                return  m_ChineseFont;
            case LocalizationCodes.KOREAN:
                return m_KoreanFont;
            default:                
                return m_DefaultFont;
        }
    }
}
