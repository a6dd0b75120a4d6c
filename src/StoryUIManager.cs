/*
 * Owns the story screen's UI. It initializes the story panel and buttons and folds both exit
 * buttons into a single OnExitButtonClicked event. It switches the game cursor between petting and
 * default as the panel reports the pointer entering or leaving the petting area. On start it plays
 * a one-off white fade, which a mouse press cuts short. The card states drive the previous/next
 * arrows and the exit button placement through its setters.
 */
using System.Collections;
using System.Collections.Generic;
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class StoryUIManager : AUIManager
{
	public readonly AEvent OnExitButtonClicked = new AEvent();

	[SerializeField]
	UIStoryPanel m_StoryPanel;
	[SerializeField]
	UIButton m_PrevCardButton;
	[SerializeField]
	CanvasGroup m_PrevCardButtonGroup;
	[SerializeField]
    UIButton m_NextCardButton;
	[SerializeField]
    CanvasGroup m_NextCardButtonGroup;
    [SerializeField]
    UIButton m_ExitButtonTopLeft;
    [SerializeField]
    UIButton m_ExitButtonBottomRight;
   	[SerializeField]
   	GameCursor m_GameCursor;
   	[SerializeField]
   	GameObject m_LoadingCanvas;
   

    #region Petting
   
   		//This is the big UI button that trigger the pet animation
   	[Header("Petting")]
	[SerializeField]
	UIButton m_PostcardButton;

	//White fade for petting transition from postcard to panel
	[Space]
	[SerializeField]
	CanvasGroup m_WhiteFadeGroup;
	[SerializeField]
	Image m_Image;
    
    [SerializeField]
    AnimationCurve m_WhiteFadeCurve;

    Coroutine m_WhiteFadeCor;

    const float WHITE_FADE_DURATION = 1.5f;
    
    #endregion
   
    public UIStoryPanel StoryPanel => m_StoryPanel;

    public UIButton PrevCardButton => m_PrevCardButton;
    public CanvasGroup PrevCardButtonGroup => m_PrevCardButtonGroup;

    public UIButton NextCardButton => m_NextCardButton;
    public CanvasGroup NextCardButtonGroup => m_NextCardButtonGroup;

    public UIButton ExitButtonTopLeft => m_ExitButtonTopLeft;
    public UIButton ExitButtonBottomRight => m_ExitButtonBottomRight;
    public GameCursor GameCursor => m_GameCursor;
    public GameObject LoadingCanvas => m_LoadingCanvas;

    protected override void HandleInitialization()
    {
	    m_StoryPanel.Initialize();
	    m_PrevCardButton.Initialize();
	    m_NextCardButton.Initialize();
	    m_ExitButtonTopLeft.Initialize();
	    m_ExitButtonBottomRight.Initialize();

	    // Both exit buttons raise the same event, and SetExitButtonVisible keeps only one of them
	    // active at a time.
	    m_Binder.Bind(m_ExitButtonTopLeft.OnClicked, HandleExitButtonClicked);
	    m_Binder.Bind(m_ExitButtonBottomRight.OnClicked, HandleExitButtonClicked);

	  	m_Binder.Bind(m_StoryPanel.OnPettingAreaEnter, HandlePettingEntered);
	  	m_Binder.Bind(m_StoryPanel.OnPettingAreaExit, HandlePettingExited);

	    m_GameCursor.Initialize(true);

	   	// The handle is kept so that Update can stop the fade early.
	   	m_WhiteFadeCor = StartCoroutine(Anim_WhiteFade());
    }

	protected override void HandleUninitialization()
	{
		// The null check also catches a destroyed cursor, since a destroyed Unity object compares
		// equal to null.
		if(m_GameCursor != null)
		{
			m_GameCursor.Uninitialize();
		}
		
		base.HandleUninitialization();
	}

	/// <summary>
	/// Exactly one exit button is active: the top-left one when true, the bottom-right one when
	/// false.
	/// </summary>
	public void SetExitButtonVisible(bool topLeft)
	{
		m_ExitButtonTopLeft.gameObject.SetActive(topLeft);
		m_ExitButtonBottomRight.gameObject.SetActive(!topLeft);
	}

    void Update()
    {
	    // Holding the left mouse button while the fade runs ends it at once with alpha 0. Once the
	    // fade has finished, the handle is null, so this no longer fires.
	    if (Input.GetMouseButton(0) && m_WhiteFadeCor != null)
	    {
		    StopCoroutine(m_WhiteFadeCor);
		    FinishWhiteFadeAnim();
	    }


    }

    #region Petting Handlers
    void HandlePettingEntered()
    {
	    
    	m_GameCursor.SetPettingCursor();
    }

	void HandlePettingExited()
	{
		// Leaving the petting area with the pointer keeps the petting cursor if the gamepad cursor
		// still sits on a pet button.
		if (m_StoryPanel.IsGamepadCursorOverPetButton())
		{
			m_GameCursor.SetPettingCursor();
		}
		else
		{
			m_GameCursor.SetDefaultCursor();
		}
	}
    #endregion

    #region Anims

    /// <summary>
    /// Sets alpha from the curve sampled at p = timer / 1.5, so at 0.75 s the curve is read at 0.5.
    /// Since p stays below 1, the curve's end value is never used; FinishWhiteFadeAnim forces alpha
    /// to 0 instead.
    /// </summary>
    IEnumerator Anim_WhiteFade()
    {
	    m_WhiteFadeGroup.alpha = 1;
	    float timer = 0f;
	    while (timer < WHITE_FADE_DURATION)
	    {
		    float p = timer / WHITE_FADE_DURATION;
		    m_WhiteFadeGroup.alpha = m_WhiteFadeCurve.Evaluate(p);
		    timer += Time.deltaTime;
		    yield return null;
	    }
	    FinishWhiteFadeAnim();
    }

	void FinishWhiteFadeAnim()
	{
		m_WhiteFadeGroup.alpha = 0;
		m_WhiteFadeCor = null;
	}
	#endregion

    public void SetPrevButtonState(bool isVisible, bool isInteractable)
	{
		SetButtonState(isVisible, isInteractable, m_PrevCardButton, m_PrevCardButtonGroup);
	}

	public void SetNextButtonState(bool isVisible, bool isInteractable)
	{
		SetButtonState(isVisible, isInteractable, m_NextCardButton, m_NextCardButtonGroup);
	}

	void SetButtonState(bool isVisible, bool isInteractable, UIButton button, CanvasGroup group)
	{
		if (button != null)
		{
			button.gameObject.SetActive(isVisible);
			
			button.SetInteractable(isInteractable);
		}

		//Reduce opacity if button is not interactable
		if (group != null)
		{
			// Fades the group to 0.3 when the button is not interactable. This runs even if the
			// button itself is null.
			group.alpha = isInteractable ? 1f : 0.3f;
		}
	}

	void HandleExitButtonClicked()
	{
		OnExitButtonClicked.Invoke();
	}

	bool IsCursorOverCard()
	{
		return false;
	}

	/// <summary>
	/// With reduce motion on, the fade image takes the world's story background colour, or keeps
	/// its current colour when world is null. Otherwise it is set to white.
	/// </summary>
	public void SetFadeColor(WorldData world)
	{
		if (AppManager.Instance.Settings.IsReduceMotionOn)
		{
			if (world != null)
			{
				m_Image.color = world.WorldPalette.StoryBGColor;
			}
		}
		else
		{
			m_Image.color = Color.white;
		}
	}


}
