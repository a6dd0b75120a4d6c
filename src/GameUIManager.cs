/*
 * Holds the gameplay canvas and its panels, and sets them up when the UI module initializes.
 * HandleInitialization caches the canvas rect, initializes the corner panels, touch marker and
 * cursor, hides the destroy overlay, and applies the reference resolution from settings. Tutorial
 * panels are instantiated from templates on demand and kept in a list, so UnloadTutorialPanels can
 * uninitialize and destroy them together.
 */
using System.Collections.Generic;
using LanreTec;
using UnityEngine;
using UnityEngine.UI;

public class GameUIManager : AUIManager
{
    //References
    [SerializeField] private Canvas m_Canvas = null;
    public Canvas Canvas => m_Canvas;

    public RectTransform CanvasRT { get; private set; }

    [SerializeField] private CanvasScaler m_CanvasScaler = null;
    public CanvasScaler CanvasScaler => m_CanvasScaler;

    [SerializeField] private RectTransform m_BaseTutorialDir = null;
    public RectTransform BaseTutorialDir => m_BaseTutorialDir;

    [Space]
    [SerializeField] private UITopLeftPanel m_TopLeftPanel = null;
    public UITopLeftPanel TopLeftPanel => m_TopLeftPanel;

    [SerializeField] private UIBottomLeftPanel m_BottomLeftPanel = null;
    public UIBottomLeftPanel BottomLeftPanel => m_BottomLeftPanel;

    [SerializeField] private UITopRightPanel m_TopRightPanel = null;
    public UITopRightPanel TopRightPanel => m_TopRightPanel;

    [SerializeField] private UIBottomRightPanel m_BottomRightPanel = null;
    public UIBottomRightPanel BottomRightPanel => m_BottomRightPanel;

    [SerializeField] private UIDebugPanel m_DebugPanel = null;
    public UIDebugPanel DebugPanel => m_DebugPanel;

    [SerializeField] private UITouchRailCountMarker m_TouchRailCountMarker = null;
    public UITouchRailCountMarker TouchRailCountMarker => m_TouchRailCountMarker;

    [SerializeField] private GameObject m_DestroyModeOverlay = null;

    [SerializeField] private GameCursor m_GameCursor = null;
    public GameCursor GameCursor => m_GameCursor;

    [SerializeField] private GameObject m_LoadingCanvas = null;
    public GameObject LoadingCanvas => m_LoadingCanvas;

    /// <summary>
    /// Runtime instances only; it is filled by LoadTutorialPanel and emptied by
    /// UnloadTutorialPanels.
    /// </summary>
    [System.NonSerialized] private List<AUITutorialPanel> m_TutorialPanels = new List<AUITutorialPanel>();

    protected override void HandleInitialization()
    {
        CanvasRT = m_Canvas.GetComponent<RectTransform>();
        m_TopLeftPanel.Initialize(true);
        m_BottomLeftPanel.Initialize(true);
        m_TopRightPanel.Initialize(true);
        m_BottomRightPanel.Initialize(true);
        m_TouchRailCountMarker.Initialize(false);
        // No story flag is passed, so the cursor follows the mouse in pixel space and the gamepad
        // cursor stays hidden.
        m_GameCursor.Initialize();
        SetDestroyModeOverlayVisibility(false);

        var resolution = ASISingleton<AppManager>.Instance.Settings.GetGameUIReferenceResolution();
        m_CanvasScaler.referenceResolution = resolution;
    }

    protected override void HandleUninitialization()
    {
        // Unity's overloaded null check also skips a cursor that has already been destroyed.
        if (m_GameCursor != null)
        {
            m_GameCursor.Uninitialize();
        }
        
        base.HandleUninitialization();
    }

    /// <summary>
    /// Trailer mode hides the top panels, the debug panel and the tutorial root, and leaves the
    /// bottom panels and cursor alone.
    /// </summary>
    private void HandleTrailerModeUpdated(bool isActive)
    {
        m_TopLeftPanel.SetVisibility(!isActive, false, true);
        m_TopRightPanel.SetVisibility(!isActive, false, true);
        m_DebugPanel.SetVisibility(!isActive, false, true);

        m_BaseTutorialDir.gameObject.SetActive(!isActive);
    }

    public void LoadTutorialPanel(AUITutorialPanel panelTemplate)
    {
        if (panelTemplate != null)
        {
            // Panels marked HideBehindUI go under the tutorial root, which trailer mode hides. The
            // others are parented directly to this manager.
            var parent = panelTemplate.HideBehindUI ? m_BaseTutorialDir : Transform;
            var panelInstance = Instantiate(panelTemplate, parent);
            panelInstance.Initialize(true);
            panelInstance.UpdateVisibility(true);

            m_TutorialPanels.Add(panelInstance);
        }
    }

    public void UnloadTutorialPanels()
    {
        // Destroyed entries compare equal to null and are skipped. The list is cleared afterwards
        // in every case, so nothing stale remains.
        for (int i = 0; i < m_TutorialPanels.Count; i++)
        {
            AUITutorialPanel panel = m_TutorialPanels[i];
            if (panel != null)
            {
                panel.Uninitialize();
                Destroy(panel.gameObject);
            }
        }

        m_TutorialPanels.Clear();
    }

    public void SetScreenSpaceCamera()
    {
        m_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
    }

    public void SetScreenSpaceOverlay()
    {
        m_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
    }

    public void SetDestroyModeOverlayVisibility(bool set)
    {
        if (m_DestroyModeOverlay != null)
        {
            m_DestroyModeOverlay.gameObject.SetActive(set);
        }
    }

    public void ToastUnlockedBonus(LevelData level, LevelData prevLevel)
    {
        m_TopRightPanel.UnlockToaster.Toast(level, prevLevel);
    }

    public void SetToastHideVector()
    {
        m_TopRightPanel.UnlockToaster.SetHideVector();
    }

}
