/*
 * Runs one play session of a level as a nested state machine with build, execute, force-cancel and
 * complete substates, and reports the outcome upward through its public events. On entry it caches
 * the managers, sets the speed level to 2 and enters the build substate. Each substate's events
 * are bound through m_Binder, which is unbound before every switch, so only the current substate's
 * handlers are live. Speed changes come from the speed-panel buttons or the fast-forward and
 * slow-motion input, which work only while executing. All speed changes go through
 * SetTimeScaleValue, which sets the time manager, the speed panel and the car sound together.
 */
using UnityEngine;
using LanreTec;
using MoreMountains.NiceVibrations;
using Rewired;



public class LevelPlayState : AGameState
{
    
    private LevelManager m_LevelMgr;
    private AudioManager m_AudioMgr;
    private UIBottomRightPanel m_BRPanel;
    private InputManager m_InputMgr;
    private bool m_DetectExecutionSpeedInput;
    readonly LevelPlayBuildState m_BuildState = new LevelPlayBuildState();
    readonly LevelPlayExecuteState m_ExecuteState = new LevelPlayExecuteState();
    readonly LevelPlayForceCancelState m_ForceCancelState = new LevelPlayForceCancelState();
    readonly LevelPlayCompleteState m_CompleteState = new LevelPlayCompleteState();

    public LevelPlayForceCancelState forceCancelState
    {
        get { return m_ForceCancelState; }

    }

    
    public readonly AEvent OnLevelCompleted = new AEvent();
    public readonly AEvent OnLevelFailed = new AEvent();
    public readonly AEvent OnMenuRequested = new AEvent();
    public readonly AEvent OnReloadRequested = new AEvent();
    public readonly AEvent OnPrevLevelRequestedDebug = new AEvent();
    public readonly AEvent OnNextLevelRequestedDebug = new AEvent();

    /// <summary>
    /// Registers the four substates once; the same substate instances are reused every time this
    /// state is entered.
    /// </summary>
    public LevelPlayState() : base(EStateID.LevelPlay)
    {
        FSM.AddState(m_BuildState);
        FSM.AddState(m_ExecuteState);
        FSM.AddState(m_ForceCancelState);
        FSM.AddState(m_CompleteState);
    }

    /// <summary>
    /// The manager fields are filled here and not in the constructor, so UpdateInput and the speed
    /// methods depend on at least one entry having happened.
    /// </summary>
    protected override void HandleEnter(AState prevState)
    {
        m_AudioMgr = AppManager.Instance.Audio;
        GameManager gameMgr = AppManager.Instance.Game;
        m_LevelMgr = gameMgr.LevelMgr;
        GameUIManager uiMgr = gameMgr.UIMgr;
        m_InputMgr = AppManager.Instance.Input;
        m_BRPanel = uiMgr.BottomRightPanel;
        // Set Start Time scale
        SetTimeScaleValue(2);
        EnterBuildState();
    }

    protected override void HandleLeave(AState nextState)
    {

    }

    /// <summary>
    /// Only execution-speed input is polled here.
    /// </summary>
    protected override void HandleUpdate()
    {
        UpdateInput();
    }

    /// <summary>
    /// Called on entry and again after a cancel; HandleCancelRequested unbinds first, so bindings
    /// do not pile up across rounds. The speed buttons are hidden and keyboard speed input is
    /// switched off, so the speed cannot change while building.
    /// </summary>
    private void EnterBuildState()
    {
        // Top Right Panel Bindings
        m_Binder.Bind(m_BuildState.OnPlayRequested, HandlePlayRequested);
        // Bottom Left Panel Bindings
        m_Binder.Bind(m_BuildState.OnMenuRequested, HandleMenuRequested);
        m_Binder.Bind(m_BuildState.OnReloadRequested, HandleReloadRequested);
        m_Binder.Bind(m_BuildState.OnClearFinished, HandleBuildClearFinished);
        //Debug Bindings
        m_Binder.Bind(m_BuildState.OnLoadPrevLevelDebug, HandleLoadPrevLvlDebug);
        m_Binder.Bind(m_BuildState.OnLoadNextLevelDebug, HandleLoadNextLvlDebug);

        m_BRPanel.ExeSpeedPanel.DecreaseButton.Hide(true, true);
        m_BRPanel.ExeSpeedPanel.IncreaseButton.Hide(true, true);

        // Set detect input off
        m_DetectExecutionSpeedInput = false;



        // The bindings are made before the transition, so any event the build substate raises as
        // it enters already has a handler.
        FSM.TransitionTo(m_BuildState);
    }

    /// <summary>
    /// Unbinding drops every build binding, including menu, reload and debug, so those requests are
    /// ignored until the build substate is entered again.
    /// </summary>
    public void HandlePlayRequested()
    {
        
        m_Binder.Unbind();
        EnterExecuteState();
    }

    /// <summary>
    /// A rebuild puts the speed back to normal; the speed level a cancel carries over is reset
    /// here.
    /// </summary>
    private void HandleBuildClearFinished()
    {
        // If rebuild is triggered reset timescale
        SetTimeScaleValue(2);
    }

    /// <summary>
    /// Lets callers pause or resume the execute substate's update without leaving the substate.
    /// </summary>
    public void SetRunHandleUpdate(bool value)
    {
        m_ExecuteState.RunHandleUpdate = value;
    }



