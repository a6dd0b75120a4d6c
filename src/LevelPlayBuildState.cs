/*
 * Runs the level editing phase, in which the player places rails and semaphores and can then ask
 * to run the level. On entry it caches managers and UI panels from AppManager, shows and binds the
 * build buttons through m_Binder, and puts its child FSM into the rail sub-state. The semaphore
 * button, or the rail sub-state's request, switches to the semaphore sub-state, and that
 * sub-state's OnFinished returns to rail mode. Each frame it updates the selected tile from
 * pointer or directional input and ticks the ActionManager with car actions skipped. Menu, play,
 * clear and debug level requests are raised as public events for an outer owner, and leaving hides
 * the build UI and resets the ActionManager.
 */
using LanreTec;

public class LevelPlayBuildState : AGameState
{
    private GameUIManager m_UI;

    private UITopLeftPanel m_TLPanel;
    private UITopRightPanel m_TRPanel;
    private UIBottomLeftPanel m_BLPanel;
    private UIBottomRightPanel m_BRPanel;
    private UIDebugPanel m_DebugPanel;

    private InputManager m_InputMgr;
    
    private LevelManager m_LevelMgr;
    private AudioManager m_AudioMgr;
    
    /// <summary>
    /// This class never subscribes to these events. It only raises them from its handlers, so
    /// whatever owns this state decides what a play, reload, menu or level request leads to.
    /// </summary>
    public readonly AEvent OnPlayRequested = new AEvent();
    public readonly AEvent OnReloadRequested = new AEvent();
    public readonly AEvent OnMenuRequested = new AEvent();
    public readonly AEvent OnClearFinished = new AEvent();
    public readonly AEvent OnLoadPrevLevelDebug = new AEvent();
    public readonly AEvent OnLoadNextLevelDebug = new AEvent();

    private ActionManager m_ActionManager;

    /// <summary>
    /// Both child states are created once with the parent and reused on every entry. Only one of
    /// them is active at a time, chosen through FSM.TransitionTo.
    /// </summary>
    private LevelPlayBuildRailState m_RailState = new LevelPlayBuildRailState();
    private LevelPlayBuildSemaphoreState m_SemaphoreState = new LevelPlayBuildSemaphoreState();

    /// <summary>
    /// This binder is kept apart from m_Binder and holds only the bindings to the active child
    /// state. Switching modes can then Unbind it without dropping the UI button bindings.
    /// </summary>
    private readonly AEventBinder m_StateBinder = new AEventBinder();

    public LevelPlayBuildState() : base(EStateID.LevelPlayBuild)
    {
        // The child states are registered here so that SetRailMode and SetSemaphoreMode can
        // transition to them later.
        FSM.AddState(m_RailState);
        FSM.AddState(m_SemaphoreState);
    }

