/*
 * Plain settings button that sets itself up in Start and raises OnButtonClicked, with sound and
 * vibration, when clicked while active. A virtual click plays the press coroutine first and raises
 * the click only when that coroutine reports its end.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsButton : AUISettingsSingleButton
{
    private void Start()
    {
        Initialize();
    }
    
    public override void Initialize()
    {
        m_ButtonType = ESettingsButtonType.Button;
        m_Binder.Bind(m_Button.OnClicked, HandleButtonClicked);
        m_Binder.Bind(m_Button.OnDown, HandleButtonDown);
        m_BackgroundImage.color = m_OuterDefaultColor;
        m_ButtonText.color = m_InnerDefaultColor;

        if (m_AdditionalImage != null)
        {
            m_AdditionalImage.color = m_InnerDefaultColor;
        }
    }

    public override void VirtualClick(int value = 0)
    {
        if (value != 0) return;
        m_Binder.Bind(OnPressCoroutineEnded, HandleVirtualButtonClicked);
        if (m_IsMainButtonActive)
        {
            StartPressCoroutine();
        }
    }
    
    private void HandleVirtualButtonClicked()
    {
        // The handler unbinds itself before clicking, so each coroutine end that reaches it raises
        // one click.
        m_Binder.Unbind(OnPressCoroutineEnded, HandleVirtualButtonClicked);
        HandleButtonClicked();
    }
    
    private void HandleButtonClicked()
    {
        // A click while inactive only plays the inactive sound.
        if (!m_IsMainButtonActive)
        {
            AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.InactiveButton);
            return;
        }
        
        AppManager.Instance.Audio.PlayMenuUISFX(EMenuUISFX.RegularButton);
        AppManager.Instance.Vibrations.ButtonClickVibration();
        OnButtonClicked.Invoke();
    }
}
