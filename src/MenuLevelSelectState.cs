/*
 * Drives the interactive level-select screen. On entry it enables the panel buttons, binds the
 * panel, top-panel and side-button events plus input-mode changes, and places the selection
 * marker. Each frame it moves the marker with the throttled move vector in Selection mode, polls
 * the menu actions and scrolls the panel with the mouse wheel in pointer mode. Level, story,
 * settings, exit and credits requests are raised again as this state's own events for the owning
 * flow. World changes are handled here between the level panel and the top panel. Leaving disables
 * the buttons, hides the marker and drops all bindings.
 */
using LanreTec;
using UnityEngine;

public class MenuLevelSelectState : AGameState
{
    UILevelSelectPanel m_LevelSelectPanel;
    MenuUIManager m_UI;
    InputManager m_InputMgr;
    MenuManager m_MenuMgr;
    AudioManager m_AudioMgr;
    UIButtonSelectionMarker m_Marker;
    ACloudSaveManager m_CloudSaveManager;
    
    public readonly AEvent<LevelData> OnLevelRequested = new AEvent<LevelData>();
    public readonly AEvent<StoryData> OnStoryRequested = new AEvent<StoryData>();
    public readonly AEvent OnSettingsFormClicked = new AEvent();
    public readonly AEvent OnExitApplicationRequested = new AEvent();
    public readonly AEvent OnCreditsRequested = new AEvent();
    
    public MenuLevelSelectState() : base(EStateID.MenuLevelSelect)
    {
    }

    protected override void HandleEnter(AState prevState)
    {
        // Father Stuff
        m_MenuMgr = AppManager.Instance.Menu;
        m_InputMgr = AppManager.Instance.Input;
        m_AudioMgr = AppManager.Instance.Audio;

        // The mode-change event only covers later changes; the mode at entry is applied by the
        // CheckInputMode call at the end.
        m_Binder.Bind<EInputMode>(m_InputMgr.OnInputModeChanged, HandleInputModeChange);

        m_UI = AppManager.Instance.Menu.UIMgr;
        m_LevelSelectPanel = m_UI.LevelSelectPanel;
        m_LevelSelectPanel.SetButtonsActive(true);
        m_Marker = m_LevelSelectPanel.ButtonSelectionMarker;


        // Bind  Level Select
        m_Binder.Bind<LevelData>(m_LevelSelectPanel.OnLevelRequested, HandleLevelSelectButtonPressed);
        
        // Bind Story Select
        m_Binder.Bind<StoryData>(m_LevelSelectPanel.OnStoryRequested, HandleStoryRequested);
        
        // Bind World Change
        m_Binder.Bind<WorldData, bool>(m_LevelSelectPanel.OnWorldChange, HandleWorldChange);


        // Bind Buttons
        m_Binder.Bind(m_UI.TopLeftPanel.ExitButton.OnClicked, HandleExitClicked);
        m_Binder.Bind(m_UI.TopLeftPanel.SettingsButton.OnClicked, HandleSettingsClicked);
        m_Binder.Bind(m_UI.TopLeftPanel.CreditsButton.OnClicked, HandleCreditsClicked);
        
        m_Binder.Bind(m_UI.BottomLeftPanel.SocialDiscordButton.OnClicked, HandleDiscordClicked);
        m_Binder.Bind(m_UI.BottomLeftPanel.SocialTwitterButton.OnClicked, HandleTwitterClicked);
        m_Binder.Bind(m_UI.BottomLeftPanel.SocialFacebookButton.OnClicked, HandleFacebookClicked);
        m_Binder.Bind(m_UI.BottomLeftPanel.ReviewButton.OnClicked, HandleReviewClicked);

        m_Binder.Bind<WorldData>(m_UI.TopPanel.OnWorldButtonClicked, HandleWorldButtonRequest);
        m_Binder.Bind<int>(m_UI.TopPanel.OnWorldShuffleButtonClicked, HandleWorldShuffleRequest);

        // On entry the marker starts on the last valid level, not on the button it held before.
        UpdateHighlightedLevel(true);

        CheckInputMode(m_InputMgr.CurrentMode);
    }

    private void HandleStoryRequested(StoryData story)
    {
        OnStoryRequested.Invoke(story);
    }

    void HandleWorldShuffleRequest(int iterator)
    {
        m_LevelSelectPanel.GoToNextWorld(iterator);
    }

    void HandleWorldButtonRequest(WorldData world)
    {
        m_LevelSelectPanel.GoToWorld(world);
    }

    void HandleWorldChange(WorldData world, bool playSound)
    {
        m_UI.TopPanel.HighlightWorldButton(world, playSound);
    }
    
    /// <summary>
    /// The marker may be null if the panel has none, so it is hidden only when present.
    /// </summary>
    protected override void HandleLeave(AState nextState)
    {
        m_LevelSelectPanel.SetButtonsActive(false);
        if (m_Marker != null) m_Marker.ForceHide();
        m_Binder.Unbind();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        UpdateHighlightedLevel();

        UpdateInput();

        // Tracking the current world from the marker happens only in Selection mode; pointer
        // scrolling updates it in UpdateInput instead.
        if (m_InputMgr.CurrentMode == EInputMode.Selection)
        {
            m_LevelSelectPanel.CheckCurrentWorld();
        } 
    }