    protected override void HandleEnter(AState prevState)
    {
        // These fields are filled only here, so every handler and HandleLeave depends on
        // HandleEnter having run at least once.
        m_InputMgr = AppManager.Instance.Input;
        m_AudioMgr = AppManager.Instance.Audio;
        AppManager.Instance.Game.CameraMgr.EnableCameraDrag(true);
        
        GameManager game = AppManager.Instance.Game;
        m_UI = game.UIMgr;
        m_LevelMgr = game.LevelMgr;
        m_ActionManager = game.ActionManager;

        m_TLPanel = m_UI.TopLeftPanel;
        m_TRPanel = m_UI.TopRightPanel;
        
        // HandleLeave deactivates the GameObjects of these same three buttons.
        m_TLPanel.MenuButton.SetVisibility(true, false, true);
        m_TLPanel.MenuButton.gameObject.SetActive(true);
        m_Binder.Bind(m_TLPanel.MenuButton.OnClicked, HandleMenuRequested);
        
        m_TLPanel.ClearButton.SetVisibility(true, false, true);
        m_TLPanel.ClearButton.gameObject.SetActive(true);
        m_Binder.Bind(m_TLPanel.ClearButton.OnClicked, HandleClearRequested);
        
        m_TLPanel.UndoButton.SetVisibility(true, false, true);
        m_TLPanel.UndoButton.gameObject.SetActive(true);
        m_Binder.Bind(m_TLPanel.UndoButton.OnClicked, HandleUndoRequested);

        m_DebugPanel = m_UI.DebugPanel;
        
        // When debug UI is off, the whole debug panel is deactivated and none of its controls are
        // bound.
        if (AppManager.Instance.IsDebugUIOn)
        {
            
            m_DebugPanel.PrevLvlDebug.SetInteractable(true);
            m_Binder.Bind(m_DebugPanel.PrevLvlDebug.OnClicked, HandleLoadPrevLevelDebug);
            
            m_DebugPanel.NextLvlDebug.SetInteractable(true);
            m_Binder.Bind(m_DebugPanel.NextLvlDebug.OnClicked, HandleLoadNextLevelDebug);

            m_Binder.Bind(m_DebugPanel.HidePanelButton.OnClicked, HandleHidePanel);
            m_Binder.Bind(m_DebugPanel.ShowPanelButton.OnClicked, HandleShowPanel);

            // The toggle uses a Unity listener instead of the binder, so HandleLeave has to remove
            // it with RemoveListener.
            m_DebugPanel.BonusToggle.onValueChanged.AddListener(HandleBonusToggleChanged);
        }
        else
        {
            m_DebugPanel.gameObject.SetActive(false);
        }
        
        m_BRPanel = m_UI.BottomRightPanel;
        
        m_BRPanel.ExecuteButton.SetVisibility(true, false, true);
        m_BRPanel.ExeSpeedPanel.SetVisibility(true, false, true);
        m_Binder.Bind(m_BRPanel.ExecuteButton.OnClicked, HandleExecuteRequested);
        m_Binder.Bind(m_TRPanel.HintButton.OnClicked, HandleHintRequested);

        m_BLPanel = m_UI.BottomLeftPanel;

        m_Binder.Bind(m_LevelMgr.CurrentLevel.OnRailCountUpdated, HandleRailCountUpdated);
        // This direct call makes the counter and cursor show the current rail count on entry,
        // without waiting for the event to fire.
        HandleRailCountUpdated(m_LevelMgr.CurrentLevel.RailCount);
        
        m_BLPanel.SemaphoreButton.SetVisibility(true, false, true);
        m_BLPanel.SemaphoreButton.InitGraphics();
        
        m_Binder.Bind(m_LevelMgr.CurrentLevel.OnSemaphoreCountUpdated, HandleSemaphoreCountUpdated);
        // This call works the same way as the rail count call: the semaphore counter is filled
        // immediately on entry.
        HandleSemaphoreCountUpdated(m_LevelMgr.CurrentLevel.SemaphoreCount);

        m_Binder.Bind(m_BLPanel.SemaphoreButton.OnDown, HandleSemaphoreButtonDown);
        
        m_BLPanel.PlaceModeToggle.SetVisibility(true, false, true);
        // The button is shown only when the level data defines at least one semaphore. The number
        // shown on it comes from CurrentLevel.SemaphoreCount.
        m_BLPanel.SemaphoreButton.gameObject.SetActive(m_LevelMgr.CurrentLevel.Data.SemaphoreCount > 0);

        // Enabling Car Arrow Icon Animations
        for (int i = 0; i < m_LevelMgr.CurrentLevel.Cars.Count; i++)
        {
            m_LevelMgr.CurrentLevel.Cars[i].TryEnableArrowAnimations(m_LevelMgr.CurrentLevel);
        }
        
        // Every entry starts in rail mode and binds the rail sub-state's requests.
        SetRailMode();
        
        // With force and onEnter both true, pointer mode clears the selection. Directional mode
        // reselects from the last valid tile and plays no move sound.
        UpdateSelectedTile(true, true);

        m_LevelMgr.HintSystem.ActivateHintSystem(false);
    }

