/*
 * Sets up the main menu's panels and cursor when initialized and releases them when uninitialized,
 * exposing each panel through a read-only property.
 */
using LanreTec;
using UnityEngine;

public class MenuUIManager : AUIManager
{
    [SerializeField]
    private UILevelSelectPanel m_LevelSelectPanel;
    [SerializeField]
    private UIMenuTopLeftPanel m_TopLeftPanel;
    [SerializeField]
    private UIMenuTopPanel m_TopPanel;
    [SerializeField]
    private UIMenuBottomLeftPanel m_BottomLeftPanel;
    [SerializeField]
    private UIMenuBottomRightPanel m_BottomRightPanel;
    [SerializeField]
    private SettingsForm m_SettingsForm;
    [SerializeField]
    private UIConfirmPanel m_ExitAppConfirmPanel;
    [SerializeField]
    private GameCursor m_GameCursor;

    public UILevelSelectPanel LevelSelectPanel => m_LevelSelectPanel;
    public UIMenuTopLeftPanel TopLeftPanel => m_TopLeftPanel;
    public UIMenuTopPanel TopPanel => m_TopPanel;
    public UIMenuBottomLeftPanel BottomLeftPanel => m_BottomLeftPanel;
    public UIMenuBottomRightPanel BottomRightPanel => m_BottomRightPanel;
    public SettingsForm SettingsForm => m_SettingsForm;
    public UIConfirmPanel ExitAppConfirmPanel => m_ExitAppConfirmPanel;
    protected override void HandleInitialization()
    {
        // The panels are initialized before the cursor, which is sized from the CanvasScaler's
        // reference resolution, so this object needs a CanvasScaler component.
        m_LevelSelectPanel.Initialize(true);
        m_TopLeftPanel.Initialize(true);
        m_TopPanel.Initialize(true);
        m_BottomLeftPanel.Initialize(true);
        m_BottomRightPanel.Initialize(true);
        m_GameCursor.Initialize(GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution);

        // The settings form and the exit confirmation are deactivated at every initialization,
        // whatever state they were saved in.
        m_SettingsForm.gameObject.SetActive(false);
        m_ExitAppConfirmPanel.gameObject.SetActive(false);

        AppManager appMgr = AppManager.Instance;
        // The panel is hidden only after its Initialize call, so it is still set up and later
        // uninitialized like the others.
        if (appMgr.Platform.IsSteamDeck)
        {
            //this panel not used on steamdeck
            m_BottomLeftPanel.Hide(true, true);
        }
    }

    protected override void HandleUninitialization()
    {
        // The cursor is released first, the reverse of setup, where it came last.
        m_GameCursor.Uninitialize();
        m_LevelSelectPanel.Uninitialize();
        m_TopLeftPanel.Uninitialize();
        m_TopPanel.Uninitialize();
        m_BottomLeftPanel.Uninitialize();
        m_BottomRightPanel.Uninitialize();
    }
}
