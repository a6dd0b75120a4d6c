/*
 * Fills the language panel with one prefab button per entry in LocalizationCodes.LANGUAGE_ORDER on
 * first initialization and keeps the current language's button pressed. A click moves the pressed
 * state, stores the code in settings and raises OnLanguageChange with it.
 */
using LanreTec;

public class UILanguagePanel : AUISettingsPanel
{
    public readonly AEvent<string> OnLanguageChange = new AEvent<string>();
    
    [UnityEngine.SerializeField] private AUISettingsButton m_SettingsButtonPrefab;
    
    private AUISettingsButton m_CurrentLanguagePressed;

    protected override void HandleContentInitialization()
    {
        // Buttons are created only while the list is empty, so initializing again does not
        // duplicate them.
        if (ReferenceEquals(m_PanelButtons, null) || m_PanelButtons.Count == 0)
        {
            InitializeButtons();
        }
    }
    
    private void InitializeButtons()
    {
        AUISettingsButton t_button;

        for (int i = 0; i < LocalizationCodes.LANGUAGE_ORDER.Count; i++)
        {
            t_button = UnityEngine.Object.Instantiate(m_SettingsButtonPrefab, Transform);
            t_button.Initialize(LocalizationCodes.LANGUAGE_ORDER[i]);
            
            m_Binder.Bind<string>(t_button.OnLanguageButtonClicked, HandleLanguageChange);
            m_PanelButtons.Add(t_button);

            if (AppManager.Instance.Settings.Language == LocalizationCodes.LANGUAGE_ORDER[i])
            {
                m_CurrentLanguagePressed = t_button;
                // The pressed look also deactivates the button in UILanguageSettingButton, so the
                // current language cannot be chosen again.
                m_CurrentLanguagePressed.GetButtonDown();
            }
        }
    }

    private void HandleLanguageChange(string code)
    {
        for (int i = 0; i < m_PanelButtons.Count; i++)
        {
            if (m_PanelButtons[i].LanguageCode == code)
            {
                // The previous button is released and reactivated before the new one is pressed,
                // so one button stays pressed.
                m_CurrentLanguagePressed.GetButtonUp();
                m_CurrentLanguagePressed = m_PanelButtons[i];
                m_CurrentLanguagePressed.GetButtonDown();
            }
        }

        m_Settings.Language = code;
        OnLanguageChange.Invoke(code);
    }
}
