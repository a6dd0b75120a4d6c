/*
 * Left and right arrow control for stepping a setting. An arrow click raises
 * OnShuffleButtonClicked with its offset if that arrow is active, and otherwise plays the inactive
 * sound. The owning panel then calls SetValueText or SetValueKey and updates which arrows are
 * active. A press binds release and pointer-exit handlers, and whichever fires first unbinds both
 * and animates the arrow back, so a press dragged off the arrow still ends.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsShuffle : AUISettingsButton
{
    [Header("Left Button")]
    [SerializeField] private UIButton m_LeftShuffleButton;
    [SerializeField] private Image m_LeftBG;
    [SerializeField] private Image m_LeftAdditionalImage;

    [Header("Right Button")]
    [SerializeField] private UIButton m_RightShuffleButton;
    [SerializeField] private Image m_RightBG;
    [SerializeField] private Image m_RightAdditionalImage;

    [Space]
    [SerializeField] private TMP_Text m_Value;
    [SerializeField] private LocalizedTMP_Text m_LocText;
    
    public override void Initialize(string text, bool key = false)
    {
        m_ButtonType = ESettingsButtonType.Shuffle;

        m_Binder.Bind(m_LeftShuffleButton.OnClicked, HandleLeftButtonClicked);
        m_Binder.Bind(m_LeftShuffleButton.OnDown, HandleLeftButtonDown);

        m_Binder.Bind(m_RightShuffleButton.OnClicked, HandleRightButtonClicked);
        m_Binder.Bind(m_RightShuffleButton.OnDown, HandleRightButtonDown);

        // Null or empty text leaves the label unchanged. Otherwise key chooses between literal
        // text and a localization key.
        if (!string.IsNullOrEmpty(text))
        {
            if (!key)
            {
                m_Value.text = text;
            }
            else
            {
                m_LocText.SetKey(text);
            }
        }
        
        SetDefaultColors();
        // Both arrows start active, and the panel narrows them afterwards with SetShuffleState.
        ActivateLeftButton();
        ActivateRightButton();
    }

    private void SetDefaultColors()
    {
        m_LeftBG.color = m_OuterDefaultColor;
        m_RightBG.color = m_OuterDefaultColor;

        m_LeftAdditionalImage.color = m_InnerDefaultColor;
        m_RightAdditionalImage.color = m_InnerDefaultColor;
    }
    
    public void Uninitialize()
    {
        // Removes every binding held by this binder, including the arrow clicks, so Initialize
        // must run again to restore them.
        m_Binder.Unbind();
    }

    public override void VirtualClick(int value = 0)
    {
        // The event is raised before the press animation starts. Any value other than -1 or 1 only
        // plays the inactive sound.
        HandleButtonClicked(value);
        
        if (value == -1 && m_IsLeftButtonActive)
        {
            StartCoroutine(PressCoroutine(m_LeftShuffleButton, m_LeftBG, null, m_LeftAdditionalImage));
        }
        else if (value == 1 && m_IsRightButtonActive)
        {
            StartCoroutine(PressCoroutine(m_RightShuffleButton, m_RightBG, null, m_RightAdditionalImage));
        }
    }
    
    private void HandleLeftButtonClicked()
    {
        HandleButtonClicked((int)SettingsButtons.Left);
    }
    
    private void HandleRightButtonClicked()
    {
        HandleButtonClicked((int)SettingsButtons.Right);
    }

    private void HandleButtonClicked(int value)
    {
        // Only -1 with an active left arrow or 1 with an active right arrow passes. For example,
        // -1 at the minimum, with the left arrow inactive, gives the inactive sound and no event.
        if (!(value == -1 && m_IsLeftButtonActive) && !(value == 1 && m_IsRightButtonActive))
        {
            AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.InactiveButton);
            return;
        }
        
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnShuffleButtonClicked.Invoke(value);
    }
    
    private void HandleLeftButtonDown()
    {
        if (m_IsLeftButtonActive)
        {
            // Release and exit are bound only while held. LeftButtonUp removes both, so the
            // release animation runs once even if the pointer leaves and then lifts.
            m_Binder.Bind(m_LeftShuffleButton.OnUp, HandleLeftButtonUp);
            m_Binder.Bind(m_LeftShuffleButton.OnExit, HandleLeftButtonPointerExit);
            AnimateButtonDown(m_LeftShuffleButton, m_LeftBG, null, m_LeftAdditionalImage);
        }
    }
    
    private void HandleRightButtonDown()
    {
        if (m_IsRightButtonActive)
        {
            m_Binder.Bind(m_RightShuffleButton.OnUp, HandleRightButtonUp);
            m_Binder.Bind(m_RightShuffleButton.OnExit, HandleRightButtonPointerExit);
            AnimateButtonDown(m_RightShuffleButton, m_RightBG, null, m_RightAdditionalImage);
        }
    }
    
    private void HandleLeftButtonUp()
    {
        LeftButtonUp();
    }
    
    private void HandleLeftButtonPointerExit()
    {
        LeftButtonUp();
    }    
    
    private void HandleRightButtonUp()
    {
        RightButtonUp();
    }
    
    private void HandleRightButtonPointerExit()
    {
        RightButtonUp();
    }

    private void LeftButtonUp()
    {
        m_Binder.Unbind(m_LeftShuffleButton.OnUp, HandleLeftButtonUp);
        m_Binder.Unbind(m_LeftShuffleButton.OnExit, HandleLeftButtonPointerExit);
        AnimateButtonUp(m_LeftShuffleButton, m_LeftBG, null, m_LeftAdditionalImage);
    }
    
    private void RightButtonUp()
    {
        m_Binder.Unbind(m_RightShuffleButton.OnUp, HandleRightButtonUp);
        m_Binder.Unbind(m_RightShuffleButton.OnExit, HandleRightButtonPointerExit);
        AnimateButtonUp(m_RightShuffleButton, m_RightBG, null, m_RightAdditionalImage);
    }

    public override void SetValueText(string text) => m_Value.text = text;

    public override void SetValueKey(string key) => m_LocText.SetKey(key);

    public override void DeactivateLeftButton()
    {
        base.DeactivateLeftButton();
        // The base call runs first, then this arrow's button and images are updated. Null is
        // passed for the third image argument.
        DeactivateButton(m_LeftShuffleButton, m_LeftBG, null, m_LeftAdditionalImage);
    }

    public override void ActivateLeftButton()
    {
        base.ActivateLeftButton();
        ActivateButton(m_LeftShuffleButton, m_LeftBG, null, m_LeftAdditionalImage);
    }

    public override void DeactivateRightButton()
    {
        base.DeactivateRightButton();
        DeactivateButton(m_RightShuffleButton, m_RightBG, null, m_RightAdditionalImage);
    }

    public override void ActivateRightButton()
    {
        base.ActivateRightButton();
        ActivateButton(m_RightShuffleButton, m_RightBG, null, m_RightAdditionalImage);
    }
}
