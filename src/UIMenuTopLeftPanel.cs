/*
 * Menu panel exposing exit, settings and credits buttons; initialization sets up all three with
 * true and leaves the exit button active.
 */
using LanreTec;
using UnityEngine;

public class UIMenuTopLeftPanel : AUIPanel
{
    [SerializeField]
    private UIButton m_ExitButton = null;

    [SerializeField]
    private UIButton m_SettingsButton = null;
    
    [SerializeField]
    private UIButton m_CreditsButton = null;

    public UIButton ExitButton => this.m_ExitButton;
    public UIButton SettingsButton => this.m_SettingsButton;

    public UIButton CreditsButton => this.m_CreditsButton;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();
        this.m_ExitButton.Initialize(true);
        this.m_SettingsButton.Initialize(true);
        this.m_CreditsButton.Initialize(true);
        // The exit button is deactivated and then reactivated right away, so it ends up active.
        this.m_ExitButton.gameObject.SetActive(false);

        this.m_ExitButton.gameObject.SetActive(true);
    }
}
