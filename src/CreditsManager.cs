using UnityEngine;
using LanreTec;
#if UNITY_EDITOR
using UnityEditor;

#endif

public class CreditsManager : ASceneManager
{
    #region Editor Fields

    [SerializeField] private Camera m_MainCamera = null;
    [SerializeField] private CreditsFlow m_Flow = null;
    [SerializeField] private CreditsUIManager m_UIMgr = null;
    [SerializeField] private LevelSelectData m_SelectData = null;

    #endregion

    #region Properties

    public Camera MainCamera
    {
        get
        {
            return m_MainCamera;
        }
    }

    public CreditsFlow Flow
    {
        get
        {
            return m_Flow;
        }
    }

    public CreditsUIManager UIMgr
    {
        get
        {
            return m_UIMgr;
        }
    }

    public LevelSelectData SelectData
    {
        get
        {
            return m_SelectData;
        }
    }

    #endregion

    private void Awake()
    {
        ASISingleton<AppManager>.Instance.RegisterCredits(this);
        m_Flow.StartCredits();
    }

    protected override void HandleInitialization()
    {
        // modules
        AddModule(m_UIMgr);
        AddModule(m_Flow);
    }

    protected override void HandleUninitialization()
    {
    }
}
