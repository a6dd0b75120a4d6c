/*
 * Shows one level on the level-select map as a button that is locked, unlocked or completed,
 * choosing sprites from serialized fields and colors from the level's palette based on save data.
 * Initialize must run before SetValues, because SetValues reads the panel's anchor and the select
 * data that Initialize stores. Initialize also subscribes the button to the panel's save-clear and
 * force-unlock events so it can redraw its state. A click either plays the level's theme or flags
 * a locked level, and raises OnLevelRequested either way. Each button's position is chained to the
 * previous button's position.
 */
using LanreTec;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UILevelButton : AUILevelSelectButton {

	[Space]
	[SerializeField] private TMP_Text           m_TileName;
	[SerializeField] private RectTransform      m_ScaleTransform;
	/// <summary>
	/// In every state this image gets the set's complete sprite, tinted with the palette's locked
	/// background color.
	/// </summary>
	[SerializeField] private Image              m_BlackBGRenderer;
	[SerializeField] private Image              m_ButtonSpriteRenderer;
	/// <summary>
	/// The right half is visible only in the unlocked, not-completed state; OffElements and
	/// SetCompleteElements hide it.
	/// </summary>
	[SerializeField] private Image              m_ButtonSpriteRightRenderer;
	private readonly         Vector3            m_GrowScale   = new Vector3(1.1f, 1.1f, 1.1f);
	private readonly         Vector3            m_ShrinkScale = new Vector3(0.9f, 0.9f, 0.9f);
	private readonly         Vector3            m_NormalScale = new Vector3(1f, 1f, 1f);
	[Header("Locked")]
	[SerializeField] private Sprite             m_BaseLockedSprite;
	[SerializeField] private Sprite             m_BonusLockedSprite;

	[Header("Unlocked")]
	[SerializeField] private Sprite             m_BaseUnlockedSpriteLeft;
	[SerializeField] private Sprite             m_BaseUnlockedSpriteRight;
	[SerializeField] private Sprite             m_BonusUnlockedSpriteLeft;
	[SerializeField] private Sprite             m_BonusUnlockedSpriteRight;
	[Header("Completed")]
	[SerializeField] private Sprite m_BaseCompleteSprite;
	[SerializeField] private Sprite m_BonusCompleteSprite;

	/// <summary>
	/// Written by every state setter; HandleButtonClicked reads it to pick its branch and passes it
	/// to OnLevelRequested.
	/// </summary>
	private bool            m_IsUnlocked;
	private SettingsManager m_Settings;

	/// <summary>
	/// The select data and settings always come from the app manager; the event bindings and the
	/// navigation helper are set up only when a panel is given.
	/// </summary>
	public override void Initialize( UILevelSelectPanel levelSelectPanel )
	{
		base.Initialize( levelSelectPanel );
		m_SelectData = AppManager.Instance.Menu.LevelSelectData;
		m_Settings   = AppManager.Instance.Settings;
		if ( levelSelectPanel != null ) {
			m_LevelSelectPanel = levelSelectPanel;
			// A save clear redraws from save data directly, while a force unlock goes through
			// SetButtonState, so it respects the DEBUG_UnlockAll setting.
			m_Binder.Bind( levelSelectPanel.OnSaveClear,          SetNormalButtonState );
			m_Binder.Bind( levelSelectPanel.OnForceUnlockLevels, SetButtonState );
			m_NavigationHelper = new ButtonNavigationHelper();
		}
	}

	/// <summary>
	/// Each frame the text color is lerped at m_Timer along the curve, and the timer then advances
	/// by deltaTime. The check comes before the increment, so the last color applied is taken at
	/// the first timer value at or past m_TimeStamp.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if ( m_AnimateWrongInput ) {
			float lerpVal = m_ColorSwapAnimationCurve.Evaluate( m_Timer );
			Color col     = Color.Lerp( m_DefaultAnimatedColor, m_ErrorAnimatedColor, lerpVal );
			m_TileName.color = col;
			if ( m_Timer >= m_TimeStamp ) {
				m_AnimateWrongInput = false;
			}
			m_Timer += Time.deltaTime;
		}
	}

	/// <summary>
	/// The theme index is the world index plus one, so a level in world 0 plays theme 1. A locked
	/// level plays the locked sound and calls SetupAnimation instead. The listener always receives
	/// the unlock flag and decides what to do.
	/// </summary>
	protected override void HandleButtonClicked()
	{
		base.HandleButtonClicked();
		AudioManager audioManager = AppManager.Instance.Audio;
		if ( m_IsUnlocked ) {
			audioManager.PlayMenuUISFX( EMenuUISFX.LevelSelectButton );
			audioManager.PlayTheme( m_SelectData.GetWorldIndex( Level ) + 1 );
			AppManager.Instance.Vibrations.ButtonClickVibration();
		} else {
			audioManager.PlayMenuUISFX( EMenuUISFX.LockedLevelButton );
			SetupAnimation();
		}
		OnLevelRequested.Invoke( Level, m_IsUnlocked );
	}

	public override void VirtualButtonClick()
	{
		// Goes through the same click path but fires no pointer events, so the button does not
		// scale.
		HandleButtonClicked();
	}

	public override void OnPointerEnter( PointerEventData eventData )
	{
		base.OnPointerEnter( eventData );
		// Hovering gives this button to the panel's selection marker, and exiting removes it; both
		// calls are skipped without a panel or marker.
		if ( m_LevelSelectPanel != null && m_LevelSelectPanel.ButtonSelectionMarker != null ) {
			m_LevelSelectPanel.ButtonSelectionMarker.AssignButton( this, false );
		}
	}

	public override void OnPointerExit( PointerEventData eventData )
	{
		base.OnPointerExit( eventData );
		if ( m_LevelSelectPanel != null && m_LevelSelectPanel.ButtonSelectionMarker != null ) {
			m_LevelSelectPanel.ButtonSelectionMarker.RemoveButton( this );
		}
	}

	public override void OnPointerDown( PointerEventData eventData )
	{
		base.OnPointerDown( eventData );
		SetScale( m_ShrinkScale );
	}

	public override void OnPointerUp( PointerEventData eventData )
	{
		base.OnPointerUp( eventData );
		SetScale( m_NormalScale );
	}

	/// <summary>
	/// Presses made while the panel is missing or its buttons are inactive leave the scale
	/// unchanged.
	/// </summary>
	private void SetScale( Vector3 scale )
	{
		if ( m_LevelSelectPanel != null && m_LevelSelectPanel.AreButtonsActive ) {
			m_ScaleTransform.localScale = scale;
		}
	}


	/// <summary>
	/// Writes the offset into the world data only; the button moves when RefreshTransform runs.
	/// </summary>
	public override void SetOffset( Vector2Int vec )
	{
		var world           = m_SelectData.GetWorld( Level );
		world.SetLevelOffset( Level, vec );
	}

	/// <summary>
	/// The label text and the GameObject name both come from LevelNum.
	/// </summary>
	private void AssignLevel( LevelData level )
	{
		m_Level            = level;
		m_TileName.text    = m_Level.LevelNum;
		this.gameObject.name = m_Level.LevelNum;
	}

	private void SetCompleteElements()
	{
		m_ButtonSpriteRightRenderer.gameObject.SetActive( false );

	}

	private void SetDefaultElements()
	{
		m_ButtonSpriteRightRenderer.gameObject.SetActive( true );
		m_ButtonSpriteRightRenderer.sprite = m_IsBonus ? m_BonusUnlockedSpriteRight : m_BaseUnlockedSpriteRight;
	}

	private void OffElements()
	{
		m_ButtonSpriteRightRenderer.gameObject.SetActive( false );
	}

	/// <summary>
	/// Each palette getter looks up the palette on every call; without one, the getters fall back
	/// to fixed colors: black here, gray for the background, white for complete and default text.
	/// </summary>
	private Color GetButtonCompleteStateColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			if(! m_IsBonus)
				return palette.LevelSelect.BaseCompleteColor;
			else
				return palette.LevelSelect.BonusCompleteColor;
		}

		return Color.black;
	}

	private Color GetButtonUnlockedLeftColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			if(! m_IsBonus)
				return palette.LevelSelect.BaseLeftUnlockedColor;
			else
				return palette.LevelSelect.BonusLeftUnlockedColor;
		}

		return Color.black;
	}

	private Color GetButtonUnlockedRightColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			if(! m_IsBonus)
				return palette.LevelSelect.BaseRightUnlockedColor;
			else
				return palette.LevelSelect.BonusRightUnlockedColor;
		}

		return Color.black;
	}

	private Color GetButtonLockedColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			if(! m_IsBonus)
				return palette.LevelSelect.BaseLockedColor;
			else
				return palette.LevelSelect.BonusLockedColor;
		}

		return Color.black;
	}

	private Color GetButtonLockedBGColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			return palette.LevelSelect.LockedBGColor;
		}

		return Color.gray;
	}

	/// <summary>
	/// With no palette, the wrong-input animation keeps whatever colors it already had.
	/// </summary>
	private void SetButtonTextColors()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			m_DefaultAnimatedColor = palette.LevelSelect.DefaultTextColor;
			m_ErrorAnimatedColor   = palette.LevelSelect.WrongInputTextColor;
		}
	}

	/// <summary>
	/// Unlike the public overload, this one returns the sprite through out, so the caller assigns
	/// it once alongside the background.
	/// </summary>
	private void SetCompleteState( out Sprite spr )
	{
		m_IsUnlocked = true;
		spr          = ( !m_IsBonus ) ? m_BaseCompleteSprite : m_BonusCompleteSprite;
		m_TileName.color = GetButtonCompleteTextColor();
		SetCompleteElements();
		m_ButtonSpriteRenderer.color = GetButtonCompleteStateColor();
	}

	public override void SetCompleteState()
	{
		m_IsUnlocked = true;
		m_ButtonSpriteRenderer.sprite = ( !m_IsBonus ) ? m_BaseCompleteSprite : m_BonusCompleteSprite;
		m_TileName.color = GetButtonCompleteTextColor();
		SetCompleteElements();
		m_ButtonSpriteRenderer.color = GetButtonCompleteStateColor();
	}

	public Color GetButtonUnlockedTextColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			return palette.LevelSelect.UnlockedTextColor;
		}

		return Color.black;
	}

	public Color GetButtonCompleteTextColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			return palette.LevelSelect.CompleteTextColor;
		}

		return Color.white;
	}

	public Color GetButtonDefaultTextColor()
	{
		var palette = m_SelectData.GetPaletteForLevel( m_Level );
		if ( palette != null ) {
			return palette.LevelSelect.DefaultTextColor;
		}

		return Color.white;
	}

	/// <summary>
	/// The left sprite goes to the main renderer through out; the right renderer is re-enabled and
	/// tinted with the right-hand color.
	/// </summary>
	private void SetUnlockState( out Sprite spr )
	{
		m_IsUnlocked = true;
		spr          = ( !m_IsBonus ) ? m_BaseUnlockedSpriteLeft : m_BonusUnlockedSpriteLeft;

		m_TileName.color       = GetButtonUnlockedTextColor();
		SetDefaultElements();
		m_ButtonSpriteRenderer.color      = GetButtonUnlockedLeftColor();
		m_ButtonSpriteRightRenderer.color = GetButtonUnlockedRightColor();
	}

	private void SetButtonState()
	{
		// DEBUG_UnlockAll switches every button to the forced-unlock path; otherwise the neighbour
		// rule applies.
		if ( m_Settings.DEBUG_UnlockAll == false ) {
			SetNormalButtonState();
		} else {
			SetForcedUnlockState();
		}
	}

	/// <summary>
	/// For the credits bonus button, the level is unlocked only when every level in m_SelectData is
	/// completed, and the locked tint is plain white rather than the palette's locked color.
	/// </summary>
	private void SetCreditsButtonState()
	{
		if ( !m_Settings.DEBUG_UnlockAll ) {
			SaveManager saveManager = AppManager.Instance.Save;

			m_TileName.color = GetButtonDefaultTextColor();
			OffElements();
			Sprite spr;
			if ( saveManager.IsLevelCompleted( m_Level ) ) {
				SetCompleteState( out spr );
			} else if (
				saveManager.AreAllLevelsCompleted( m_SelectData )
			) {
				SetUnlockState( out spr );
			} else {
				m_IsUnlocked = false;
				spr          = ( !m_IsBonus ) ? m_BaseLockedSprite : m_BonusLockedSprite;
				m_ButtonSpriteRenderer.color      = Color.white;
			}

			
			m_BlackBGRenderer.sprite = ( !m_IsBonus ) ? m_BaseCompleteSprite: m_BonusCompleteSprite;
			m_BlackBGRenderer.color     = GetButtonLockedBGColor();
			m_ButtonSpriteRenderer.sprite     = spr;
			SetButtonTextColors();
		} else {
			SetForcedUnlockState();
		}
	}

	/// <summary>
	/// Every level ends up at least unlocked; the level queue is cleared so that no completion is
	/// left pending for animation.
	/// </summary>
	private void SetForcedUnlockState()
	{
		SaveManager saveManager = AppManager.Instance.Save;

		m_TileName.color = GetButtonDefaultTextColor();
		OffElements();
		Sprite spr;
		if ( saveManager.IsLevelCompleted( m_Level ) ) {
			SetCompleteState( out spr );
		} else {
			SetUnlockState( out spr );
		}
		m_BlackBGRenderer.sprite = ( !m_IsBonus ) ? m_BaseCompleteSprite: m_BonusCompleteSprite;
		m_BlackBGRenderer.color     = GetButtonLockedBGColor();
		m_ButtonSpriteRenderer.sprite     = spr;
		saveManager.ClearLevelsQueue();
		SetButtonTextColors();
	}

	/// <summary>
	/// OffElements first hides the right sprite, and only SetUnlockState shows it again. For
	/// example, if level 3's previous neighbour is completed, level 3 is unlocked; if not, it is
	/// locked. A button with no neighbour is always unlocked.
	/// </summary>
	public void SetNormalButtonState()
	{
		SaveManager saveManager = AppManager.Instance.Save;
		m_TileName.color = GetButtonDefaultTextColor();
		OffElements();
		Sprite spr;
		if ( saveManager.IsLevelCompleted( m_Level ) ) {
			// A completed level that is still queued is drawn as unlocked and handed to the
			// panel's animation queue.
			if ( saveManager.IsLevelOnQueue( m_Level ) == false ) {
				SetCompleteState( out spr );
			} else {
				SetUnlockState( out spr );
				m_LevelSelectPanel.AddToAnimationQueue( this );
			}
		} else if ( m_PrevNeighbourButton == null ) {
			SetUnlockState( out spr );
		} else if ( saveManager.IsLevelCompleted( m_PrevNeighbourButton.Level ) ) {
			SetUnlockState( out spr );
		} else {
			m_IsUnlocked = false;
			spr          = ( !m_IsBonus ) ? m_BaseLockedSprite : m_BonusLockedSprite;
			m_ButtonSpriteRenderer.color      = GetButtonLockedColor();
		}

		m_BlackBGRenderer.sprite = ( !m_IsBonus ) ? m_BaseCompleteSprite: m_BonusCompleteSprite;
		m_BlackBGRenderer.color     = GetButtonLockedBGColor();
		m_ButtonSpriteRenderer.sprite     = spr;
		SetButtonTextColors();
	}

	/// <summary>
	/// For example, a level offset of (2,-1) times a panel Offset of (100,80) gives (200,-80),
	/// which is then added to the world start or to the previous button's position. Buttons must
	/// therefore be refreshed in chain order.
	/// </summary>
	public override void RefreshTransform()
	{
		Vector2 offsetForPalette = m_LevelSelectPanel.Offset;
		Vector2 anchoredPos      = ( Vector2 )m_SelectData.GetWorld( Level ).GetLevelOffset( Level ) * offsetForPalette;
		if ( m_IsFirstInWorld ) {
			anchoredPos += m_SelectData.GetWorld( Level ).WorldMapStartPos;
		} else {
			anchoredPos += m_PrevNeighbourButton.RectTransform.anchoredPosition;
		}
		RectTransform.anchoredPosition = anchoredPos;
	}
	
	private void SetTransform( Vector2 anchor, Vector2 pos )
	{
		// Setting anchorMin and anchorMax to the same point makes pos an offset from that single
		// anchor.
		RectTransform.anchorMin        = anchor;
		RectTransform.anchorMax        = anchor;
		RectTransform.anchoredPosition = pos;
	}

	public override void SetIsFirstInWorld()
	{
		// A button flagged here takes its base position from the world's start in RefreshTransform
		// instead of from a neighbour.
		m_IsFirstInWorld = true;
	}

	/// <summary>
	/// A null prevButton keeps any neighbour set earlier. The bonus flag is set before the state is
	/// drawn because the sprite choices read it, and the level is assigned before the state because
	/// the save checks use it.
	/// </summary>
	public override void SetValues(LevelData level, Vector2 pos, AUILevelSelectButton prevButton = null,  bool bonus = false)
	{
		if(prevButton != null)
			m_PrevNeighbourButton = prevButton;
		this.m_IsBonus          = bonus;
		AssignLevel( level );
		SetButtonState();
		SetTransform( m_LevelSelectPanel.Anchor, pos );
	}

	/// <summary>
	/// This sets its own select data and settings, then overwrites the LevelNum label that
	/// AssignLevel wrote with a fixed string.
	/// </summary>
	public void SetCreditsBonusLevelValues( LevelSelectData selectData)
	{
		m_SelectData = selectData;
		m_Settings = AppManager.Instance.Settings;
		m_IsBonus    = true;
		AssignLevel( selectData.CreditsBonusWorld.Levels[0].Level );
		m_TileName.text = "<3";
		SetCreditsButtonState();
	}
	
	public override void SetIsLastInWorld()
	{
		m_IsLastInWorld = true;
	}
}
