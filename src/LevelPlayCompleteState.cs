/*
 * Plays the level-complete outro. On entry it gives success feedback, shows a toast when the world
 * has a bonus level for this level, records faster-solution and completion in the save, moves the
 * camera to its outro view and queues end animations for locomotives and cars. Update and
 * FixedUpdate keep ticking the ActionManager so that those animations play. Once m_Timer reaches
 * OUTRO_DURATION seconds, it plays the exit sound and raises OnFinished.
 */
using LanreTec;

public class LevelPlayCompleteState : AGameState
{
    private CameraManager m_CameraMgr;
    
    private ActionManager m_ActionManager;

    private float m_Timer;
    
    /// <summary>
    /// OUTRO_DURATION is in seconds and is compared with time accumulated from deltaTime.
    /// ACTION_TICK_DELAY is passed to the locomotive and car finish actions.
    /// </summary>
    private const float OUTRO_DURATION = 3.0f;
    private const int ACTION_TICK_DELAY = 10;
    
    public readonly AEvent OnFinished = new AEvent();

    public LevelPlayCompleteState() : base(EStateID.LevelPlayComplete)
    {
    }

    protected override void HandleEnter(AState prevState)
    {
        AppManager.Instance.Audio.PlayLevelFlowSFX(ELevelFlowSFX.LevelComplete);
        AppManager.Instance.Vibrations.LevelSuccessVibration();
        AppManager.Instance.Vibrations.LevelSuccessVibration();
        
        GameManager game = AppManager.Instance.Game;
        
        LevelData levelData = game.LevelMgr.CurrentLevel.Data;
        
        SaveManager saveMgr = AppManager.Instance.Save;
        SettingsManager settingsMgr = AppManager.Instance.Settings;

        WorldData worldData = AppManager.Instance.Game.LevelMgr.LevelSelectData.GetWorld(levelData);
        
        // Index 0 picks the first bonus level for the toast. A null worldData skips this block and
        // is only logged further down.
        if (worldData && worldData.HasBonusLevels(levelData))
        {
            LevelData bonusLvl = worldData.GetBonus(levelData, 0);
            AppManager.Instance.Game.UIMgr.ToastUnlockedBonus(bonusLvl, levelData);
        }

        // The faster solution is recorded only when the rail count is above zero, the level is not
        // flagged NotPossibleFasterSolution, and it has not already been saved. The achievement
        // call happens only on that first save.
        if (game.LevelMgr.CurrentLevel.RailCount > 0 && !game.LevelMgr.CurrentLevel.Data.NotPossibleFasterSolution && !saveMgr.HasLevelBeenSolvedFaster(levelData))
        {
            saveMgr.SaveLevelForFasterSolution(levelData);
            AppManager.Instance.Platform.AchievementManager.SetFasterSolutionAchievement();
        }

        saveMgr.SetLevelCompleted(levelData);

        m_CameraMgr = game.CameraMgr;
        
        m_CameraMgr.BindCameraPivots(settingsMgr.IsReduceMotionOn);
        
        if (worldData == null)
        {
            UnityEngine.Debug.LogWarning("WorldData is NULL!");
        }

        m_CameraMgr.SetOutroVCamera(settingsMgr.IsReduceMotionOn);

        // The timer is reset on each entry so that every outro runs its full duration.
        m_Timer = 0.0f;
        
        m_ActionManager = game.ActionManager;
        
        HandleEndAnimation();
    }

    private void SaveLevelSolutionOnComplete()
    {
        LevelManager lvlMgr = AppManager.Instance.Game.LevelMgr;

        // A solution is saved only when the level data has none, meaning it is null or has zero
        // length.
        if (lvlMgr.CurrentLevel.Data.LevelSolution == null ||
            (lvlMgr.CurrentLevel.Data.LevelSolution != null && lvlMgr.CurrentLevel.Data.LevelSolution.Length == 0))
        {
            AppManager.Instance.Game.LevelMgr.SaveLevelSolution();
        }
    }
    
    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        // The check runs before the increment. With 0.02 s frames, m_Timer first reaches 3.0 after
        // 150 updates, so the event fires on about the 151st update.
        if (m_Timer >= OUTRO_DURATION)
        {
            AppManager.Instance.Audio.PlayLevelFlowSFX(ELevelFlowSFX.LevelExit);
            OnFinished.Invoke();
        }

        if (m_ActionManager)
        {
            m_ActionManager.HandleUpdate(false);
        }
        
        m_Timer += UnityEngine.Time.deltaTime;
    }

    protected override void HandleFixedUpdate()
    {
        base.HandleFixedUpdate();
        
        if (m_ActionManager)
        {
            // This passes finishAnimation true and skipCarActions false.
            m_ActionManager.HandleFixedUpdate(true, false);
        }
    }

    protected override void HandleLeave(AState nextState)
    {
        AppManager.Instance.Audio.StopCarRidingSFX();
        
        if (m_ActionManager)
        {
            m_ActionManager.ResetActionManager();
        }
    }

    private void HandleEndAnimation()
    {
        LevelManager lm = AppManager.Instance.Game.LevelMgr;
        // Every locomotive gets its particle and animation actions first. The queued tile actions
        // are then added to the ActionManager before the cars get their finish actions.
        var locomotives = lm.CurrentLevel.GetTilesOfType<LocomotiveTile>();
        for (int i = 0; i < locomotives.Count; i++)
        {
            locomotives[i].HandleParticleAction();
            locomotives[i].HandleLocomotiveAnimationAction(ACTION_TICK_DELAY);
        }
        
        ActionManager.AddTileActionsFromQueue();

        for (int i = 0; i < lm.CurrentLevel.Cars.Count; i++)
        {
            lm.CurrentLevel.Cars[i].SetLevelFinishAction(ACTION_TICK_DELAY);
        }
    }
}
