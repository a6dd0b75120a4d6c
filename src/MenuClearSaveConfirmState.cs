/*
 * Shows the clear-save confirmation panel while active and reports the choice through OnFinished.
 * Confirming first clears the save data and turns off the unlock-all debug setting, then passes
 * true; cancelling passes false. The confirm and cancel input actions are sent through
 * VirtualClick, so they reach the same handlers as pointer clicks. Leaving hides the panel and
 * drops the button bindings.
 */
using LanreTec;
using UnityEngine;

public class MenuClearSaveConfirmState : AGameState
{
    private InputManager m_InputMgr;
    private AudioManager m_AudioMgr;
    private UIConfirmPanel m_CSCPanel;
    public readonly AEvent<bool> OnFinished = new AEvent<bool>();

    public MenuClearSaveConfirmState() : base(EStateID.MenuClearSaveConfirmation)
    {
        
    }

    /// <summary>
    /// The panel is looked up on every entry from the settings form.
    /// </summary>
    protected override void HandleEnter(AState prevState)
    {
        m_CSCPanel = AppManager.Instance.Menu.UIMgr.SettingsForm.ClearSaveConfirmPanel;
        m_InputMgr = AppManager.Instance.Input;
        m_AudioMgr = AppManager.Instance.Audio;
        
        //Bind
        m_Binder.Bind(m_CSCPanel.CancelButton.OnButtonClicked, HandleCancelConfirmation);
        m_Binder.Bind(m_CSCPanel.ConfirmButton.OnButtonClicked, HandleConfirmation);

        m_CSCPanel.gameObject.SetActive(true);
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        // Confirm is checked before cancel, so if both go down in one frame the confirm click
        // happens first.
        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_CONFIRM))
        {
            m_CSCPanel.ConfirmButton.VirtualClick();
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.MENU_B_CANCEL))
        {
            m_CSCPanel.CancelButton.VirtualClick();
        }
    }

    /// <summary>
    /// The save is cleared and the debug flag reset before OnFinished fires, so the listener
    /// already sees the cleared state.
    /// </summary>
    void HandleConfirmation()
    {
        AppManager.Instance.Save.ClearSaveData();
        LevelData levelData = AppManager.Instance.Menu.LevelSelectData.Worlds[0].FirstLevel;
        AppManager.Instance.Settings.DEBUG_UnlockAll = false;
        OnFinished.Invoke(true);
    }

    void HandleCancelConfirmation()
    {
        OnFinished.Invoke(false);
    }

    /// <summary>
    /// Hides the panel before unbinding; this assumes HandleEnter has already set m_CSCPanel.
    /// </summary>
    protected override void HandleLeave(AState nextState)
    {
        m_CSCPanel.gameObject.SetActive(false);
        m_Binder.Unbind();
    }

}
