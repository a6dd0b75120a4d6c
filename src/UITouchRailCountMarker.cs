/*
 * Follows the pointer, showing the loaded level's remaining rail count and an icon tinted by build
 * mode. At initialization it subscribes to the level manager's load and unload events. Each loaded
 * level's rail-count event is bound on load and unbound before unload, and the marker is hidden at
 * both points. Callers drive SetPosition and SetMode.
 */
using LanreTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI counter shown whenever the mouse/finger moves in build/destruction mode within the level board's area.
/// Displays the remaining number of rails by default, and the mode icon below.
/// </summary>
public class UITouchRailCountMarker : AUIBehaviour
{
    #region REFERENCES

    [SerializeField]
    private Image       m_ModeIcon;
    [SerializeField]
    private Sprite      m_ModeBuildSprite;
    [SerializeField]
    private Sprite      m_ModeDestroySprite;

    [Space]
    [SerializeField]
    private TMP_Text    m_CountLabel;

    #endregion //REFERENCES

    #region STARTUP

    private LevelManager m_LevelMgr;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        m_LevelMgr = AppManager.Instance.Game.LevelMgr;

        m_Binder.Bind<Level>(m_LevelMgr.OnLevelLoaded,          HandleLevelLoaded);
        m_Binder.Bind<Level>(m_LevelMgr.OnLevelAboutToUnload,   HandleLevelAboutToUnload);
    }

    #region EVENT HANDLING

    private void    HandleLevelLoaded(Level level)
    {
        if (level != null)
        {
            // Binding per level means only the current level's updates reach the label; the direct
            // call shows the count without waiting for a change.
            m_Binder.Bind<int>(level.OnRailCountUpdated, HandleRailCountUpdated);
            HandleRailCountUpdated(level.RailCount);
            Hide(false, true);
        }
    }

    private void    HandleLevelAboutToUnload(Level level)
    {
        if (level != null)
        {
            m_Binder.Unbind<int>(level.OnRailCountUpdated, HandleRailCountUpdated);
        }
        // Hides the marker even when no level is given.
        Hide(false, true);
    }

    #endregion //EVENT HANDLING

    #endregion //STARTUP

    #region BEHAVIOUR

    private static  Color   BUILD_COLOR             = new Color(0.4f, 0.9f, 0.4f);
    private static  Color   DESTROY_COLOR           = new Color(0.9f, 0.4f, 0.4f);
    private static  Vector2 POINTER_OFFSET          = new Vector2(0f, 0.2f);

    public          void    SetPosition(Vector3 pos)
    {
        GameManager game = AppManager.Instance.Game;
        Camera cam = game.CameraMgr.MainCamera;

        // The offset is a fraction of the screen size: on a 1080-pixel-tall screen, 0.2 raises the
        // marker 216 pixels above the pointer, with no horizontal shift.
        pos.x += POINTER_OFFSET.x * Screen.width;
        pos.y += POINTER_OFFSET.y * Screen.height;

        Vector3 uiPos   = cam.ScreenToUI(pos, game.UIMgr.CanvasRT);
        RectTransform.anchoredPosition = uiPos;
    }

    /// <summary>
    /// Any mode other than Place or Destroy leaves the icon as it was.
    /// </summary>
    public          void    SetMode(EBuildMode mode)
    {
        if (mode == EBuildMode.Place)
        {
            m_ModeIcon.sprite = m_ModeBuildSprite;
            m_ModeIcon.color = BUILD_COLOR;
            return;
        }

        if (mode == EBuildMode.Destroy)
        {
            m_ModeIcon.sprite = m_ModeDestroySprite;
            m_ModeIcon.color = DESTROY_COLOR;
            return;
        }
    }

    private         void    HandleRailCountUpdated(int count)       => m_CountLabel.text = count.ToString();
    #endregion //BEHAVIOUR
}
