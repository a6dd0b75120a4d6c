using LanreTec;

public class MenuSettingsState : AGameState
{
    //Events
    public readonly AEvent OnFinished = new AEvent();

    //State refs
    private MenuClearSaveConfirmState m_MenuClearConfirmState = null;
    private MenuSettingsPanelState m_MenuSettingsPanelState = null;

    //References
    private SettingsForm m_SettingsForm = null;
    private AEventBinder m_StateBinder = new AEventBinder();

    //Init
    public MenuSettingsState() : base(EStateID.MenuSettings)
    {

    }

    //Enter
    protected override void HandleEnter(AState prevState)
    {
        //Create the states
        m_MenuClearConfirmState = new MenuClearSaveConfirmState();
        m_MenuSettingsPanelState = new MenuSettingsPanelState();
        
        //Add them to the FSM
        FSM.AddState(m_MenuClearConfirmState);
        FSM.AddState(m_MenuSettingsPanelState);

        //Always show the settings UI first
        m_SettingsForm = AppManager.Instance.Menu.UIMgr.SettingsForm;
        ShowSettingsForm();
    }

    private void ShowSettingsForm()
    {
        m_SettingsForm.gameObject.SetActive(true);

        //Bind the callbacks
        m_StateBinder.Bind(m_MenuSettingsPanelState.OnClearSavePanelRequested, HandleClearSavePanelRequested);
        m_StateBinder.Bind(m_MenuSettingsPanelState.OnFinished, HideSettingsForm);

        //Activate the settings state
        FSM.TransitionTo(m_MenuSettingsPanelState);
    }

    private void HandleClearSavePanelRequested()
    {
        //Unbind from settings events
        m_StateBinder.Unbind();

        //Set the binder for the new state
        m_StateBinder.Bind<bool>(m_MenuClearConfirmState.OnFinished, HandleClearSaveClose);

        //Activate the clear save state
        FSM.TransitionTo(m_MenuClearConfirmState);
    }

    private void HandleClearSaveClose(bool result)
    {
        //Check if the user did clear the save
        if (result)
        {
            AppManager.Instance.Menu.UIMgr.LevelSelectPanel.RefreshButtonsStates();
        }
        
        //Unbind from the previous state
        m_StateBinder.Unbind();

        //Re activate the settings UI
        ShowSettingsForm();
    }

    //Leave
    protected override void HandleLeave(AState nextState)
    {
        if (m_SettingsForm != null)
        {
            m_SettingsForm.gameObject.SetActive(false);
        }
        m_StateBinder.Unbind();
    }

    //Callbacks
    private void HideSettingsForm()
    {
        OnFinished.Invoke();
    }
}
