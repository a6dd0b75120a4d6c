/*
 * Runs semaphore placement: a gizmo shows where a semaphore would go, and it is built on a chosen
 * rail. HandleEnter instantiates the gizmo and registers it with the level manager. Each fixed
 * update, UpdateInput waits until the semaphore button that opened the state is released, then
 * highlights buildable rails. After that, UpdateMovement moves the gizmo until the hold or press
 * ends, and HandlePlacement then builds and OnFinished is raised. HandleLeave destroys the gizmo
 * and clears the highlights.
 */
using LanreTec;
using UnityEngine;

public class LevelPlayBuildSemaphoreState : AGameState
{
    #region ===== events =====

    public readonly AEvent OnFinished = new AEvent();
    #endregion


    #region ===== members =====

    /// <summary>
    /// The last non-null selected tile. It stays set when the selection becomes null.
    /// </summary>
    private ATile m_CurrentTile;
    private InputManager m_InputMgr;
    private LevelManager m_LevelMgr;
    private AudioManager m_AudioMgr;
    private UIBottomLeftPanel m_BottomPanel;

    private SemaphoreTile m_SemaphoreGizmo;

    private bool m_IsMoving = false;
    /// <summary>
    /// Semaphore-interact hold from the previous fixed update, used to detect a release.
    /// </summary>
    private bool m_WasInteractHeld = false;

    /// <summary>
    /// Blocks movement and placement until the entering button press is over.
    /// </summary>
    private bool m_WasEnteringInputReleased = false;
    #endregion


    #region ===== methods =====

    public LevelPlayBuildSemaphoreState() : base(EStateID.LevelPlayBuildSemaphore)
    {

    }

    protected override void HandleEnter(AState prevState)
    {
        AppManager apm = AppManager.Instance;
        m_InputMgr = apm.Input;
        m_AudioMgr = apm.Audio;

        GameManager gm = apm.Game;

        m_BottomPanel = gm.UIMgr.BottomLeftPanel;
        m_LevelMgr = gm.LevelMgr;

        m_AudioMgr.PlayUISFX(EUISFX.BuildSystemSemaphore);
        m_BottomPanel.SemaphoreButton.SetButtonSelected(true);

        // Placed far off at x 999 until the first movement update. Its collider is disabled so
        // physics queries do not hit the gizmo.
        m_SemaphoreGizmo = Object.Instantiate(m_LevelMgr.TileList.TileDictionary[ETileType.SemaphoreGizmo], new Vector3(999f, 0f, 0f), Quaternion.identity) as SemaphoreTile;
        m_SemaphoreGizmo.GetComponent<Collider>().enabled = false;
        m_LevelMgr.SetSemaphoreGizmo(m_SemaphoreGizmo);

        m_WasEnteringInputReleased = false;
        m_WasInteractHeld = false;
    }

    protected override void HandleFixedUpdate()
    {
        base.HandleFixedUpdate();
        UpdateInput();
    }

    protected override void HandleLeave(AState nextState)
    {
        // Highlights are cleared even when no gizmo exists.
        if (m_SemaphoreGizmo != null)
            Object.Destroy(m_SemaphoreGizmo.gameObject);
        SetSemaphoreGizmosActive(false);
        m_BottomPanel.SemaphoreButton.SetButtonSelected(false);

        m_IsMoving = false;
        m_CurrentTile = null;

        m_LevelMgr.DeleteSemaphoreGizmo();
    }

    private void UpdateCurrentTileInput()
    {
        ATile newTile = m_LevelMgr.CurrentSelectedTile;
        if (newTile != null && newTile != m_CurrentTile)
        {
            m_CurrentTile = newTile;
        }
    }

