/*
 * Holds the credits scene's panel, exit button, loading screen and cursor. It initializes them
 * when the module starts and releases the cursor when it stops.
 */
using LanreTec;
using UnityEngine;

public class CreditsUIManager : AUIManager
{
    #region Editor Fields

    [SerializeField] private UICreditsPanel m_CreditsPanel = null;
    [SerializeField] private UIButton m_ExitButton = null;
    [SerializeField] private GameObject m_LoadingScreen = null;
    [SerializeField] private GameCursor m_GameCursor = null;

    #endregion

    #region Properties

    public UICreditsPanel CreditsPanel
    {
        get
        {
            return m_CreditsPanel;
        }
    }

    public UIButton ExitButton
    {
        get
        {
            return m_ExitButton;
        }
    }

    public GameObject LoadingScreen
    {
        get
        {
            return m_LoadingScreen;
        }
    }

    #endregion

    protected override void HandleInitialization()
    {
        m_CreditsPanel.Initialize(true);
        // The loading screen starts hidden; CreditsScrollState shows it on leave.
        m_LoadingScreen.SetActive(false);
        m_GameCursor.Initialize(false);
    }

    protected override void HandleUninitialization()
    {
        // Unity's null check also catches a cursor that has already been destroyed during scene
        // teardown.
        if(m_GameCursor != null)
        {
            m_GameCursor.Uninitialize();
        }
        base.HandleUninitialization();
    }
}
