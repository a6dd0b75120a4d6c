/*
 * On/off settings button. The m_IsOn state picks which check mark shows and which localization key
 * the label uses. A click while active flips the state and raises OnToggleButtonClicked with the
 * new value. Initialize sets the state without raising the event.
 */
using LanreTec;
using UnityEngine;

public class UISettingsToggle : AUISettingsSingleButton
{
    [SerializeField] private string m_EnableTextKey, m_DisableTextKey;
    [SerializeField] private LocalizedTMP_Text m_LocText;
    [SerializeField] private GameObject m_EnabledMark, m_DiabledMark;
    
    public override void Initialize(bool isOn)
    {
        m_ButtonType = ESettingsButtonType.Toggle;
        // The state is set before binding and raises no event, so the initial setting is not
        // written back to settings.
        SetIsOn(isOn);
        m_Binder.Bind(m_Button.OnClicked, HandleToggleClick);
        m_Binder.Bind(m_Button.OnDown, HandleButtonDown);
        m_BackgroundImage.color = m_OuterDefaultColor;
        m_ButtonText.color = m_InnerDefaultColor;

        if (m_AdditionalImage != null)
        {
            m_AdditionalImage.color = m_InnerDefaultColor;
        }
    }
    
    public override void SetIsOn(bool isOn)
    {
        m_IsOn = isOn;
        string t_text = m_IsOn ? m_EnableTextKey : m_DisableTextKey;
        SetCheckMark();
        SetButtonText(t_text);
    }

    private void SwapIsOn() => SetIsOn(!m_IsOn);
    

    private void SetCheckMark()
    {
        m_EnabledMark.SetActive(m_IsOn);
        m_DiabledMark.SetActive(!m_IsOn);
    }

    private void SetButtonText(string key)
    {
        m_LocText.SetKey(key);
    }

    public override void VirtualClick(int value = 0)
    {
        if (value == 0)
        {
            // The flip happens before the press animation starts, and the animation runs only
            // while active. A value other than 0 does nothing.
            ToggleClick();
            if (m_IsMainButtonActive)
            {
                StartPressCoroutine();
            }
        }
    }

    private void HandleToggleClick()
    {
        ToggleClick();
    }

    private void ToggleClick()
    {
        if (!m_IsMainButtonActive)
        {
            AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.InactiveButton);
            return;
        }
        
        // The flip happens before the event, so listeners receive the new state. For example, off
        // followed by a click raises true.
        SwapIsOn();
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnToggleButtonClicked.Invoke(m_IsOn);
    }
}
