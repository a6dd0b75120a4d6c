/*
 * Level-select button that opens a world's story postcard once the world is finished. It shows the
 * card when every level of its world is completed or the debug unlock-all setting is on, and an
 * envelope otherwise. SetButtonState binds the matching click handler and runs again whenever the
 * panel forces unlocks or clears the save. A locked click plays a locked sound and flashes the
 * envelope toward an error colour in Update. An unlocked click raises OnStoryRequested with the
 * story data. SetCreditsValues points the same button at the credits bonus world's story.
 */
using LanreTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIStoryButton : AUILevelSelectButton
{
    [Space]
	[SerializeField]
	private Image m_LockImage;

	[SerializeField]
	private Image m_PostcardImage;

	[SerializeField]
	private Image m_PostcardBG;

	private Color m_PostcardUnlockColor = Color.white;

	[SerializeField]
	private GameObject m_Card;

	[SerializeField]
	private Image m_Envelope;

    public override void Initialize(WorldData world, LevelSelectData selectData, UILevelSelectPanel panel, AUILevelSelectButton prevButton)
    {
        base.Initialize(world, selectData, panel, prevButton);
        m_SelectData = selectData;
        m_LevelSelectPanel = panel;
        m_StoryData = world.StoryData;
        m_PrevNeighbourButton = prevButton;
        m_PostcardImage.sprite = m_StoryData.MiniPostcardSprite;
        // The envelope's current colour becomes the colour the error flash starts from and blends
        // back toward.
        m_DefaultAnimatedColor = m_Envelope.color;
        m_Binder.Bind(panel.OnForceUnlockLevels, HandleChangeButtonState);
        m_Binder.Bind(panel.OnSaveClear, HandleChangeButtonState);
        m_NavigationHelper = new ButtonNavigationHelper();
        SetButtonState();
    }

    private void HandleChangeButtonState()
    {
        SetButtonState();
    }

    public void SetButtonState()
    {
        SaveManager save = AppManager.Instance.Save;
        SettingsManager settings = AppManager.Instance.Settings;
        if (save.AreLevelsInWorldCompleted(m_StoryData.WorldIndex, m_SelectData) || settings.DEBUG_UnlockAll)
        {
            m_Card.SetActive(true);
            m_Envelope.gameObject.SetActive(false);
            // Each branch removes the other branch's handler before binding its own, so after a
            // state change only the handler for the current state remains bound to OnClicked.
            m_Binder.Unbind(OnClicked, HandleLockedStoryRequested);
            m_PostcardImage.color = m_PostcardUnlockColor;
            m_Binder.Bind(OnClicked, HandleStoryRequested);
        }
        else
        {
            m_Card.SetActive(false);
            m_Envelope.gameObject.SetActive(true);
            m_Binder.Unbind(OnClicked, HandleStoryRequested);
            m_Binder.Bind(OnClicked, HandleLockedStoryRequested);
        }
    }

    /// <summary>
    /// Runs the unlock check again instead of relying on the bound handler, so a virtual click
    /// follows the current save state.
    /// </summary>
    public override void VirtualButtonClick()
    {
        SaveManager save = AppManager.Instance.Save;
        SettingsManager settings = AppManager.Instance.Settings;
        if (save.AreLevelsInWorldCompleted(m_StoryData.WorldIndex, m_SelectData) || settings.DEBUG_UnlockAll)
        {
            HandleStoryRequested();
        }
        else
        {
            HandleLockedStoryRequested();
        }
    }

    private void HandleStoryRequested()
    {
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.LevelSelectButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnStoryRequested.Invoke(m_StoryData);
    }

    private void HandleLockedStoryRequested()
    {
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.LockedLevelButton);
        SetupAnimation();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (m_LevelSelectPanel != null)
        {
            m_LevelSelectPanel.ButtonSelectionMarker.AssignButton(this, false);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (m_LevelSelectPanel != null)
        {
            m_LevelSelectPanel.ButtonSelectionMarker.RemoveButton(this);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (m_AnimateWrongInput)
        {
            Color color = Color.Lerp(m_DefaultAnimatedColor, m_ErrorAnimatedColor, m_ColorSwapAnimationCurve.Evaluate(m_Timer));
            m_Envelope.color = color;
            // The last frame still applies the curve at or past m_TimeStamp. Clearing the flag
            // then stops further updates, and the envelope keeps that colour.
            if (m_Timer >= m_TimeStamp)
            {
                m_AnimateWrongInput = false;
            }
            m_Timer += Time.deltaTime;
        }
    }

    public void SetCreditsValues(LevelSelectData lsData)
    {
        // Switches to the credits bonus world's story. It refreshes the sprite, the flash start
        // colour and the lock state against the given select data.
        m_StoryData = lsData.CreditsBonusWorld.StoryData;
        m_SelectData = lsData;
        m_PostcardImage.sprite = m_StoryData.MiniPostcardSprite;
        m_DefaultAnimatedColor = m_Envelope.color;
        SetButtonState();
    }
}
