/*
 * Two state-machine states drive the story card screen. StoryCardLoadState locks interaction and
 * passes a target story and direction to the story panel. When the panel reports that it has
 * loaded, the state raises OnStoryCardLoadFinished. StoryCardState then unlocks interaction, sets
 * up the exit, previous and next controls and polls input every frame. It raises OnChangeCard with
 * the next available world's story, or OnExitToMenu, and the owning flow answers by re-entering
 * the load state or leaving the scene. Both states fetch their managers from AppManager on each
 * entry and drop their event bindings when they are left.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.SceneManagement;


// Handle all story manager state logic
public class StoryCardLoadState : AGameState
{
    private StoryManager m_StoryMgr;
    private StoryUIManager m_UIMgr;
    private UIStoryPanel m_StoryPanel;
    /// <summary>
    /// Story to show on the next entry; null means the first world's story is used. HandleLeave
    /// clears it, so SetCard has to be called before every transition into this state.
    /// </summary>
    private StoryData m_TargetStory;
    /// <summary>
    /// Direction handed to the panel along with the story. SetCard supplies it, and the flow's
    /// LoadStory defaults it to 0.
    /// </summary>
    private int m_TargetDir;
    public readonly AEvent OnStoryCardLoadFinished = new AEvent();
    
   public StoryCardLoadState() : base(EStateID.StoryLoad)
   {
       
   }
   protected override void HandleEnter(AState prevState)
   {
       m_StoryMgr = AppManager.Instance.Story;
       m_UIMgr = m_StoryMgr.UIMgr;
       m_StoryPanel = m_UIMgr.StoryPanel;
       
       //Once loaded, set the card to be uninteractable.
       m_StoryMgr.SetIsStoryInteractable(false);
       
       if (m_TargetStory == null)
       {
           m_TargetStory = m_StoryMgr.LevelSelectData.Worlds[0].StoryData;
       }
       
       // Bound before SetValues, so an OnStoryLoaded raised while SetValues runs still reaches
       // HandleStoryLoaded.
       m_Binder.Bind(m_StoryPanel.OnStoryLoaded, HandleStoryLoaded);
       m_StoryPanel.SetValues(m_TargetStory, m_TargetDir);
   }

   void HandleStoryLoaded()
   {
       
        OnStoryCardLoadFinished.Invoke();

   }

   protected override void HandleLeave(AState nextState)
   {
       // Reset so that a later entry without SetCard shows the first world rather than the
       // previous card.
       m_TargetStory = null;
       m_TargetDir = 0;
       m_Binder.Unbind();
   }


   //Set the card from outside
   public void SetCard(StoryData story, int dir)
   {
       m_TargetStory = story;
       m_TargetDir = dir;
   }


}
public class StoryCardState : AGameState
{
	/// <summary>
	/// Action ids polled through m_Input.Player in HandleUpdate.
	/// </summary>
	const int ACTION_UI_CANCEL = RewiredConsts.Action.STORY_EXIT_TO_MENU;
	const int ACTION_UI_SLIDE_LEFT = RewiredConsts.Action.STORY_CARD_CHANGE_LEFT;
	const int ACTION_UI_SLIDE_RIGHT = RewiredConsts.Action.STORY_CARD_CHANGE_RIGHT;
	const int ACTION_VIRTUAL_PET = RewiredConsts.Action.STORY_ACTION;

	private StoryManager m_StoryMgr;
	private StoryUIManager m_UIMgr;
	private UIStoryPanel m_StoryPanel;
	private InputManager m_Input;

	public readonly AEvent<StoryData, int> OnChangeCard = new AEvent<StoryData, int>();
	public readonly AEvent OnExitToMenu = new AEvent();

	public StoryCardState() : base(EStateID.StoryCard)
	{

	}

	/// <summary>
	/// Kept apart from m_Binder so that SetActiveButtons can drop and rebuild only the
	/// previous/next click bindings.
	/// </summary>
	private readonly AEventBinder m_PrevNextBinder = new AEventBinder();

	protected override void HandleEnter(AState prevState)
	{
		m_Input = AppManager.Instance.Input;
		m_StoryMgr = AppManager.Instance.Story;
		m_UIMgr = m_StoryMgr.UIMgr;
		m_StoryPanel = m_UIMgr.StoryPanel;

		//Once loaded, set the card to be interactable.
		m_StoryMgr.SetIsStoryInteractable(true);
		
		if (m_StoryMgr.IsShuffleCardsOn)
		{
			//Enable necessary UI
			m_UIMgr.SetExitButtonVisible(true);
			SetActiveButtons();
		}
		//Disable buttons if shuffle cards is off
		else
		{
			// With shuffle off, SetExitButtonVisible(false) shows the bottom-right exit button
			// instead of the top-left one.
			m_UIMgr.SetExitButtonVisible(false);
			m_UIMgr.SetPrevButtonState(false, false);
			m_UIMgr.SetNextButtonState(false, false);
		}
		
		m_Binder.Bind(m_UIMgr.OnExitButtonClicked, HandleExitToMenu);
		// A drag past the postcard border requests a card change in the direction the event
		// carries, just as the arrow buttons and slide actions do.
		m_Binder.Bind(m_StoryPanel.PostcardDragHandler.OnBorderDrag, HandleChangeCard);
		m_Binder.Bind(m_StoryPanel.OnPettingAnimationStart, HandlePettingStarted);
		m_Binder.Bind(m_StoryPanel.OnPettingAnimationStop, HandlePettingStopped);
	}

	/// <summary>
	/// Unlike HandlePettingStarted, the gamepad cursor returns when either the pet was virtual or
	/// the device is a gamepad.
	/// </summary>
	private void HandlePettingStopped(bool virtualPet)
	{
		// If player is using gamepad, always show the gamepad cursor, otherwise hide it.
		if(virtualPet || AppManager.Instance.Input.CurrentDevice == EInputDevice.Gamepad)
		{
			m_StoryMgr.UIMgr.GameCursor.ShowGamepadCursor();
		}
		else
		{
			m_StoryMgr.UIMgr.GameCursor.HideGamepadCursor();
		}
		// Stop the petting animation.
		m_StoryMgr.UIMgr.GameCursor.StopPettingAnimation();
		
	}

	private void HandlePettingStarted(bool virtualPet)
	{
		
		// If player is using virtual pet and using gamepad, show the gamepad cursor, otherwise hide it.
		if (virtualPet && AppManager.Instance.Input.CurrentDevice == EInputDevice.Gamepad)
		{
			m_StoryMgr.UIMgr.GameCursor.ShowGamepadCursor();
		}
		else
		{
			m_StoryMgr.UIMgr.GameCursor.HideGamepadCursor();
		}
        // Start the petting animation.

        m_StoryMgr.UIMgr.GameCursor.StartPettingAnimation();
    }

	void SetActiveButtons()
	{
		// Unbinding first means a repeat call does not stack a second click handler on either
		// button.
		m_PrevNextBinder.Unbind();

		//Check for valid assest then trigger the asset
		WorldData nextWorld = m_StoryMgr.LevelSelectData.GetWorld(m_StoryPanel.CurrentWorldIndex + 1);

		WorldData prevWorld = m_StoryMgr.LevelSelectData.GetWorld(m_StoryPanel.CurrentWorldIndex - 1);

		// While shuffle is on, both arrows stay visible. Only their interactability and click
		// binding depend on whether a qualifying world lies in that direction.
		bool isPrevActive = HasAnyCardAvailable(-1);
		m_UIMgr.SetPrevButtonState(true, isPrevActive);
		if (isPrevActive)
		{
			m_PrevNextBinder.Bind(m_UIMgr.PrevCardButton.OnClicked, HandlePrevCard);
		}

		bool isNextActive = HasAnyCardAvailable(1);
		m_UIMgr.SetNextButtonState(true, isNextActive);
		if (isNextActive)
		{
			m_PrevNextBinder.Bind(m_UIMgr.NextCardButton.OnClicked, HandleNextCard);
		}
	}

	/// <summary>
	/// Scans outward from the neighbour of the current world, in direction dir, for a world that
	/// IsCardAvailable accepts; callers here pass -1 or 1. Example with current index 2: dir -1
	/// checks 1 and then 0. For positive dir the loop runs up to and including Worlds.Count, and
	/// the null check skips any index for which GetWorld returns null.
	/// </summary>
	bool HasAnyCardAvailable(int dir)
	{
		int currIndex = m_StoryPanel.CurrentWorldIndex + dir;
		// A neighbour index outside the list means nothing lies that way, e.g. dir -1 from index
		// 0.
		if (currIndex < 0 || currIndex >= m_StoryMgr.LevelSelectData.Worlds.Count)
		{
			return false;
		}

		int iMin = dir < 0 ? 0 : m_StoryMgr.LevelSelectData.Worlds.Count;
		for (int i = currIndex; IteratorCondition(i, iMin, dir); i += dir)
		{
			WorldData curr = m_StoryMgr.LevelSelectData.GetWorld(i);
			if (curr != null && IsCardAvailable(curr))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Loop bound shared by both scans. It is an inclusive upper bound for non-negative dir and an
	/// inclusive lower bound for negative dir.
	/// </summary>
	bool IteratorCondition(int i, int value, int dir)
	 {
	 	if (dir >= 0)
	 	{
	 		return i <= value;
	 	}
	 	else
	 	{
	 		return i >= value;
	 	}
	 }

	//Toggles the card from one click
	private void HandleChangeCard(int dir)
	{
		// Runs the same scan as HasAnyCardAvailable but acts on the first hit: it plays the swipe
		// sound and raises OnChangeCard with that world's story. If no world qualifies, nothing
		// happens.
		if (m_StoryMgr.IsShuffleCardsOn)
		{
			int iMin = dir < 0 ? 0 : m_StoryMgr.LevelSelectData.Worlds.Count;
			for (int i = m_StoryPanel.CurrentWorldIndex + dir; IteratorCondition(i, iMin, dir); i += dir)
			{
				WorldData curr = m_StoryMgr.LevelSelectData.GetWorld(i);
				if (curr != null && IsCardAvailable(curr))
				{
					AppManager.Instance.Audio.PlayStoryCardSwipe();
		 			OnChangeCard.Invoke(curr.StoryData, dir);
		 			return;
				}
			}			
		}
		else
		{
			// With shuffle off, any change request leaves for the menu. It raises OnExitToMenu
			// directly, without the sound and UI hiding that HandleExitToMenu does.
			OnExitToMenu.Invoke();
		}

	}
	private void HandleExitToMenu()
	{
		AppManager.Instance.Audio.PlayStoryExit();
		// Hides the story UI and shows the loading canvas before raising the event, because the
		// flow answers it by loading the menu scene.
		m_UIMgr.LoadingCanvas.SetActive(true);
		m_UIMgr.StoryPanel.SetVisibility(false);
		m_UIMgr.PrevCardButtonGroup.gameObject.SetActive(false);
		m_UIMgr.NextCardButtonGroup.gameObject.SetActive(false);
		m_UIMgr.ExitButtonTopLeft.gameObject.SetActive(false);
		m_UIMgr.GameCursor.SetVisibility(false, false);

		OnExitToMenu.Invoke();
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();

		if (m_Input.Player.GetButtonDown(ACTION_UI_SLIDE_LEFT))
		{
			HandleChangeCard(-1);
		}

		if (m_Input.Player.GetButtonDown(ACTION_UI_SLIDE_RIGHT))
		{
			HandleChangeCard(1);
		}

		if (m_Input.Player.GetButtonDown(ACTION_UI_CANCEL))
		{
			HandleExitToMenu();
		}

		// Holding the story action pets virtually: the press turns it on in the panel and the
		// release turns it off.
		if (m_Input.Player.GetButtonDown(ACTION_VIRTUAL_PET))
		{
			HandleVirtualAnimation(true);
		}
		if (m_Input.Player.GetButtonUp(ACTION_VIRTUAL_PET))
		{
			HandleVirtualAnimation(false);
		}

	}

	private void HandleVirtualAnimation(bool value)
	{
		m_StoryPanel.SetVirtualPet(value);
	}

	private void HandleNextCard()
	{
		HandleChangeCard(1);
	}

	private void HandlePrevCard()
	{
		HandleChangeCard(-1);
	}

	/// <summary>
	/// A world counts only when it has valid story data and is not the card now shown. It also
	/// needs either all its levels completed in the save or the debug unlock-all setting switched
	/// on.
	/// </summary>
	private bool IsCardAvailable(WorldData world)
	{
		// Scenario: is not completed
		// Scenario: completed.
		// Scenario: DEBUG.UnlockAll

		if (world.HasValidStoryData() && m_StoryPanel.CurrentWorldIndex != m_StoryMgr.LevelSelectData.GetWorldIndex(world))
		{
			SettingsManager settings = AppManager.Instance.Settings;
			if (AppManager.Instance.Save.AreLevelsInWorldCompleted(world) || settings.DEBUG_UnlockAll)
			{
				return true;
			}
		}

		return false;
	}

	protected override void HandleLeave(AState nextState)
	{
		// Both binders are cleared so that no button, drag or petting event reaches this state
		// after it is left.
		m_Binder.Unbind();
		m_PrevNextBinder.Unbind();
	}
}