    void HandleInputModeChange(EInputMode mode)
    {
        CheckInputMode(mode);
    }

    /// <summary>
    /// Only Pointer mode has an effect: it hides the marker; other modes leave it as it is.
    /// </summary>
    void CheckInputMode(EInputMode mode)
    {
        if (mode == EInputMode.Pointer)
        {
            if(m_Marker != null) m_Marker.ForceHide();
        }
    }

    /// <summary>
    /// A null level is ignored, so the flow never gets a request without a target.
    /// </summary>
    void HandleLevelSelectButtonPressed(LevelData data)
    {
        if (data != null)
        {
            OnLevelRequested.Invoke(data);
        }
    }

    void VirtualButtonClick(AUILevelSelectButton button)
    {
        if (button != null) button.VirtualButtonClick();
    }

    /// <summary>
    /// Select clicks whatever button the marker holds; VirtualButtonClick ignores a null button.
    /// The world-move actions step the world by +1 or -1. The wheel delta is clamped to [-1, 1] and
    /// scaled by 10 along x. Example: a delta of 3 clamps to 1 and moves 10 units; -0.5 moves -5
    /// units. After a scroll, the current world is worked out again from the new position.
    /// </summary>
    void UpdateInput()
    {
        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_SELECT))
        {
            VirtualButtonClick(m_UI.LevelSelectPanel.ButtonSelectionMarker.CurrentButton);
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_EXIT))
        {
            HandleExitClicked();
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_OPTIONS))
        {
            HandleSettingsClicked();
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_CREDITS_OPEN))
        {
            HandleCreditsClicked();
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_WORLD_MOVE_RIGHT))
        {
            m_LevelSelectPanel.GoToNextWorld(1);
        } 

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_WORLD_MOVE_LEFT))
        {
            m_LevelSelectPanel.GoToNextWorld(-1);
        } 

        if(m_InputMgr.CurrentMode == EInputMode.Pointer && m_InputMgr.CurrentDevice == EInputDevice.Mouse)
        {
            float axis = Mathf.Clamp(Input.mouseScrollDelta.y, -1, 1);
            if(axis != 0){
                m_LevelSelectPanel.Panel.Translate(Vector3.right * axis * 10);
                m_LevelSelectPanel.CheckCurrentWorldOnScroll();
            }
            
        }
    }

    /// <summary>
    /// Works only in Selection mode with a marker and with the camera lock off. The start button is
    /// the last valid level on entry or when the marker holds none; otherwise it is the marker's
    /// button. The neighbour in the move-vector direction becomes the target, but if the marker is
    /// inactive or there is no neighbour the marker stays on the start button. The second argument
    /// is false on entry and true on later frames.
    /// </summary>
    void UpdateHighlightedLevel(bool onEnter = false)
    {
        if (m_Marker == null) 
        {
            // The panel's marker is fetched again while the field is still null.
            m_Marker = m_LevelSelectPanel.ButtonSelectionMarker;
        }

        if (m_InputMgr.CurrentMode == EInputMode.Selection)
        {
            if (m_Marker == null)
                return;

            if (!m_InputMgr.CameraLockActive)
            {
                AUILevelSelectButton current = null;

                if (onEnter || m_Marker.CurrentButton == null)
                {
                    current = m_MenuMgr.GetLastValidLevel();
                }
                else
                {
                    current = m_Marker.CurrentButton;
                }

                Vector2Int moveVector = m_InputMgr.GetMoveVectorThrottledMenu();
                
                AUILevelSelectButton next = m_LevelSelectPanel.GetButtonWithPos(current, moveVector);

                if (!m_Marker.IsActive || next == null)
                {
                    next = current;
                }
                
                m_Marker.AssignButton(next, !onEnter);

            }
        }
    }

    /// <summary>
    /// Exit, settings and credits share the same sound and vibration, and are reached both by click
    /// and by their input actions.
    /// </summary>
    void HandleExitClicked()
    {
        m_AudioMgr.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnExitApplicationRequested.Invoke();
    }

    void HandleSettingsClicked()
    {
        m_AudioMgr.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnSettingsFormClicked.Invoke();
    }

    void HandleCreditsClicked()
    {
        m_AudioMgr.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnCreditsRequested.Invoke();
    }

    /// <summary>
    /// The three social buttons each open a fixed external page through Application.OpenURL.
    /// </summary>
    void HandleDiscordClicked()
    {
        Application.OpenURL("https://discord.gg/examplestudio");
    }

    void HandleTwitterClicked()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }

    void HandleFacebookClicked()
    {
        Application.OpenURL("https://facebook.com/gaming/examplestudio");
    }

    /// <summary>
    /// Setting HasGameBeenReviewed keeps SetReviewButtonActive from showing the button on later
    /// loads, and the button is hidden at once.
    /// </summary>
    void HandleReviewClicked()
    {
        AppManager.Instance.Settings.HasGameBeenReviewed = true;
        m_UI.BottomLeftPanel.ReviewButton.gameObject.SetActive(false);
    }
}
