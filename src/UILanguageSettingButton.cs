/*
 * Settings button for one language. Its label is that language's own name, read with the
 * language_name key, and its font comes from LocalizedFontSettings for the language code. A click
 * raises OnLanguageButtonClicked with the code. The panel presses and deactivates the current
 * language's button, so that button ignores presses and clicks.
 */
using LanreTec;
using TMPro;

public class UILanguageSettingButton : AUISettingsSingleButton
{
    private const string LANGUAGE_KEY = "language_name";
    
    [UnityEngine.SerializeField] private LocalizedFontSettings m_FontSettings;
    
    public override void Initialize(string text, bool key = false)
    {
        m_ButtonType = ESettingsButtonType.LanguageButton;
        // The text argument is stored as the language code rather than label text, and key is not
        // read.
        m_LanguageCode = text;
        m_Binder.Bind(m_Button.OnClicked, HandleButtonClicked);
        m_Binder.Bind(m_Button.OnDown, HandleButtonDown);
        m_BackgroundImage.color = m_OuterDefaultColor;
        m_ButtonText.color = m_InnerDefaultColor;
        if (m_AdditionalImage != null)
        {
            m_AdditionalImage.color = m_InnerDefaultColor;
        }
        m_ButtonText.text = LocalizationManager.GetTextForLanguage(m_LanguageCode, LANGUAGE_KEY);
        UpdateFont();
    }

    protected override void HandleButtonDown()
    {
        // The down animation is skipped while inactive, so the pressed current-language button
        // does not react.
        if (!m_IsMainButtonActive)
        {
            return;
        }
        base.HandleButtonDown();
    }

    private void HandleButtonClicked()
    {
        if (!m_IsMainButtonActive)
        {
            // A click while inactive only plays the inactive sound.
            AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.InactiveButton);
            return;
        }
        
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnLanguageButtonClicked.Invoke(m_LanguageCode);
    }
    
    /// <summary>
    /// Applies the font that belongs to the button's language.
    /// </summary>
    private void UpdateFont()
    {
        // If the settings are missing or have no font for the code, the prefab's font is kept.
        if (m_FontSettings == null)
        {
            return;
        }

        TMP_FontAsset t_font = m_FontSettings.GetFontAssetForCode(m_LanguageCode);

        if (t_font != null)
        {
            m_ButtonText.font = t_font;
        }
    }

    public override void VirtualClick(int value = 0)
    {
        // Only value 0 counts as a click; shuffle offsets such as -1 or 1 are ignored.
        if (value != 0)
        {
            return;
        }

        HandleButtonClicked();
    }

    public override void GetButtonUp()
    {
        ButtonUp();
        ActivateButton();
    }

    public override void GetButtonDown()
    {
        // Pressed look and inactive state go together here, and GetButtonUp reverses both.
        ButtonDown();
        DeactivateButton();
    }
}