    private void UpdateInput()
    {
        // Ignore the input from the SEmaphore Build button 
        if (m_InputMgr.Player.GetButtonUp(RewiredConsts.Action.GAME_B_SEMAPHORE) ||
            !m_InputMgr.Player.GetButton(RewiredConsts.Action.GAME_B_SEMAPHORE))
        {
            // The first release of the semaphore button turns on highlights exactly once per
            // entry.
            if(!m_WasEnteringInputReleased)
            {
                m_WasEnteringInputReleased = true;
                SetSemaphoreGizmosActive(true);
            }
        }        
        
        if (m_InputMgr.Player.GetButton(RewiredConsts.Action.GAME_B_SEMAPHORE_OFF))
        {
            OnFinished.Invoke();
        }

        if(m_WasEnteringInputReleased)
        {
            EInputMode inputMode = m_InputMgr.CurrentMode;
            bool isHolding = m_InputMgr.IsSemaphoreInteractHeld();
            bool holdReleased = m_WasInteractHeld && !m_InputMgr.IsSemaphoreInteractHeld();
            // Pointer mode keeps moving until a hold held last update is released. Selection mode
            // keeps moving until the interact is held. Example: a pointer held last update and
            // free now places the semaphore.
            m_IsMoving = ((inputMode == EInputMode.Pointer && holdReleased == false) || (inputMode == EInputMode.Selection && isHolding == false));

            if (m_IsMoving)
            {
                UpdateMovement();
            }
            else
            {
                HandlePlacement();
                OnFinished.Invoke();
            }

            // Stored last, so the next update can compare against it.
            m_WasInteractHeld = m_InputMgr.IsSemaphoreInteractHeld();

        }
    }

    private void UpdateMovement()
    {

        UpdateCurrentTileInput();

        m_SemaphoreGizmo.gameObject.SetActive(true);
        m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Select);

        bool canBuild = CanBuildSemaphore(m_CurrentTile);
        // The gizmo snaps to a buildable tile, or to any tile in selection mode. Otherwise it
        // follows the pointer's world position as a straight barrier.
        if (canBuild || (m_InputMgr.CurrentMode == EInputMode.Selection && m_CurrentTile != null))
        {
            // The vibration fires only when the gizmo jumps to a buildable tile at a new position.
            if (canBuild && m_SemaphoreGizmo.Transform.position != m_CurrentTile.Transform.position)
                ASISingleton<AppManager>.Instance.Vibrations.SemaphorePlaceDeleteVibration();

            m_SemaphoreGizmo.UpdateBarrierParent(m_CurrentTile.Data.RailVariant);
            m_SemaphoreGizmo.Transform.SetSelf(m_CurrentTile.Transform);
        }
        else
        {
            m_SemaphoreGizmo.UpdateBarrierParent(ERailVariant.Straight);
            Vector3 pos = m_InputMgr.GetPointerWorldPosition();
            m_SemaphoreGizmo.Transform.SetPositionAndRotation(pos, Quaternion.identity);
        }

        if (canBuild)
        {
            m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Place);
        }
        else if (m_CurrentTile)
        {
            m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Unplaceable);
        }
    }

    /// <summary>
    /// The rail's data is saved before the swap, pushed to undo and copied into the semaphore, so
    /// the semaphore keeps the rail's state.
    /// </summary>
    private void HandlePlacement()
    {
        if (CanBuildSemaphore(m_CurrentTile))
        {
            TileData railData = m_CurrentTile.Data;

            SemaphoreTile semaphore = m_LevelMgr.PlayerTileSwap(m_CurrentTile, ETileType.Semaphore) as SemaphoreTile;
            ASISingleton<AppManager>.Instance.Vibrations.SemaphorePlaceDeleteVibration();

            if (semaphore != null)
            {
                m_LevelMgr.UndoMgr.PushTileData(railData, true);
                semaphore.ForceRailData(railData);

                
                m_AudioMgr.PlaySemaphoreBuildSFX();
                m_LevelMgr.MarkPlayerInteractionFinished();
            }
            m_LevelMgr.HintSystem.UpdateHintTile(semaphore);
        }
    }

    private void SetSemaphoreGizmosActive(bool set)
    {
        Level level = m_LevelMgr.CurrentLevel;
        for (int y = 0; y < level.YSize; y++)
        {
            for (int x = 0; x < level.XSize; x++)
            {
                ARailTile rail = level.Tiles[x, y] as ARailTile;
                // Enabling marks only buildable rails, while disabling clears the mark on every
                // rail.
                if (set ? CanBuildSemaphore(rail) : rail != null)
                    rail.SetSemGizmo(set);
            }
        }
    }

    /// <summary>
    /// A tile qualifies if it is a plain non-triple rail with no car on it and at least one
    /// connection to a triple rail.
    /// </summary>
    private bool CanBuildSemaphore(ATile tile)
    {
        ARailTile rail = tile as ARailTile;
        if (rail != null && rail.Type == ETileType.Rail && rail.RailVariant != ERailVariant.Triple)
        {
            for (int i = 0; i < rail.Connections.Count; i++)
            {
                ARailTile con = rail.Connections[i];
                if (con != null && con.RailVariant == ERailVariant.Triple && rail.CurrentCar == null)
                    return true;
            }
        }

        return false;
    }
    #endregion
}
