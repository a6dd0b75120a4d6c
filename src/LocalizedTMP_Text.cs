/*
 * Shows the text of a localization key in its TMP_Text and keeps it current: SetKey writes the
 * key's text in the current language, and a change of language writes it again, with the font
 * the font settings give that language. The text is its own TMP_Text unless one is set.
 */
using LanreTec;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTMP_Text : MonoBehaviour
{
    [SerializeField] private TMP_Text m_Text;
    [SerializeField] private LocalizedFontSettings m_FontSettings;
    [SerializeField] private string m_Key;

    private readonly AEventBinder m_Binder = new AEventBinder();
    private bool m_IsBound;

    // ----------------------------------------------------------------------
    public void SetKey(string key)
    {
        m_Key = key;
        BindLanguage();
        Refresh();
    }

    // ----------------------------------------------------------------------
    private void Awake()
    {
        BindLanguage();
        if (!string.IsNullOrEmpty(m_Key))
        {
            Refresh();
        }
    }

    private void OnDestroy()
    {
        m_Binder.Unbind();
        m_IsBound = false;
    }

    private void BindLanguage()
    {
        if (!m_IsBound)
        {
            m_Binder.Bind(LocalizationManager.OnLanguageChanged, HandleLanguageChanged);
            m_IsBound = true;
        }
    }

    private void HandleLanguageChanged()
    {
        // A destroyed object that never got OnDestroy (never activated) stays bound; skip it.
        if (this != null)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        if (m_Text == null)
        {
            m_Text = GetComponent<TMP_Text>();
        }

        if (m_Text == null)
        {
            return;
        }

        m_Text.text = LocalizationManager.GetText(m_Key);

        if (m_FontSettings != null)
        {
            TMP_FontAsset t_font = m_FontSettings.GetFontAssetForCode(LocalizationManager.Language);
            if (t_font != null)
            {
                m_Text.font = t_font;
            }
        }
    }
}
