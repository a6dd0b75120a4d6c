/*
 * Scene manager for the menu. On Awake it registers itself with the app so other code can reach
 * its camera, UI manager, flow and level-select data. It then starts the menu flow. During
 * initialization it adds the UI manager and then the flow as modules. The last-valid-level calls
 * are passed through to the level-select panel.
 */
using LanreTec;
using UnityEngine;

public class MenuManager : ASceneManager
{
    //--- Reorderable Fields ---//

    [SerializeField] private Camera m_MainCamera;

    [SerializeField] private MenuUIManager m_UIMgr;
    [SerializeField] private MenuFlow m_Flow;
    [SerializeField] private LevelSelectData m_LevelSelectData;

    //--- Getters ---//

    public Camera MainCamera { get { return m_MainCamera; } }
    public MenuUIManager UIMgr { get { return m_UIMgr; } }
    public MenuFlow Flow { get { return m_Flow; } }
    public LevelSelectData LevelSelectData { get { return m_LevelSelectData; } }

    //--- Unity Methods ---//

    private void Awake()
    {
        // Registration comes before StartGame, so code run by the flow can already reach this menu
        // through AppManager.
        AppManager.Instance.RegisterMenu(this);

        m_Flow.StartGame();
    }

    //--- Abstract Implementations ---//

    protected override void HandleInitialization()
    {
        // Modules are added in this order: UI first, then flow.
        AddModule(m_UIMgr);
        AddModule(m_Flow);
    }

    protected override void HandleUninitialization()
    {

    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public AUILevelSelectButton GetLastValidLevel()
    {
        return m_UIMgr.LevelSelectPanel.GetLastValidLevel();
    }

    public void SetLastValidButton(AUILevelSelectButton button)
    {
        m_UIMgr.LevelSelectPanel.SetLastValidButton(button);
    }
}
