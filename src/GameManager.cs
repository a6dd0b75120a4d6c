/*
 * Registers the gameplay scene manager with AppManager on Awake and starts the game flow. It then
 * hands its camera, level, UI, flow and action managers to the base class as modules, in that
 * listed order.
 */
using LanreTec;

public class GameManager : ASceneManager
{
    //References
    [UnityEngine.SerializeField] private CameraManager m_CameraMgr = null;
    [UnityEngine.SerializeField] private LevelManager m_LevelMgr = null;
    [UnityEngine.SerializeField] private GameUIManager m_UIMgr = null;
    [UnityEngine.SerializeField] private ActionManager m_ActionManager = null;
    [UnityEngine.SerializeField] private GameFlow m_Flow = null;

    //Public
    public CameraManager CameraMgr => m_CameraMgr;
    public LevelManager LevelMgr => m_LevelMgr;
    public GameUIManager UIMgr => m_UIMgr;
    public ActionManager ActionManager => m_ActionManager;
    public GameFlow Flow => m_Flow;

    public bool RunningTest = false;

    //Life Cycle
    private void Awake()
    {
        ASISingleton<AppManager>.Instance.RegisterGame(this);

        // Flow reads the serialized m_Flow reference, so that reference must be assigned in the
        // scene by the time Awake runs.
        Flow.StartGame();
    }

    protected override void HandleInitialization()
    {
        //Add modules to list
        AddModule(CameraMgr);
        AddModule(LevelMgr);
        AddModule(UIMgr);
        AddModule(Flow);
        AddModule(ActionManager);
    }

    protected override void HandleUninitialization()
    {
        //Do nothing
    }
}