    /// <summary>
    /// Execution raises OnLevelFinished with a victory flag, which goes to HandleLevelCompleted, or
    /// raises a cancel, which goes back to build. This is the only place the speed buttons are
    /// shown and speed input is switched on.
    /// </summary>
    private void EnterExecuteState()
    {

        
        // Bind top left panel stuffs
        m_Binder.Bind<bool>(m_ExecuteState.OnLevelFinished, HandleLevelCompleted);
        m_Binder.Bind(m_ExecuteState.OnCancelRequested, HandleCancelRequested);

        m_BRPanel.ExeSpeedPanel.DecreaseButton.Show(true, true);
        m_BRPanel.ExeSpeedPanel.IncreaseButton.Show(true, true);

        // Set detect input on
        m_DetectExecutionSpeedInput = true;

        // Bind Execution Speed Panel
        m_Binder.Bind(m_BRPanel.ExeSpeedPanel.DecreaseButton.OnClicked, HandleDecreaseSpeedRequested);
        m_Binder.Bind(m_BRPanel.ExeSpeedPanel.IncreaseButton.OnClicked, HandleIncreaseSpeedRequested);

        
        FSM.TransitionTo(m_ExecuteState);
    }

    /// <summary>
    /// Reached from the execute substate's cancel and from the force-cancel substate. It restores
    /// the camera, resets the execution and tile actions, then rebinds the build events.
    /// EnterBuildState does not reset the speed level, so the level used while executing is kept
    /// until a clear finishes.
    /// </summary>
    private void HandleCancelRequested()
    {
        AppManager.Instance.Game.CameraMgr.ReturnLastPosition();
        m_Binder.Unbind(); // Unbind ForceCancel Related Stuffs
        m_LevelMgr.ResetPlayExecution();
        AppManager.Instance.Game.ActionManager.ResetTileActions();
        EnterBuildState();
    }







    /// <summary>
    /// If both buttons go down in the same frame, the increase runs first and then the decrease.
    /// </summary>
    private void UpdateInput()
    {
        if (m_DetectExecutionSpeedInput && m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_FASTFORWARD))
        {
            HandleIncreaseSpeedRequested();
        }

        if (m_DetectExecutionSpeedInput && m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_SLOWMOTION))
        {
            HandleDecreaseSpeedRequested();
        }
    }

    private void HandleIncreaseSpeedRequested()
    {
        IncreaseExecutionSpeed();
    }

    private void HandleDecreaseSpeedRequested()
    {
        DecreaseExecutionSpeed();
    }

    /// <summary>
    /// Requests the current level plus one; any upper bound is left to TimeManager. Example: from 2
    /// it asks for 3, which gives the fast-forward car sound.
    /// </summary>
    private void IncreaseExecutionSpeed()
    {
        SetTimeScaleValue(TimeManager.CurrentFixedTimescaleLevel + 1);
        m_AudioMgr.PlayUISFX(EUISFX.FastForwardButton);

    }

    /// <summary>
    /// Example: from 2 it asks for 1, which gives the slow-motion car sound.
    /// </summary>
    private void DecreaseExecutionSpeed()
    {
        SetTimeScaleValue(TimeManager.CurrentFixedTimescaleLevel - 1);
        m_AudioMgr.PlayUISFX(EUISFX.SlowMotionButton);
    }

    /// <summary>
    /// The UI and the sound read the level back from TimeManager after setting it, so they show the
    /// level that was actually applied. Every call also triggers a button-click vibration,
    /// including the call made on entry and the one made after a rebuild.
    /// </summary>
    private void SetTimeScaleValue(int level)
    {
        TimeManager.SetFixedTimeScale(level, false);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        // Update UI
        m_BRPanel.ExeSpeedPanel.UpdateExecutionSpeed(TimeManager.CurrentFixedTimescaleLevel);
        
        if (TimeManager.CurrentFixedTimescaleLevel < 2)
        {
            m_AudioMgr.SlowMotionCarSound();
        }
            
        else if (TimeManager.CurrentFixedTimescaleLevel > 2)
        {
            m_AudioMgr.FastForwardCarSound();
        }
        else
        {
            m_AudioMgr.NormalCarSound();
        }
    }

    //**********************************************************************************************
    //**************  DEBUG FUNCTIONS ***********************************************************
    private void HandleDebugLevelHighlightRequested()
    {

    }



    /// <summary>
    /// On a victory the speed goes back to 2 and the complete substate runs until OnFinished. On a
    /// failure the force-cancel substate's cancel leads to HandleCancelRequested, which returns to
    /// build. Speed input is switched off in both branches, but the speed buttons stay shown,
    /// because only EnterBuildState hides them.
    /// </summary>
    private void HandleLevelCompleted(bool isVictory)
    {
        m_Binder.Unbind();
        // Set detect input off
        m_DetectExecutionSpeedInput = false;
        if (isVictory)
        {
            SetTimeScaleValue(2);
            m_Binder.Bind(m_CompleteState.OnFinished, HandleCompleteFinished);
            FSM.TransitionTo(m_CompleteState); 
        }
        else
        {

            m_Binder.Bind(m_ForceCancelState.OnCancelRequested, HandleCancelRequested);
            FSM.TransitionTo(m_ForceCancelState);
        }
    }

    /// <summary>
    /// The outer flow hears of the completion only after the complete substate has finished.
    /// </summary>
    private void HandleCompleteFinished()
    {
        m_Binder.Unbind();
        OnLevelCompleted.Invoke();
    }

    /// <summary>
    /// Unbinding first means no substate handler is live while the owner reacts to the reload
    /// event.
    /// </summary>
    private void HandleReloadRequested()
    {
        
        m_Binder.Unbind();
        OnReloadRequested.Invoke();
    }

    private void HandleMenuRequested()
    {
        

        m_Binder.Unbind();

        OnMenuRequested.Invoke();
    }

    // Debug Stuffs
    private void HandleLoadPrevLvlDebug()
    {
        m_Binder.Unbind();
        OnPrevLevelRequestedDebug.Invoke();
    }

    private void HandleLoadNextLvlDebug()
    {
        m_Binder.Unbind();
        OnNextLevelRequestedDebug.Invoke();
    }

}