    /// <summary>
    /// Plays button feedback, then asks the level manager to create a hint.
    /// </summary>
    private void HandleHintRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        
        m_LevelMgr.CreateHint();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        UpdateSelectedTile(false);
        m_ActionManager.HandleUpdate(true);
    }

    protected override void HandleFixedUpdate()
    {
        base.HandleFixedUpdate();
        // Car actions are skipped here, whereas the execute state passes skipCarActions: false.
        m_ActionManager.HandleFixedUpdate(finishAnimation: false, skipCarActions: true);
    }

    /// <summary>
    /// Each panel is null-checked because these fields are assigned only in HandleEnter.
    /// </summary>
    protected override void HandleLeave(AState nextState)
    {
        if (m_LevelMgr != null)
        {
            m_LevelMgr.SelectionMarker.SetVisible(false);
        }

        if (m_BLPanel != null)
        {
            m_BLPanel.SemaphoreButton.SetVisibility(false, false, true);
            m_BLPanel.PlaceModeToggle.SetVisibility(false, false, true);
        }

        if (m_BRPanel != null)
        {
            m_BRPanel.ExecuteButton.SetVisibility(false, false, true);
        }
       
        if (m_TLPanel != null)
        {
            m_TLPanel.UndoButton.gameObject.SetActive(false);
            m_TLPanel.ClearButton.gameObject.SetActive(false);
            m_TLPanel.MenuButton.gameObject.SetActive(false);
        }

        if (m_DebugPanel != null)
        {
            m_DebugPanel.PrevLvlDebug.SetInteractable(false);
            m_DebugPanel.NextLvlDebug.SetInteractable(false);
            
            // The debug level buttons are left visible but are made non-interactable.
            m_DebugPanel.PrevLvlDebug.SetVisibility(true, false, true);
            m_DebugPanel.NextLvlDebug.SetVisibility(true, false, true);
            m_DebugPanel.BonusToggle.onValueChanged.RemoveListener(HandleBonusToggleChanged);
        }
        // The ActionManager is reset on every exit, and the execute state resets it again on
        // entry.
        m_ActionManager.ResetActionManager();
    }

    /// <summary>
    /// In pointer mode the tile under the pointer is selected, and it may be null. The selection is
    /// set to null instead while the camera lock is active or on entry. Any other input mode steps
    /// from LastValidSelectedTile by the throttled move vector.
    /// </summary>
    private void UpdateSelectedTile(bool force, bool onEnter = false)
    {
        if (m_InputMgr.CurrentMode == EInputMode.Pointer)
        {
            if (!m_InputMgr.CameraLockActive && !onEnter)
            {
                ATile tilePointerInput = m_InputMgr.GetTilePointerInput();
                m_LevelMgr.SetSelectedTile(tilePointerInput, force, false);
            }
            else
            {
                m_LevelMgr.SetSelectedTile(null, force, false);
            }
        }
        else
        {
            ATile lastValidSelectedTile = m_LevelMgr.LastValidSelectedTile;
            UnityEngine.Vector2Int moveVectorThrottled = m_InputMgr.GetMoveVectorThrottled();
            // For example, a last valid tile at (3,4) and a move vector of (1,0) select the tile
            // at (4,4).
            UnityEngine.Vector2Int position = lastValidSelectedTile.Position + moveVectorThrottled;
            ATile tileToSelect = m_LevelMgr.CurrentLevel.GetTile(position.x, position.y);

            // GetTile returning null, as for a position off the grid, leaves the selection
            // untouched.
            if (tileToSelect != null)
            {
                // The grid move sound plays only when the selection actually changes, and never on
                // entry.
                if (m_LevelMgr.CurrentSelectedTile != tileToSelect && !onEnter)
                {
                    m_AudioMgr.PlayUISFX(EUISFX.GridMove);
                }
                m_LevelMgr.SetSelectedTile(tileToSelect, force, true);
            }
        }
    }

    /// <summary>
    /// Unbinding first drops the semaphore sub-state's OnFinished binding. The rail sub-state's
    /// requests are then routed to the same handlers the UI buttons use.
    /// </summary>
    private void SetRailMode()
    {
        m_StateBinder.Unbind();
            
        m_StateBinder.Bind(m_RailState.OnMenuRequested, HandleMenuRequested);
        m_StateBinder.Bind(m_RailState.OnSemaphoreRequested, SetSemaphoreMode);
        m_StateBinder.Bind(m_RailState.OnClearRequested, HandleClearRequested);
        m_StateBinder.Bind(m_RailState.OnUndoRequested, HandleUndoRequested);
        m_StateBinder.Bind(m_RailState.OnExecuteRequested, HandleExecuteRequested);
        
        FSM.TransitionTo(m_RailState);
    }

    /// <summary>
    /// The guard keeps the state in its current mode when no semaphores remain. In semaphore mode
    /// only OnFinished is bound, so the rail sub-state's menu, undo, clear and execute requests are
    /// not handled there.
    /// </summary>
    private void SetSemaphoreMode()
    {
        if (AppManager.Instance.Game.LevelMgr.CurrentLevel.SemaphoreCount <= 0)
        {
            return;
        }
        
        if (m_UI != null && m_UI.BottomLeftPanel.PlaceModeToggle != null)
        {
            m_UI.BottomLeftPanel.PlaceModeToggle.SetIsPlaceMode(true, false);
        }
        
        m_UI.SetDestroyModeOverlayVisibility(false);
        
        m_StateBinder.Unbind();
        
        m_StateBinder.Bind(m_SemaphoreState.OnFinished, SetRailMode);
        
        FSM.TransitionTo(m_SemaphoreState);
    }

    private void HandleMenuRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        m_AudioMgr.PlayTheme(0); // the main (menu) theme
        
        // Each request handler gives audio and vibration feedback first, then raises its public
        // event.
        OnMenuRequested.Invoke();
    }

    private void HandleExecuteRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.PlayButton);
        
        OnPlayRequested.Invoke();
    }

    private void HandleUndoRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.UndoButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        
        // Only the last modification is reverted, and the hint system is then called with false,
        // as it is on entry.
        m_LevelMgr.UndoMgr.UndoLastModification();
        m_LevelMgr.HintSystem.ActivateHintSystem(false);
    }

    private void HandleClearRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.ClearButton);
        AppManager.Instance.Vibrations.LevelClearVibration();
        
        // All modifications back to the level's start state are reverted, and then OnClearFinished
        // is raised.
        m_LevelMgr.UndoMgr.UndoToStartState();
        m_LevelMgr.HintSystem.ActivateHintSystem(false);
        
        OnClearFinished.Invoke();
    }

    private void HandleSemaphoreButtonDown()
    {
        // OnDown switches mode only on a left mouse press this frame or when the current device is
        // touch. Other presses arriving through OnDown are ignored here.
        if (UnityEngine.Input.GetMouseButtonDown(0) || m_InputMgr.CurrentDevice == EInputDevice.Touch)
        {
            SetSemaphoreMode();
        }
    }

    private void HandleRailCountUpdated(int count)
    {
        // Sets the toggle count, animates it, and keeps the game cursor's rail count in step.
        m_BLPanel.PlaceModeToggle.SetCount(count);
        m_BLPanel.PlaceModeToggle.AnimateCounter();
        
        AppManager.Instance.Game.UIMgr.GameCursor.UpdateRailCount(count);
    }

    private void HandleSemaphoreCountUpdated(int count)
    {
        m_BLPanel.SemaphoreButton.SetCount(count);
    }

    private void HandleLoadPrevLevelDebug()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        OnLoadPrevLevelDebug.Invoke();
    }

    private void HandleLoadNextLevelDebug()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        OnLoadNextLevelDebug.Invoke();
    }

    private void HandleShowPanel()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        
        m_DebugPanel.Show();
        // The panel's state is saved after every show or hide.
        m_DebugPanel.SaveDebugPanelState();
    }
    
    private void HandleHidePanel()
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        
        m_DebugPanel.Hide();
        m_DebugPanel.SaveDebugPanelState();
    }

    private void HandleBonusToggleChanged(bool value)
    {
        m_AudioMgr.PlayUISFX(EUISFX.RegularButton);
        
        // The debug panel's colour follows the toggle's new value.
        m_DebugPanel.SetColor(value);
    }
}
