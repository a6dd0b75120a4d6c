/*
 * Runs the credits screen through a one-state FSM and leaves it by loading another scene.
 * StartCredits binds the scroll state's exit, level and story events and enters that state. Each
 * event unbinds, resets the FSM, subscribes a self-removing sceneLoaded handler, and loads the
 * game, story or menu scene. The requested level or story is kept in a field because the
 * scene-loaded callback only receives the scene.
 */
using LanreTec;
using UnityEngine.SceneManagement;

public class CreditsFlow : AFSMModule
{
    private CreditsScrollState m_CreditsScrollState = new CreditsScrollState();
    private LevelData m_TargetLevel;
    private StoryData m_TargetStory;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        // input
        ASISingleton<AppManager>.Instance.Input.SetPlayerInputMap(EInputMap.Credits);

        // FSM
        FSM.AddState(m_CreditsScrollState);
    }

    protected override void HandleUninitialization()
    {
        base.HandleUninitialization();
    }

    public void StartCredits()
    {
        // Does nothing if already in the scroll state. Otherwise it clears earlier bindings first
        // so each handler is bound once.
        if (FSM.CurrentStateId != m_CreditsScrollState.Id)
        {
            // FSM
            m_StateBinder.Unbind();
            m_StateBinder.Bind(m_CreditsScrollState.OnExit, HandleExitCredits);
            m_StateBinder.Bind<LevelData>(m_CreditsScrollState.OnLevelRequested, HandleBonusLevelRequested);
            m_StateBinder.Bind<StoryData>(m_CreditsScrollState.OnStoryRequested, HandleBonusStoryRequested);
            FSM.TransitionTo(m_CreditsScrollState);
        }
    }

    private void HandleBonusLevelRequested(LevelData level)
    {
        m_TargetLevel = level;
        m_StateBinder.Unbind();
        FSM.Reset();
        SceneManager.sceneLoaded += HandleGameSceneLoaded;
        SceneManager.LoadSceneAsync("game");
    }

    private void HandleBonusStoryRequested(StoryData story)
    {
        m_TargetStory = story;
        m_StateBinder.Unbind();
        FSM.Reset();
        SceneManager.sceneLoaded += HandleStorySceneLoaded;
        SceneManager.LoadSceneAsync("story");
    }

    /// <summary>
    /// Other scenes loaded meanwhile are ignored and the handler stays subscribed until "game"
    /// arrives. It then removes itself so later loads do not reload the level.
    /// </summary>
    private void HandleGameSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "game")
        {
            SceneManager.sceneLoaded -= HandleGameSceneLoaded;
            ASISingleton<AppManager>.Instance.Game.Flow.SafeLoadLevel(m_TargetLevel, false);
        }
    }

    private void HandleStorySceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "story")
        {
            SceneManager.sceneLoaded -= HandleStorySceneLoaded;
            // Starts the requested story at index 0.
            ASISingleton<AppManager>.Instance.Story.Flow.LoadStory(m_TargetStory, 0);
        }
    }

    private void HandleExitCredits()
    {
        // FSM
        m_StateBinder.Unbind();
        FSM.Reset();
        SceneManager.sceneLoaded += HandleMenuSceneLoaded;
        SceneManager.LoadSceneAsync("menu");
    }

    private void HandleMenuSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Removes itself on the first scene load, whatever the scene's name.
        SceneManager.sceneLoaded -= HandleMenuSceneLoaded;
    }
}
