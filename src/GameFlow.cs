/*
 * Runs the level lifecycle as a state machine with three states: load, play and unload. Loading a
 * level sets the load state's target, and its finish handler moves to the play state after binding
 * the play state's reload, menu, fail, complete and debug events. Each of those events goes
 * through the unload state, and the callback passed to UnloadLevel then decides what to load next,
 * or whether to leave for the story or menu scene. m_CurrentLevel is the shared cursor for all of
 * these steps. StartGame must run before any level lookup, because m_LevelSelectData is only set
 * there.
 */
using LanreTec;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameFlow : AFSMModule
{
    /// <summary>
    /// The level that load, reload and unload callbacks act on, and the key for world, achievement,
    /// story and save lookups. Callers assign it before unloading so the continuation reloads it.
    /// </summary>
    private LevelData           m_CurrentLevel;
    /// <summary>
    /// Passed to LevelManager.LoadLevel by the load state, which then clears it through
    /// ResetIsTesting, so it affects only the next load.
    /// </summary>
    private bool                m_IsTesting;

    /// <summary>
    /// Null until StartGame runs; every navigation and achievement helper dereferences it.
    /// </summary>
    private LevelSelectData     m_LevelSelectData;
    private UIDebugPanel        m_DebugPanel;

    /// <summary>
    /// True only while a DEBUG handler body runs; the load state reads it to skip the intro camera.
    /// </summary>
    private bool                m_DebugLoadLevel;
    /// <summary>
    /// While true, UnloadLevel returns at once, so no unload or follow-up load happens.
    /// </summary>
    private bool                m_InLevelEditor;

    private LevelLoadState      m_LoadState = new LevelLoadState();
    private LevelPlayState      m_PlayState = new LevelPlayState();
    private LevelUnloadState    m_UnloadState = new LevelUnloadState();

    public LevelPlayState PlayState { get { return m_PlayState; } }
    public bool IsTesting { get { return m_IsTesting; } }
    public bool DebugLoadLevel { get { return m_DebugLoadLevel; } }

    /// <summary>
    /// Registers the three states so TransitionTo can target them. It also caches the debug panel,
    /// whose bonus toggle picks between bonus and main-path progression.
    /// </summary>
    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        ASISingleton<AppManager>.Instance.Input.SetPlayerInputMap(EInputMap.Game);
    
        FSM.AddState(m_LoadState);
        FSM.AddState(m_PlayState);
        FSM.AddState(m_UnloadState);

        m_DebugPanel = ASISingleton<AppManager>.Instance.Game.UIMgr.DebugPanel;
    }

    protected override void HandleUninitialization()
    {
        base.HandleUninitialization();
    }

    public void StartGame()
    {
        // Must run before SafeLoadLevel or any navigation, since they all read this data.
        m_LevelSelectData = ASISingleton<AppManager>.Instance.Game.LevelMgr.LevelSelectData;
    }

    private void LoadLevel(LevelData level)
    {
        m_CurrentLevel = level;
        LoadCurrentLevel();
    }

    private void LoadCurrentLevel()
    {
        // A null current level does nothing; the target is set before the transition so the load
        // state's HandleEnter sees it.
        if (m_CurrentLevel != null)
        {
            m_LoadState.SetTargetLevel(m_CurrentLevel);
            m_StateBinder.Bind(m_LoadState.OnFinished, HandleLoadLevelFinished);
            FSM.TransitionTo(m_LoadState);
        }
    }

    /// <summary>
    /// The onFinished callback runs when the unload state finishes. Returning early in the editor
    /// also means onFinished is never bound, so the reload or next-level step never runs.
    /// </summary>
    private void UnloadLevel(System.Action onFinished)
    {
        if (m_InLevelEditor)
        {
            return;
        }

        m_StateBinder.Bind(m_UnloadState.OnFinished, onFinished);
        FSM.TransitionTo(m_UnloadState);
    }

    private void HandleLevelUnloaded()
    {
        m_StateBinder.Unbind();
        LoadLevel(m_CurrentLevel);
    }

    private void HandleLoadLevelFinished()
    {
        // The load-finished binding is dropped first, then the six play-state events are bound for
        // this level's session.
        m_StateBinder.Unbind();
        m_StateBinder.Bind(m_PlayState.OnReloadRequested, HandleReloadRequested);
        m_StateBinder.Bind(m_PlayState.OnMenuRequested, HandleMenuRequested);
        m_StateBinder.Bind(m_PlayState.OnLevelFailed, HandleLevelFailed);
        m_StateBinder.Bind(m_PlayState.OnLevelCompleted, HandleLevelCompleted);
        m_StateBinder.Bind(m_PlayState.OnPrevLevelRequestedDebug, DEBUG_HandlePrevLevelRequested);
        m_StateBinder.Bind(m_PlayState.OnNextLevelRequestedDebug, DEBUG_HandleNextLevelRequested);

        FSM.TransitionTo(m_PlayState);
    }

    private void HandleReloadRequested()
    {
        m_Binder.Unbind();
        UnloadLevel(HandleReloadLevel);
    }
    
    /// <summary>
    /// Failure is treated like a reload request: unload, then load the same m_CurrentLevel again.
    /// </summary>
    private void HandleLevelFailed()
    {
        m_Binder.Unbind();
        UnloadLevel(HandleReloadLevel);
    }

    private void HandleLevelCompleted()
    {
        m_StateBinder.Unbind();
        // Input is saved before unloading, while LevelMgr.CurrentLevel still holds the level that
        // was just played.
        SaveUserInput();
        UnloadLevel(HandleGoToNextLevel);
    }

    /// <summary>
    /// After completion, the next bonus level is tried first when the debug toggle is on, falling
    /// back to the main path. When nothing follows, theme 0 plays. The story scene loads only if
    /// the finished level is its world's last level and that world has a story with a postcard
    /// sprite; otherwise the menu scene loads.
    /// </summary>
    private void HandleGoToNextLevel()
    {
        m_StateBinder.Unbind();

        LevelData    level = null;
        if(m_DebugPanel.IsBonusToggleOn)
        {
            level = GetNextBonus(true);
        }
        else
        {
            level = GetNextLevel();
        }

        if (level != null)
        {
            // Runs while m_CurrentLevel is still the finished level, so achievements refer to the
            // world just played.
            SetBaseAchievement();
            LoadLevel(level);
        }
        else
        {
            WorldData   world = m_LevelSelectData.GetWorld(m_CurrentLevel);
            ASISingleton<AppManager>.Instance.Audio.PlayTheme(0);

            if(world != null && world.LastLevel == m_CurrentLevel && world.StoryData != null && world.StoryData.PostcardSprite != null)
            {
                LoadStory();
            }
            else
            {
                LoadMenu();
            }
        }
    }

    private void SaveUserInput()
    {
        // Serialised from the live level in LevelManager but stored under m_CurrentLevel.
        string userInput = ASISingleton<AppManager>.Instance.Game.LevelMgr.CurrentLevel.SaveUserInput();
        ASISingleton<AppManager>.Instance.Save.SaveUserInput(m_CurrentLevel, userInput);
    }
    
    private void HandleGoToPrevLevel()
    {
        m_StateBinder.Unbind();

        LevelData   level = null;
        if (m_DebugPanel.IsBonusToggleOn)
        {
            level = GetPrevBonus();
        }
        else
        {
            level = GetPrevLevel();
        }

        if (level != null)
        {
            LoadLevel(level);
        }
    }

    private void HandleReloadLevel()
    {
        m_StateBinder.Unbind();
        LoadLevel(m_CurrentLevel);
    }

    private LevelData GetNextLevel(bool forceNext = false)
    {
        // A successful lookup also records the level's name as LastPlayed, so calling this has a
        // save side effect that the bonus and previous-level lookups lack.
        LevelData    nextLevel = m_LevelSelectData.GetNextLevel(m_CurrentLevel, forceNext);
        if (nextLevel != null)
        {
            ASISingleton<AppManager>.Instance.Save.LastPlayed = nextLevel.name;
        }

        return nextLevel;
    }

    private LevelData GetNextBonus(bool forceNext = false)
    {
        // forceNext is not used by the bonus lookup; it only reaches the main-path fallback.
        LevelData nextBonus = m_LevelSelectData.GetNextLevelBonus(m_CurrentLevel);
        if(nextBonus == null)
        {
            return GetNextLevel(forceNext);
        }
        else
        {
            return nextBonus;
        }
    }

    private LevelData GetPrevBonus()
    {
        LevelData prevBonus = m_LevelSelectData.GetPrevLevelBonus(m_CurrentLevel);
        if (prevBonus == null)
        {
            return GetPrevLevel();
        }
        else
        {
            return prevBonus;
        }
    }

    private LevelData GetPrevLevel()
    {
        return m_LevelSelectData.GetPrevLevel(m_CurrentLevel);
    }

    /// <summary>
    /// level must be non-null, since its name is read right away. The current level is unloaded
    /// first, and HandleLevelUnloaded then loads the newly set m_CurrentLevel.
    /// </summary>
    public void SafeLoadLevel(LevelData level, bool isTesting = false)
    {
        m_CurrentLevel = level;
        ASISingleton<AppManager>.Instance.Save.LastPlayed = level.name;
        m_IsTesting = isTesting;
        UnloadLevel(HandleLevelUnloaded);
    }

    public void SafeLoadLevel()
    {
        // Starts from VeryFirstLevel, so StartGame must have run.
        SafeLoadLevel(m_LevelSelectData.VeryFirstLevel);
    }

    private void HandleMenuRequested()
    {
        SaveUserInput();
        LoadMenu();
    }

    private void HandleMenuSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Unsubscribes itself, so the handler runs for exactly one scene load.
        SceneManager.sceneLoaded -= HandleMenuSceneLoaded;
    }

    public void EDITOR_ExecuteLevel(bool runHandleUpdate = true)
    {
        // Starts play directly on the play state; runHandleUpdate is passed on to it.
        m_PlayState.HandlePlayRequested();
        m_PlayState.SetRunHandleUpdate(runHandleUpdate);
    }

    public void ResetIsTesting()
    {
        m_IsTesting = false;
    }

    private void LoadStory()
    {
        SetBaseAchievement();
        
        // Bindings and the state machine are cleared before the scene changes, so no play or
        // unload event reaches this flow afterwards.
        m_StateBinder.Unbind();
        FSM.Reset();
        SceneManager.sceneLoaded += HandleStorySceneLoaded;
        SceneManager.LoadSceneAsync("story");
    }

    private void SetBaseAchievement()
    {
        WorldData world = m_LevelSelectData.GetWorld(m_CurrentLevel);
        // When the world index equals Worlds.Count, only the credits achievement is set and the
        // world check is skipped.
        if (m_LevelSelectData.GetWorldIndex(world) == m_LevelSelectData.Worlds.Count)
        {
            ASISingleton<AppManager>.Instance.Platform.AchievementManager.SetCreditsLevelAchievement();
            return;
        }

        if (AreAllLevelsInWorldCompleted(world))
        {
            ASISingleton<AppManager>.Instance.Platform.AchievementManager.SetWorldBaseAchievement(world);
        }
    }

    private bool AreAllLevelsInWorldCompleted(WorldData world)
    {
        // A null world counts as incomplete. A world with zero levels returns true because the
        // loop never runs.
        if(world == null)
        {
            return false;
        }

        SaveManager saveMgr = ASISingleton<AppManager>.Instance.Save;
        for(int levelIndex = 0; levelIndex < world.Levels.Count; ++levelIndex)
        {
            if(!saveMgr.IsLevelCompleted(world.GetLevelAt(levelIndex)))
            {
                return false;
            }
        }

        return true;
    }

    private void HandleStorySceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scene loads other than "story" are ignored and keep the handler subscribed. The story
        // starts at card 0 with shuffling off.
        if (scene.name == "story")
        {
            StoryData       storyData = m_LevelSelectData.GetWorld(m_CurrentLevel).StoryData;
            SceneManager.sceneLoaded -= HandleStorySceneLoaded;
            StoryManager    storyMgr = ASISingleton<AppManager>.Instance.Story;
            storyMgr.SetIsShuffleCardsOn(false);
            storyMgr.Flow.LoadStory(storyData, 0);
        }
    }

    private void LoadMenu()
    {
        GameUIManager   uiMgr = ASISingleton<AppManager>.Instance.Game.UIMgr;
        // The loading canvas is shown and the game UI hidden before the async menu load begins.
        uiMgr.LoadingCanvas.SetActive(true);
        uiMgr.gameObject.SetActive(false);

        if (CheckForBonusPathCompletion())
        {
            WorldData world = m_LevelSelectData.GetWorld(m_CurrentLevel);
            ASISingleton<AppManager>.Instance.Platform.AchievementManager.SetWorldBonusAchievement(world);
        }
        
        m_StateBinder.Unbind();
        SceneManager.sceneLoaded += HandleMenuSceneLoaded;
        SceneManager.LoadSceneAsync("menu");
    }

    /// <summary>
    /// Returns true only if the current world has at least one bonus level and every bonus level is
    /// completed. For example, in a world where only its second level has two bonuses and one is
    /// unfinished, the inner loop breaks and the method returns false. A world with no bonuses
    /// keeps hasAnyBonus false and returns false.
    /// </summary>
    private bool CheckForBonusPathCompletion()
    {
        SaveManager saveMgr = ASISingleton<AppManager>.Instance.Save;
        WorldData world = m_LevelSelectData.GetWorld(m_CurrentLevel);

        LevelData bonusLevel;
        bool resultCheck = true;
        bool hasAnyBonus = false;

        if (world != null)
        {
            for (int levelIndex = 0; levelIndex < world.Levels.Count; ++levelIndex)
            {
                if (world.Levels[levelIndex].BonusLevels.Count > 0)
                {
                    hasAnyBonus = true;

                    for (int bonusIndex = 0; bonusIndex < world.Levels[levelIndex].BonusLevels.Count; ++bonusIndex)
                    {
                        bonusLevel = world.Levels[levelIndex].BonusLevels[bonusIndex];
                        if(!saveMgr.IsLevelCompleted(bonusLevel))
                        {
                            resultCheck = false;
                            break;
                        }
                    }

                    if(!resultCheck)
                    {
                        break;
                    }
                }
            }
        }

        if(hasAnyBonus == true)
        {
            return resultCheck;
        }

        return hasAnyBonus;
    }

    public void SetInLevelEditor(bool value)
    {
        m_InLevelEditor = value;
    }

    private void DEBUG_HandlePrevLevelRequested()
    {
        // The flag covers only this synchronous body and is cleared before the method returns.
        m_DebugLoadLevel = true;

        LevelData prevLevel = null;
        // This lookup only decides whether to step back. HandleGoToPrevLevel repeats it after
        // unloading, and if nothing is found the current level is reloaded instead.
        if (m_DebugPanel.IsBonusToggleOn)
        {
            prevLevel = GetPrevBonus();
        }
        else
        {
            prevLevel = GetPrevLevel();
        }

        if (prevLevel != null)
        {
            UnloadLevel(HandleGoToPrevLevel);
        }
        else
        {
            UnloadLevel(HandleReloadLevel);
        }

        m_DebugLoadLevel = false;
    }

    private void DEBUG_HandleNextLevelRequested()
    {
        m_DebugLoadLevel = true;

        LevelData    nextLevel = null;
        if (m_DebugPanel.IsBonusToggleOn)
        {
            nextLevel = GetNextBonus(true);
        }
        else
        {
            nextLevel = GetNextLevel(true);
        }

        if (nextLevel != null)
        {
            // m_CurrentLevel is switched before unloading so HandleReloadLevel loads the new
            // level; forceNext asks the main-path lookup to return a following level.
            m_CurrentLevel = nextLevel;
            UnloadLevel(HandleReloadLevel);
        }
        else
        {
            UnloadLevel(HandleReloadLevel);
        }

        m_DebugLoadLevel = false;
    }
}
