/*
 * Shows the exit confirmation panel while active and reports the choice through OnFinished(true)
 * or OnFinished(false). Confirm and cancel actions from the controller trigger VirtualClick on the
 * panel buttons, so they share the click handlers. Leaving hides the panel and drops the bindings.
 */
using UnityEngine;
using LanreTec;

public class MenuExitConfirmationState : AGameState
{
    private UIConfirmPanel m_EACPanel;
    private InputManager m_InputMgr;
    private AudioManager m_AudioMgr;

    public readonly AEvent<bool> OnFinished = new AEvent<bool>();

    public MenuExitConfirmationState() : base(EStateID.MenuExitConfirmation)
    {
        
    }

    protected override void HandleEnter(AState prevState)
    {
        m_EACPanel = AppManager.Instance.Menu.UIMgr.ExitAppConfirmPanel;
        m_InputMgr = AppManager.Instance.Input;
        m_AudioMgr = AppManager.Instance.Audio;
         
        // Bindings
        m_Binder.Bind(m_EACPanel.ConfirmButton.OnButtonClicked, HandleConfirmation);
        m_Binder.Bind(m_EACPanel.CancelButton.OnButtonClicked, HandleCancelConfirmation);

        
        m_EACPanel.gameObject.SetActive(true);
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        // Confirm is polled before cancel within the same frame.
        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_CONFIRM))
        {
            m_EACPanel.ConfirmButton.VirtualClick();
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_CANCEL))
        {
            m_EACPanel.CancelButton.VirtualClick();
        }
    }

    void HandleCancelConfirmation()
    {
        OnFinished.Invoke(false);
    }
    
    /// <summary>
    /// Only reports the choice; MenuFlow.HandleExitApplicationConfirm closes the app on true.
    /// </summary>
    void HandleConfirmation()
    {
        OnFinished.Invoke(true);
    }

    protected override void HandleLeave(AState nextState)
    {
        // m_EACPanel is only set in HandleEnter; the null check covers a leave that happens before
        // any entry.
        if(m_EACPanel != null) m_EACPanel.gameObject.SetActive(false);
        m_Binder.Unbind();
    }
}
