/*
 * A game state that shows the credits panel and passes on its level and story requests and the
 * exit button as its own events. It also maps controller input onto the bonus marker and onto
 * exit. The owning flow listens to those events, and this state only raises them. Bindings made on
 * enter are released on leave.
 */
using LanreTec;
public class CreditsScrollState : AGameState
{
    #region Events

    public readonly AEvent OnExit = new AEvent();
    public readonly AEvent<LevelData> OnLevelRequested = new AEvent<LevelData>();
    public readonly AEvent<StoryData> OnStoryRequested = new AEvent<StoryData>();

    #endregion

    private UICreditsPanel m_CreditsPanel;
    private CreditsUIManager m_UIMgr;
    private InputManager m_InputMgr;
    /// <summary>
    /// Not reset on enter or leave, so clicks add up across every visit while this state instance
    /// lives.
    /// </summary>
    private int m_LogoButtonClickCount;
    private const int LOGO_BUTTON_CLICK_THRESHOLD = 10;

    public CreditsScrollState() : base(EStateID.CreditsScroll)
    {
    }

    protected override void HandleEnter(AState prevState)
    {
        m_InputMgr = ASISingleton<AppManager>.Instance.Input;
        m_UIMgr = ASISingleton<AppManager>.Instance.Credits.UIMgr;
        m_CreditsPanel = m_UIMgr.CreditsPanel;

        m_CreditsPanel.ShowPanel();

        // bindings
        m_Binder.Bind<LevelData>(m_CreditsPanel.OnLevelDemand, HandleLevelRequested);
        m_Binder.Bind<StoryData>(m_CreditsPanel.OnStoryDemand, HandleStoryRequested);

        m_Binder.Bind(m_UIMgr.ExitButton.OnClicked, HandleExitRequested);
        // The logo button is optional. Without it, the click counter never moves.
        if (m_CreditsPanel.LogoButton != null)
        {
            m_Binder.Bind(m_CreditsPanel.LogoButton.OnClicked, HandleLogoButtonClicked);
        }
    }

    protected override void HandleLeave(AState nextState)
    {
        // Shows the loading screen and hides the credits UI before the next scene loads.
        m_UIMgr.LoadingScreen.SetActive(true);
        m_CreditsPanel.HidePanel();
        m_UIMgr.gameObject.SetActive(false);

        // bindings
        m_Binder.Unbind();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        // The bonus marker inputs act only while the bonus section is visible, but exit is checked
        // every frame.
        if (m_CreditsPanel.BonusVisible && m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.CREDITS_ENTER_BONUS))
        {
            m_UIMgr.CreditsPanel.Marker.Click();
        }

        if (m_CreditsPanel.BonusVisible && m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.CREDITS_CHANGE_SELECTION_RIGHT))
        {
            // Right moves the selection by +1 and left by -1.
            m_UIMgr.CreditsPanel.Marker.ChangeSelection(1);
        }

        if (m_CreditsPanel.BonusVisible && m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.CREDITS_CHANGE_SELECTION_LEFT))
        {
            m_UIMgr.CreditsPanel.Marker.ChangeSelection(-1);
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.CREDITS_EXIT_TO_MENU))
        {
            HandleExitRequested();
        }
    }

    private void HandleLevelRequested(LevelData level)
    {
        OnLevelRequested.Invoke(level);
    }

    private void HandleStoryRequested(StoryData story)
    {
        OnStoryRequested.Invoke(story);
    }

    private void HandleExitRequested()
    {
        OnExit.Invoke();
    }

    private void HandleLogoButtonClicked()
    {
        m_LogoButtonClickCount++;
        // Every click from the tenth onward calls TurnOnDebug again.
        if (m_LogoButtonClickCount >= LOGO_BUTTON_CLICK_THRESHOLD)
        {
            ASISingleton<AppManager>.Instance.TurnOnDebug();
        }
    }
}
