/*
 * Runs the level simulation. On entry it disables camera drag, recentres the pivot, shows the
 * cancel and speed UI, starts the car riding sound, binds and resets the ActionManager, and turns
 * off car arrow animations and hints. Each Update and FixedUpdate ticks the ActionManager with car
 * actions enabled, unless RunHandleUpdate is false, which also skips the base processing. A cancel
 * from the button, or from an execute, clear or menu press, raises OnCancelRequested and resets
 * the ActionManager. The finish result is forwarded as OnLevelFinished(isVictory).
 */
using LanreTec;

public class LevelPlayExecuteState : AGameState
{
    private InputManager m_InputMgr;
    private AudioManager m_AudioMgr;
    
    private LevelManager m_LevelMgr;

    private ActionManager m_ActionManager;
    
    private UIBottomRightPanel m_BRPanel;

    private bool m_IsFastForwardActive;
    private bool m_IsSlowMotionActive;
    /// <summary>
    /// This flag is set on entry, so the first UpdateInput after entering reads no buttons. A press
    /// still reported as down on that frame therefore cannot cancel at once.
    /// </summary>
    private bool m_IgnoreFirstInput;

    public readonly AEvent<bool> OnLevelFinished = new AEvent<bool>();
    public readonly AEvent OnCancelRequested = new AEvent();

    /// <summary>
    /// This flag is public and set from outside. When it is false, both update methods return
    /// before calling base.
    /// </summary>
    public bool RunHandleUpdate = true;
    
    public LevelPlayExecuteState() : base(EStateID.LevelPlayExecute)
    {
    }

    protected override void HandleEnter(AState prevState)
    {
        AppManager app = AppManager.Instance;
        m_InputMgr = app.Input;

        app.Game.CameraMgr.EnableCameraDrag(false);
        app.Game.CameraMgr.ResetPivotPosition();
        
        GameManager game = app.Game;
        m_ActionManager = game.ActionManager;
        GameUIManager ui = game.UIMgr;
        m_BRPanel = ui.BottomRightPanel;

        ui.GameCursor.SetExecuteCursor();

        m_BRPanel.CancelButton.SetVisibility(true, false, true);
        m_BRPanel.ExeSpeedPanel.SetVisibility(true, false, true);
        m_Binder.Bind(m_BRPanel.CancelButton.OnClicked, HandleCancelRequested);
        
        m_AudioMgr = AppManager.Instance.Audio;
        
        m_AudioMgr.PlayCarRidingSFX(0);
        
        // The handler is bound before the reset, and the reset clears any state left from the
        // build phase.
        m_Binder.Bind(m_ActionManager.OnLevelFinished, HandleLevelFinished);
        
        m_IgnoreFirstInput = true;
        m_ActionManager.ResetActionManager();

        m_LevelMgr = game.LevelMgr;
        Level level = m_LevelMgr.CurrentLevel;
        // Disabling Car Arrow Icon Animations
        for (int i = 0; i < level.Cars.Count; i++)
        {
            level.Cars[i].DisableArrowAnimations();
        }
        
        m_LevelMgr.HintSystem.DeactivateHints();
        m_LevelMgr.HintSystem.HideHintButton(false);
    }

    protected override void HandleLeave(AState nextState)
    {
        if (m_BRPanel != null)
        {
            m_BRPanel.CancelButton.SetVisibility(false, false, true); 
            m_BRPanel.ExeSpeedPanel.SetVisibility(false, false, true);
        }

        m_AudioMgr.StopCarRidingSFX();
    }

    protected override void HandleUpdate()
    {
        if (!RunHandleUpdate)
        {
            return;
        }
        
        base.HandleUpdate();
        
        // Actions are advanced before input is read, so a cancel in this frame resets the manager
        // after that frame's update.
        m_ActionManager.HandleUpdate(false); 
        UpdateInput();
    }

    protected override void HandleFixedUpdate()
    {
        if (!RunHandleUpdate)
        {
            return;
        }
        
        base.HandleFixedUpdate();
        m_ActionManager.HandleFixedUpdate(finishAnimation: false, skipCarActions: false);
    }

    private void UpdateInput()
    {
        if (m_IgnoreFirstInput)
        {
            m_IgnoreFirstInput = false;
            return;
        }
            
        // Any of these three actions cancels the run, and only on the frame its button goes down.
        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_EXECUTE) ||
            m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_CLEAR) ||
            m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_MENU))
            HandleCancelRequested();
    }

    private void HandleCancelRequested()
    {
        m_AudioMgr.PlayUISFX(EUISFX.CancelButton);
        
        // Subscribers run before the reset, so during OnCancelRequested they still see the
        // ActionManager's current state.
        OnCancelRequested.Invoke();
        m_ActionManager.ResetActionManager();
        
        AppManager.Instance.Vibrations.ButtonClickVibration();
    }
    
    private void HandleLevelFinished(bool isVictory)
    {
        OnLevelFinished.Invoke(isVictory);
    }
}
