/*
 * Press handling for a single option button built on UIButton events. A press binds release and
 * pointer-exit handlers and plays the down animation. Either event unbinds both handlers and plays
 * the up animation, so they stay bound for one press only. The activation overrides update the
 * base state first, then restyle the button, background, text and extra image.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AUISettingsSingleButton : AUISettingsButton
{
    #region ButtonFields

    [Header("Button Fields")]
    [SerializeField]
    protected UIButton m_Button = null;
    [SerializeField]
    protected Image m_BackgroundImage = null;
    [SerializeField]
    protected TMP_Text m_ButtonText = null;
    [SerializeField]
    protected Image m_AdditionalImage = null;

    #endregion

    #region Clicks

    protected virtual void HandleButtonDown()
    {
        // An inactive button neither animates nor subscribes, so a press on it never brings up the
        // release handlers.
        if (m_IsMainButtonActive)
        {
            m_Binder.Bind<UIButton>(m_Button.OnExit, HandlePointerExit);
            m_Binder.Bind(m_Button.OnUp, HandleButtonUp);

            AnimateButtonDown(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage);
        }
    }

    protected void StartPressCoroutine()
    {
        StartCoroutine(PressCoroutine(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage));
    }

    protected virtual void HandleButtonUp()
    {
        ButtonUp();
    }

    protected virtual void HandlePointerExit()
    {
        ButtonUp();
    }

    protected void ButtonUp()
    {
        // Both are unbound because release or exit alone ends the press. Leaving the other bound
        // would let it run on a later event.
        m_Binder.Unbind(m_Button.OnUp, HandleButtonUp);
        m_Binder.Unbind<UIButton>(m_Button.OnExit, HandlePointerExit);

        AnimateButtonUp(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage);
    }

    /// <summary>
    /// Plays only the down animation, with no handlers bound, so nothing here brings the button
    /// back up.
    /// </summary>
    protected void ButtonDown()
    {
        AnimateButtonDown(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage);
    }

    #endregion

    #region Activation

    public override void DeactivateButton()
    {
        // The base runs first so its state is set before the visuals change.
        base.DeactivateButton();

        DeactivateButton(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage);
    }

    public override void ActivateButton()
    {
        base.ActivateButton();

        ActivateButton(m_Button, m_BackgroundImage, m_ButtonText, m_AdditionalImage);
    }

    #endregion
}
