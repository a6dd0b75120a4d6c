/*
 * Keeps a highlight on one of two buttons, starting on the level button at initialization.
 * Selection changes copy the chosen button's anchored position and size onto this marker, while
 * Update pulses the sprite's scale along an animation curve. Click forwards activation to the
 * selected button.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class UICreditsSelectionMarker : AUIBehaviour
{
	[SerializeField]
	private AUILevelSelectButton m_LevelButton;
	[SerializeField]
	private AUILevelSelectButton m_StoryButton;
	private AUILevelSelectButton m_CurrentSelection;
	[SerializeField]
	private AnimationCurve m_AnimationCurve;
	private float m_TimeStamp;
	[SerializeField]
	private RectTransform m_SpriteTransform;
	private float m_TempSize = 1f;
	public AUILevelSelectButton currentSelection => m_CurrentSelection;

	protected override void Update()
	{
		base.Update();
		if (m_CurrentSelection != null)
		{
			m_TempSize = m_AnimationCurve.Evaluate(m_TimeStamp);
			m_SpriteTransform.localScale = new Vector3(m_TempSize, m_TempSize);
			// The time value grows by frame time until it reaches at least 1, then resets to 0, so
			// each pulse lasts about one second; for example 0.98 plus 0.03 gives 1.01, which is
			// sampled once before resetting.
			m_TimeStamp = m_TimeStamp < 1f ? m_TimeStamp + Time.deltaTime : 0f;
		}
	}

	protected override void HandleInitialization()
	{
		base.HandleInitialization();
		m_CurrentSelection = m_LevelButton;
		SetTransform();
	}

	public void ChangeSelection(int dir)
	{
		// Any dir other than 1, such as -1 or 0, selects the level button.
		AUILevelSelectButton newSelection = ((dir != 1) ? m_LevelButton : m_StoryButton);
		if (newSelection != m_CurrentSelection)
		{
			ASISingleton<AppManager>.Instance.Audio.PlayMenuUISFX(EMenuUISFX.LevelSelectButton);
		}
		m_CurrentSelection = newSelection;
		SetTransform();
	}

	private void SetTransform()
	{
		base.RectTransform.anchoredPosition = m_CurrentSelection.RectTransform.anchoredPosition;
		base.RectTransform.sizeDelta = m_CurrentSelection.RectTransform.sizeDelta;
	}

	public void Click()
	{
		m_CurrentSelection.VirtualButtonClick();
	}

	public void SetActive(bool value)
	{
		base.gameObject.SetActive(value);
	}

	internal void RefreshSelection()
	{
		// Falls back to the level button so SetTransform always has a target.
		if (m_CurrentSelection == null)
		{
			m_CurrentSelection = m_LevelButton;
		}
		SetTransform();
	}
}
