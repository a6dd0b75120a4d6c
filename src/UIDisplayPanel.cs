/*
 * Builds the display section of the settings panel: resolution, window mode, quality, vsync and
 * game UI scale. Each control is bound to a handler that writes a new value into m_Settings and
 * updates the control's arrows through SetShuffleState. Resolution and window mode changes are
 * only staged: they enable the apply button, and HandleApplyChangesClicked calls ApplyChanges and
 * disables the button again. Quality, vsync and UI scale are written without touching the apply
 * button. Desktop-only controls are hidden on other platforms, and window mode is also hidden when
 * IsSteamDeck is true.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;

public class UIDisplayPanel : AUISettingsPanel
{
    public AUISettingsButton GameUIScaleShuffle
    {
        get { return m_GameUIScaleShuffle; }
    }
    
    [SerializeField] private AUISettingsButton m_ResolutionShuffle;
    [SerializeField] private AUISettingsButton m_WindowModeShuffle;
    [SerializeField] private AUISettingsSingleButton m_ApplyChangesButton;
    [SerializeField] private GameObject m_ResolutionSeparator;
    [SerializeField] private AUISettingsButton m_QualityShuffle;
    [SerializeField] private AUISettingsButton m_VSync;
    [SerializeField] private AUISettingsButton m_GameUIScaleShuffle;

    /// <summary>
    /// HandleQualitySet steps by position in this list. Initialization casts Quality to int
    /// instead, so the two agree only while Low, Medium and High have the values 0, 1 and 2.
    /// </summary>
    private List<EQuality> m_QualityList = new List<EQuality>
    {
        EQuality.Low,
        EQuality.Medium,
        EQuality.High
    };

    /// <summary>
    /// Only Count is read. The handler treats the stored WindowMode as the FullScreenMode value
    /// itself, which in Unity's enum runs from 0 to 3 in this same order.
    /// </summary>
    private List<FullScreenMode> m_WindowModesList = new List<FullScreenMode>
    {
        FullScreenMode.ExclusiveFullScreen,
        FullScreenMode.FullScreenWindow,
        FullScreenMode.MaximizedWindow,
        FullScreenMode.Windowed
    };

    protected override void HandleContentInitialization()
    {
        if (m_Platform.IsDesktop)
        {
            m_ResolutionShuffle.Initialize(m_Settings.Resolution, false);
            // The arrow state starts from the current resolution's index in AvailableResolutions,
            // with the list's last index and 0 as bounds.
            SetShuffleState(m_ResolutionShuffle,
                m_Settings.AvailableResolutions.IndexOf(m_Settings.Str2Res(m_Settings.Resolution)),
                m_Settings.AvailableResolutions.Count - 1, 0);
            m_Binder.Bind<int>(m_ResolutionShuffle.OnShuffleButtonClicked, HandleResolutionChange);

            if (!m_Platform.IsSteamDeck)
            {
                m_WindowModeShuffle.Initialize(m_Settings.GetWindowModeKey(), true);
                // The window-mode bounds are written as 3 and 0, which matches
                // m_WindowModesList.Count - 1.
                SetShuffleState(m_WindowModeShuffle, m_Settings.WindowMode, 3, 0);
                m_Binder.Bind<int>(m_WindowModeShuffle.OnShuffleButtonClicked, HandleWindowModeChanged);
            }
            else
            {
                m_WindowModeShuffle.gameObject.SetActive(false);
            }
            
            m_ApplyChangesButton.Initialize();
            // The apply button starts disabled because nothing is staged yet.
            m_ApplyChangesButton.DeactivateButton();
            m_Binder.Bind(m_ApplyChangesButton.OnButtonClicked, HandleApplyChangesClicked);
        } else
        {
            m_ResolutionShuffle.gameObject.SetActive(false);
            m_WindowModeShuffle.gameObject.SetActive(false);
            m_ApplyChangesButton.gameObject.SetActive(false);
            m_ResolutionSeparator.gameObject.SetActive(false);
        }

        m_QualityShuffle.Initialize(m_Settings.GetQualityKey(), true);
        SetShuffleState(m_QualityShuffle, (int)m_Settings.Quality, m_QualityList.Count - 1, 0);
        m_Binder.Bind<int>(m_QualityShuffle.OnShuffleButtonClicked, HandleQualitySet);

        if (m_Platform.IsDesktop)
        {
            // VSync is stored as an int, and any value of 1 or more shows the toggle as on.
            m_VSync.Initialize(m_Settings.VSync >= 1);
            m_Binder.Bind<bool>(m_VSync.OnToggleButtonClicked, HandleVSyncSet);
        } else
        {
            m_VSync.gameObject.SetActive(false);
        }

        m_GameUIScaleShuffle.Initialize(m_Settings.GameUIScaleText);
        // The UI scale arrows use the setting's own value and GAME_UI_SCALE_RANGE as bounds, not a
        // list index.
        SetShuffleState(GameUIScaleShuffle, m_Settings.GameUIScale, SettingsManager.GAME_UI_SCALE_RANGE.y, 
            SettingsManager.GAME_UI_SCALE_RANGE.x);
        m_Binder.Bind<int>(GameUIScaleShuffle.OnShuffleButtonClicked, HandleGameUIScaleValueChanged);
    }

    protected override void FillPanelButtonsCollection()
    {
        // Adds the same controls, under the same platform checks and in the same order as
        // initialization, and leaves out the hidden ones.
        if (m_Platform.IsDesktop)
        {
            m_PanelButtons.Add(m_ResolutionShuffle);
            
            if (!m_Platform.IsSteamDeck)
            {
                m_PanelButtons.Add(m_WindowModeShuffle);
            }
                
            m_PanelButtons.Add(m_ApplyChangesButton);
        }
        
        m_PanelButtons.Add(m_QualityShuffle);

        if (m_Platform.IsDesktop)
        {
            m_PanelButtons.Add(m_VSync);
        }
        
        m_PanelButtons.Add(m_GameUIScaleShuffle);
    }

    /// <summary>
    /// Shows the resolution and window mode that the settings hold, with nothing left to apply.
    /// </summary>
    public void ShowCurrentDisplay()
    {
        if (m_Platform.IsDesktop)
        {
            // An offset of 0 re-reads the stored resolution and window mode and refreshes their
            // text and arrows. Both handlers enable the apply button, so it is disabled again
            // right after.
            HandleResolutionChange(0);
            HandleWindowModeChanged(0);
            m_ApplyChangesButton.DeactivateButton();
        }
    }

    private void HandleResolutionChange(int value)
    {
        Resolution t_current = m_Settings.Str2Res(m_Settings.Resolution);
        // If the stored resolution is not in the list, IndexOf gives -1, and the clamp below moves
        // it to index 0.
        int t_resIndex = m_Settings.AvailableResolutions.IndexOf(t_current);
        t_resIndex += value;
        // Example with 3 resolutions: at index 1, +1 gives 2. Another +1 gives 3, which clamps
        // back to 2.
        t_resIndex = Mathf.Clamp(t_resIndex, 0, m_Settings.AvailableResolutions.Count - 1);
        m_Settings.Resolution = m_Settings.Res2Str(m_Settings.AvailableResolutions[t_resIndex]);

        SetShuffleState(m_ResolutionShuffle, t_resIndex, m_Settings.AvailableResolutions.Count - 1, 0);
        m_ResolutionShuffle.SetValueText(m_Settings.Resolution);
        m_ApplyChangesButton.ActivateButton();
    }

    private void HandleWindowModeChanged(int offset)
    {
        if (m_Platform.IsSteamDeck)
        {
            return;
        }
        
        int t_maxWindowMode = m_WindowModesList.Count - 1;
        int t_windowMode = m_Settings.WindowMode;
        t_windowMode += offset;
                
        // SKIP MAXIMIZED WINDOW 
        if (t_windowMode == (int)FullScreenMode.MaximizedWindow)
        {
            t_windowMode += offset;
        }
                
        t_windowMode = Mathf.Clamp(t_windowMode, 0, t_maxWindowMode);
                
        m_Settings.WindowMode = t_windowMode;
        SetShuffleState(m_WindowModeShuffle, t_windowMode, t_maxWindowMode, 0);
        m_WindowModeShuffle.SetValueKey(m_Settings.GetWindowModeKey());
        m_ApplyChangesButton.ActivateButton();
    }

    private void HandleApplyChangesClicked()
    {
        m_Settings.ApplyChanges();
        // SetMenuBoundaries on the level select panel runs after ApplyChanges, so it sees the
        // applied settings.
        AppManager.Instance.Menu.UIMgr.LevelSelectPanel.SetMenuBoundaries();
        m_ApplyChangesButton.DeactivateButton();
    }

    private void HandleQualitySet(int offset)
    {
        int t_index = m_QualityList.IndexOf(m_Settings.Quality);

        // A stored quality that is not in the list leaves everything unchanged; resolution, by
        // contrast, falls back by clamping.
        if (t_index == -1)
        {
            return;
        }

        t_index += offset;
        t_index = Mathf.Clamp(t_index, 0, m_QualityList.Count - 1);
        EQuality t_quality = m_QualityList[t_index];
        
        m_Settings.Quality = t_quality;
        SetShuffleState(m_QualityShuffle, t_index, m_QualityList.Count - 1, 0);
        m_QualityShuffle.SetValueKey(m_Settings.GetQualityKey());
    }

    private void HandleVSyncSet(bool value)
    {
        // When battery saver is on, enabling vsync turns it off, and disabling vsync leaves it on.
        // When battery saver is off it is not touched.
        if (m_Settings.BatterySaver)
        {
            m_Settings.BatterySaver = !value;
        }

        m_Settings.VSync = value ? 1 : 0;
    }

    private void HandleGameUIScaleValueChanged(int value)
    {
        int t_gameUIScale = m_Settings.GameUIScale;
        // Each arrow step moves the scale by 10. For example, 100 with +1 gives 110, which is then
        // clamped to GAME_UI_SCALE_RANGE.
        t_gameUIScale += (value * 10);
        t_gameUIScale = Mathf.Clamp(t_gameUIScale, SettingsManager.GAME_UI_SCALE_RANGE.x,
            SettingsManager.GAME_UI_SCALE_RANGE.y);
        
        m_Settings.GameUIScale = t_gameUIScale;
        m_GameUIScaleShuffle.SetValueText(m_Settings.GameUIScaleText);
        SetShuffleState(m_GameUIScaleShuffle, m_Settings.GameUIScale, SettingsManager.GAME_UI_SCALE_RANGE.y, 
            SettingsManager.GAME_UI_SCALE_RANGE.x);
    }
}
