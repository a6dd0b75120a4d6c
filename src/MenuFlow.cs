/*
 * Top-level menu state machine over the panel-load, level-select, settings and exit-confirmation
 * states. Every route unbinds m_StateBinder before binding the next state's events, so only the
 * current state drives it. StartGame enters panel load, and when that finishes the level-select
 * events are bound and the machine moves to level select. Requests for a level, a story or the
 * credits store their target, reset the machine, subscribe to sceneLoaded and load the scene
 * asynchronously; the game and story handlers ignore other scenes, then unsubscribe and pass the
 * target on. Settings and a cancelled exit both return to level select without reloading the
 * panel.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MenuFlow : AFSMModule
{
    MenuLevelSelectPanelLoadState m_LevelSelectPanelLoadState;
    MenuLevelSelectState m_LevelSelectState;
    MenuSettingsState m_SettingsState;
    MenuExitConfirmationState m_ExitAppConfirmState;
    LevelData m_TargetLevel;
    StoryData m_TargetStory;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        // The menu input map is set before any state is added or entered.
        AppManager.Instance.Input.SetPlayerInputMap(EInputMap.Menu);

        //NOTE: This is the real first state here since we will always want to show the UI.
        m_LevelSelectState = new MenuLevelSelectState();
        m_LevelSelectPanelLoadState = new MenuLevelSelectPanelLoadState();
        m_SettingsState = new MenuSettingsState();
        m_ExitAppConfirmState = new MenuExitConfirmationState();
        
        FSM.AddState(m_LevelSelectState);
        FSM.AddState(m_LevelSelectPanelLoadState);
        FSM.AddState(m_SettingsState);
        FSM.AddState(m_ExitAppConfirmState);
    }

    public void StartGame()
    {
        ShowLevelSelect();
    }

    /// <summary>
    /// Skips the call if panel loading is already running, so it does not rebind or restart the
    /// load.
    /// </summary>
    public void ShowLevelSelect()
    {
        if (FSM.CurrentStateId != m_LevelSelectPanelLoadState.Id)
        {
            m_StateBinder.Unbind();
            m_StateBinder.Bind(m_LevelSelectPanelLoadState.OnFinished, HandleLevelSelectPanelLoaded);
            FSM.TransitionTo(m_LevelSelectPanelLoadState);
        }
    }

    /// <summary>
    /// Shared by the panel-loaded path and by the cancelled-exit path; unbinding first clears
    /// whichever state was bound before.
    /// </summary>
    private void BindLevelSelectPanelLoaded()
    {
        m_StateBinder.Unbind();

        m_StateBinder.Bind<LevelData>(m_LevelSelectState.OnLevelRequested, HandleLevelRequested);
        m_StateBinder.Bind<StoryData>(m_LevelSelectState.OnStoryRequested, HandleStoryRequested);
        m_StateBinder.Bind(m_LevelSelectState.OnSettingsFormClicked, HandleSettingsFormRequested);
        m_StateBinder.Bind(m_LevelSelectState.OnExitApplicationRequested, HandleExitApplicationRequested);
        m_StateBinder.Bind(m_LevelSelectState.OnCreditsRequested, HandleCreditsRequested);
    }

    void HandleLevelSelectPanelLoaded()
    {
        BindLevelSelectPanelLoaded();

        FSM.TransitionTo(m_LevelSelectState);
    }

    void HandleExitApplicationRequested()
    {
        m_StateBinder.Unbind();
        
        m_StateBinder.Bind<bool>(m_ExitAppConfirmState.OnFinished, HandleExitApplicationConfirm);
        FSM.TransitionTo(m_ExitAppConfirmState);
    }

    /// <summary>
    /// The handler only unsubscribes, and it runs on the next scene load whatever that scene's name
    /// is.
    /// </summary>
    void HandleCreditsRequested()
    {
        m_StateBinder.Unbind();
        FSM.Reset();
        SceneManager.sceneLoaded += HandleCreditsSceneLoaded;
        SceneManager.LoadSceneAsync("credits");
    }

    private void HandleCreditsSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= HandleCreditsSceneLoaded;
    }

    /// <summary>
    /// false returns to level select by rebinding and transitioning directly, skipping the
    /// panel-load state.
    /// </summary>
    void HandleExitApplicationConfirm(bool result)
    {
        if (!result)
        {
            BindLevelSelectPanelLoaded();
            FSM.TransitionTo(m_LevelSelectState);
        }
        else
        {
            AppManager.Instance.Menu.ExitApplication();
        }
    }

    /// <summary>
    /// The target is stored in a field because the scene loads asynchronously and
    /// HandleGameSceneLoaded reads it later.
    /// </summary>
    void HandleLevelRequested(LevelData level)
    {
        m_TargetLevel = level;
        m_StateBinder.Unbind();

        FSM.Reset();
        SceneManager.sceneLoaded += HandleGameSceneLoaded;
        SceneManager.LoadSceneAsync("game");
    }

    void HandleStoryRequested(StoryData story)
    {
        m_TargetStory = story;
        m_StateBinder.Unbind();
        
        FSM.Reset();
        SceneManager.sceneLoaded += HandleStorySceneLoaded;
        SceneManager.LoadSceneAsync("story");
    }

    /// <summary>
    /// The handler stays subscribed until a scene named "story" loads, so unrelated scene loads in
    /// between do not consume it.
    /// </summary>
    private void HandleStorySceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(scene.name != "story")
            return;
        
        SceneManager.sceneLoaded -= HandleStorySceneLoaded;

        StoryManager storyMgr = AppManager.Instance.Story;
        storyMgr.SetIsShuffleCardsOn(true);
        storyMgr.Flow.LoadStory(m_TargetStory);
    }

    /// <summary>
    /// Settings OnFinished is routed to HandleLevelSelectPanelLoaded, which rebinds the
    /// level-select events and transitions back.
    /// </summary>
    void HandleSettingsFormRequested()
    {
        m_StateBinder.Unbind();

        m_StateBinder.Bind(m_SettingsState.OnFinished, HandleLevelSelectPanelLoaded);
        FSM.TransitionTo(m_SettingsState);
    }
    
    /// <summary>
    /// Reads m_TargetLevel, which HandleLevelRequested set before starting the load.
    /// </summary>
    void HandleGameSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "game")
            return;
        
        SceneManager.sceneLoaded -= HandleGameSceneLoaded;

        MenuManager menuMgr = AppManager.Instance.Menu;
        
        AppManager.Instance.Game.Flow.SafeLoadLevel(m_TargetLevel);
    }

}
