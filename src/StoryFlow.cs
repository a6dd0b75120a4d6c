/*
 * Adds the two story states to the module's state machine and routes their events. LoadStory
 * enters the load state, and its finished event moves on to the card state. The card state's
 * change event loops back through LoadStory, and its exit event loads the menu scene.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

public class StoryFlow : AFSMModule
{
	private StoryCardLoadState m_StoryLoadState;
	private StoryCardState m_StoryCardState;

	protected override void HandleInitialization()
	{
		base.HandleInitialization();

		// Set input state for story.
		AppManager.Instance.Input.SetPlayerInputMap(EInputMap.Story);
		
		m_StoryLoadState = new StoryCardLoadState();
		m_StoryCardState = new StoryCardState();

		FSM.AddState(m_StoryLoadState);
		FSM.AddState(m_StoryCardState);
	}


	public void LoadStory(StoryData story, int dir = 0)
	{
		// A request that arrives while the load state is already current is dropped, so a change
		// during loading is ignored.
		if (FSM.CurrentStateId != m_StoryLoadState.Id)
		{
			// m_StateBinder holds only the current state's events; each step unbinds before it
			// binds the next.
			m_StateBinder.Unbind();
			m_StateBinder.Bind(m_StoryLoadState.OnStoryCardLoadFinished, HandleStoryLoaded);
			// SetCard must come before TransitionTo, because the load state's HandleEnter reads
			// the target card.
			m_StoryLoadState.SetCard(story, dir);
			FSM.TransitionTo(m_StoryLoadState);
		}

	}


	void HandleStoryLoaded()
	{
		m_StateBinder.Unbind();
		m_StateBinder.Bind(m_StoryCardState.OnChangeCard, HandleLoadCard);
		m_StateBinder.Bind(m_StoryCardState.OnExitToMenu, HandleExitToMenu);
		
		FSM.TransitionTo(m_StoryCardState);
	}

	void HandleExitToMenu()
	{
		LoadMenu();
	}

	void LoadMenu()
	{
		m_StateBinder.Unbind();
		
		// Load menu scene before leaving the story scene.
		SceneManager.sceneLoaded += HandleMenuSceneLoaded;
		// With no LoadSceneMode given, the menu scene replaces the loaded scenes.
		SceneManager.LoadSceneAsync("menu");
	}

	private void HandleMenuSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= HandleMenuSceneLoaded;
	}

	private void HandleLoadCard(StoryData story, int dir)
	{
		LoadStory(story, dir);
	}

}
