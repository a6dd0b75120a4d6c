/*
 * Builds the remaining settings section: a battery saver toggle on mobile, a clear-save button,
 * and an expo mode toggle only in development builds or the editor. Each toggle writes straight
 * into m_Settings. Clear save only raises OnClearSavePanelRequested for a listener. The
 * achievement button is hidden and left out of the panel's button list.
 */
using LanreTec;
using UnityEngine;

public class UIOtherPanel : AUISettingsPanel
{
    public readonly AEvent OnClearSavePanelRequested = new AEvent();
    
    [SerializeField] private AUISettingsButton m_BatterySaver;
    [SerializeField] private AUISettingsSingleButton m_AchievementButton;
    [SerializeField] private AUISettingsSingleButton m_ClearSave;
    [SerializeField] private AUISettingsButton m_ExpoModeToggle;
    
    protected override void HandleContentInitialization()
    {
        // SetActive with the platform flag hides the toggle elsewhere, and initialization and
        // binding happen only on mobile.
        m_BatterySaver.gameObject.SetActive(m_Platform.IsMobile);

        if (m_Platform.IsMobile)
        {
            m_BatterySaver.Initialize(m_Settings.BatterySaver);
            m_Binder.Bind<bool>(m_BatterySaver.OnToggleButtonClicked, HandleBatterySaver);
        }

        HideAchievementButton();
      
        m_ClearSave.Initialize();
        m_Binder.Bind(m_ClearSave.OnButtonClicked, HandleClearSaveRequested);
        
        m_ExpoModeToggle.gameObject.SetActive(m_Platform.IsDevelopmentBuildOrEditor);
        if (m_Platform.IsDevelopmentBuildOrEditor)
        {
            m_ExpoModeToggle.Initialize(m_Settings.DEBUG_ExpoMode);
            m_Binder.Bind<bool>(m_ExpoModeToggle.OnToggleButtonClicked, HandleExpoModeToggled);
        }
    }
    
    private void InitializeAchievementButton()
    {
        m_AchievementButton.Initialize();
        m_Binder.Bind(m_AchievementButton.OnButtonClicked, HandleAchievementsRequested);
    }

    private void HideAchievementButton()
    {
        m_AchievementButton.gameObject.SetActive(false);
    }
    
    protected override void FillPanelButtonsCollection()
    {
        // The platform is read from AppManager, under the same checks as initialization, so the
        // list matches the visible controls.
        PlatformManager t_platform = AppManager.Instance.Platform;
        
        if (t_platform.IsMobile)
        {
            m_PanelButtons.Add(m_BatterySaver);
        }
        
        m_PanelButtons.Add(m_ClearSave);
        
        if (t_platform.IsDevelopmentBuildOrEditor)
        {
            m_PanelButtons.Add(m_ExpoModeToggle);
        }
    }
    
    private void HandleBatterySaver(bool value)
    {
        m_Settings.BatterySaver = value;
    }

    private void HandleAchievementsRequested()
    {
        m_Platform.AchievementManager.ShowAchievementUI();
    }

    private void HandleClearSaveRequested()
    {
        // Only raises the event; no save data is touched here.
        OnClearSavePanelRequested.Invoke();
    }
    
    private void HandleExpoModeToggled(bool value)
    {
        m_Settings.DEBUG_ExpoMode = value;
    }
}
