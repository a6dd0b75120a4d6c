/*
 * Lets the player draw and erase rails on the level grid by holding interact or remove over tiles,
 * and turns command buttons into events. Each update, UpdateInput first raises menu, semaphore,
 * clear, undo and execute requests; if none fired, UpdateRailInput follows the held pointer. While
 * the hold lasts, the last two distinct selected tiles are kept in m_PrevTile and m_CurrTile, and
 * the level is asked for the tile path between them. That path is then built or destroyed,
 * depending on place mode. ResetInteraction ends a hold by committing the undo stack and clearing
 * the shared tile and hold fields, so the next hold starts a fresh undo segment.
 */
using System.Collections.Generic;
using UnityEngine;
using LanreTec;

public class LevelPlayBuildRailState : AGameState
{
    #region ===== properties =====

    /// <summary>
    /// Null when the previous tile is null or is not a rail; m_CurrRail below follows the same
    /// rule.
    /// </summary>
    private ARailTile m_PrevRail { get { return m_PrevTile as ARailTile; } }
    private ARailTile m_CurrRail { get { return m_CurrTile as ARailTile; } }
    #endregion

    #region ===== events =====

    public readonly AEvent OnSelectionModeChanged = new AEvent();
    /// <summary>
    /// These requests are raised from UpdateInput when the matching button goes down.
    /// OnSemaphoreRequested is also raised by TryMoveSemaphore.
    /// </summary>
    public readonly AEvent OnMenuRequested = new AEvent();
    public readonly AEvent OnSemaphoreRequested = new AEvent();
    public readonly AEvent OnClearRequested = new AEvent();
    public readonly AEvent OnUndoRequested = new AEvent();
    public readonly AEvent OnExecuteRequested = new AEvent();
    #endregion


    #region ===== members =====

    /// <summary>
    /// The tile selected before m_CurrTile during the current hold. Both fields are null between
    /// holds, and drawing always runs along the path from this tile to m_CurrTile.
    /// </summary>
    private ATile m_PrevTile;
    private ATile m_CurrTile;
    private InputManager m_InputMgr;
    private LevelManager m_LevelMgr;
    private AudioManager m_AudioMgr;
    private GameUIManager m_UI;

    /// <summary>
    /// Hold state of the previous and current frame. A false-to-true change opens a new undo
    /// segment, and a true-to-false change resets the interaction.
    /// </summary>
    private bool m_PrevInteractHold;
    private bool m_CurrentInteractHold;

    /// <summary>
    /// Set when drawing runs into a fixed rail that does not open toward the next tile. All input
    /// is then skipped until both buttons are released.
    /// </summary>
    private bool m_InputBreakRequested;
    private bool m_IgnoreFirstInput;
    /// <summary>
    /// Armed when a pointer hold starts on a semaphore tile, so that dragging off it moves the
    /// semaphore instead of drawing.
    /// </summary>
    private bool m_WaitForSemaphoreDrag;
    /// <summary>
    /// Set when a semaphore drag hands control to the semaphore state, so HandleLeave skips the
    /// undo stack update.
    /// </summary>
    private bool m_WaitForEnter;

    /// <summary>
    /// Stays true while a press carried in from before entering is still held. Once it turns false,
    /// it stays false until the next HandleEnter.
    /// </summary>
    private bool m_InteractBufferCheck = true;
    #endregion


    #region ===== methods =====

    public LevelPlayBuildRailState() : base(EStateID.LevelPlayBuildRail)
    {

    }

    /// <summary>
    /// Caches the managers and binds handlers before any update runs. UpdateInput and HandleLeave
    /// both rely on these references.
    /// </summary>
    protected override void HandleEnter(AState prevState)
    {
        AppManager apm = AppManager.Instance;
        m_InputMgr = apm.Input;
        m_AudioMgr = apm.Audio;

        GameManager gm = apm.Game;
        m_UI = gm.UIMgr;
        m_LevelMgr = gm.LevelMgr;

        m_InteractBufferCheck = true;
        m_IgnoreFirstInput = true;

        m_InputMgr.SetCameraLockActive(false);
        m_Binder.Bind<EInputMode>(m_InputMgr.OnInputModeChanged, HandleInputModeChanged);

        // Each entry starts in place mode, whatever mode was active before.
        m_InputMgr.SetPlaceMode(true);
        m_Binder.Bind<bool>(m_InputMgr.OnPlaceModeUpdated, HandlePlaceModeUpdated);
        m_Binder.Bind(m_UI.BottomLeftPanel.PlaceModeToggle.OnClicked, HandleBuildModeToggleClicked);
        m_Binder.Bind(m_LevelMgr.UndoMgr.OnUndoPerformed, HandleUndoOrClearPerformed);
        m_Binder.Bind(m_LevelMgr.UndoMgr.OnClearPerformed, HandleUndoOrClearPerformed);

        m_WaitForEnter = false;
        // Clears any stale tile tracking and commits the undo stack, because m_WaitForEnter was
        // just cleared.
        ResetInteraction();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        UpdateInput();
    }

    protected override void HandleLeave(AState nextState)
    {
        // After a semaphore drag, m_WaitForEnter is true here and UpdateStack is skipped.
        ResetInteraction(m_WaitForEnter);
        m_Binder.Unbind(m_UI.BottomLeftPanel.PlaceModeToggle.OnClicked, HandleBuildModeToggleClicked);

        // Place mode is restored on every leave except the hand-over to the semaphore placement
        // state.
        if (nextState as LevelPlayBuildSemaphoreState == null)
            m_InputMgr.SetPlaceMode(true);

        if (m_InputMgr != null)
            m_InputMgr.SetCameraLockActive(false);
    }

    private void UpdateInput()
    {
        // Force ignore first frame because the state will receive input from the build system button that triggered it.
        if (m_IgnoreFirstInput)
        {
            m_IgnoreFirstInput = false;
            return;
        }

        m_PrevInteractHold = m_CurrentInteractHold;
        // Interact and remove count as one hold; which of them acts is decided by place mode.
        m_CurrentInteractHold = m_InputMgr.IsInteractHeld() || m_InputMgr.IsRemoveHeld();

        if (m_InputBreakRequested)
        {
            // Returning here also skips the command buttons until the player lets go.
            if (m_CurrentInteractHold == false)
                m_InputBreakRequested = false;
            else
                return;
        }

        // Hactfix - For desktop, we're checking that touch is not the current device to prevent overriding current selection. 
        if (m_InputMgr.CurrentDevice != EInputDevice.Touch)
        {
            // On non-touch devices, holding remove switches to destroy mode, and releasing it
            // switches back.
            if (m_InputMgr.IsPlaceMode)
            {
                if (m_InputMgr.IsRemoveHeld())
                    m_InputMgr.SetPlaceMode(false);
            }
            else
            {
                if (m_InputMgr.IsRemoveHeld() == false)
                    m_InputMgr.SetPlaceMode(true);
            }
        }

        // A two-finger touch sets the camera lock. UpdateRailInput treats the lock as a cancel and
        // resets any drawing in progress.
        if (Input.touchCount >= 2)
            m_InputMgr.SetCameraLockActive(true);
        else
            m_InputMgr.SetCameraLockActive(false);

        // Any command button that fires resets the interaction instead of drawing this frame. The
        // hint button does not count.
        bool inputConsumed = false;

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_MENU))
        {
            OnMenuRequested.Invoke();
            inputConsumed = true;
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_SEMAPHORE))
        {
            if (m_LevelMgr.CurrentLevel.SemaphoreCount > 0)
            {
                OnSemaphoreRequested.Invoke();
                inputConsumed = true;
            }
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_CLEAR))
        {
            if (m_LevelMgr.UndoMgr.CanClearLevel)
            {
                OnClearRequested.Invoke();
                inputConsumed = true;
            }
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_UNDO))
        {
            if (m_LevelMgr.UndoMgr.CanUndo)
            {
                OnUndoRequested.Invoke();
                inputConsumed = true;
            }
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_EXECUTE))
        {
            OnExecuteRequested.Invoke();
            inputConsumed = true;
        }

        if (m_InputMgr.Player.GetButtonDown(RewiredConsts.Action.GAME_B_HINT))
            m_LevelMgr.CreateHint();

        if (inputConsumed)
        {
            ResetInteraction(false);
        }
        else
        {
            UpdateRailInput();
        }
   }

    private void UpdateRailInput()
    {
        // Example: entering while interact is still held keeps this true, so no drawing happens
        // until the button is released once.
        if (m_InteractBufferCheck)
            m_InteractBufferCheck = m_InputMgr.Player.GetButton(RewiredConsts.Action.GAME_B_INTERACT) ||
                                     m_InputMgr.Player.GetButton(RewiredConsts.Action.GAME_B_REMOVE);

        if (m_InteractBufferCheck == false)
        {
            // A continued hold without camera lock advances the drawing. A hold that just ended,
            // or a camera lock, resets the interaction and commits its undo data.
            if (m_CurrentInteractHold && m_InputMgr.CameraLockActive == false)
                UpdateCurrentInteraction();
            else if (m_PrevInteractHold || m_InputMgr.CameraLockActive)
                ResetInteraction();
        }
        UpdateRailCountMarkerVisibility();
    }

    private void UpdateCurrentInteraction()
    {
        // Read before the tile update. It is true on the frame the pointer leaves the first tile
        // of a hold, when m_CurrTile is set but m_PrevTile is still null.
        bool firstInteractForCount = m_PrevTile == null && m_CurrTile != null;
        bool tileUpdated = UpdateCurrentTileInput();

        // Create a new undo segment.
        if (m_PrevInteractHold == false)
            m_LevelMgr.UndoMgr.CreateNewModList();

        if (firstInteractForCount)
        {
            // A lone removable rail that was the first tile is rotated to face the second tile, if
            // it does not already open that way.
            if (m_PrevRail != null)
            {
                if (m_PrevRail.Connections.Count == 0 && m_PrevRail.Data.IsRemovable)
                {
                    Vector2Int logicDirection = DirHelper.GetNormalizedLogicDirection(m_PrevRail, m_CurrTile);
                    ETileDir dir = DirHelper.GetDirFromLogicDirection(logicDirection);

                    if (m_PrevRail.GetOpenDir().HasFlag(dir) == false)
                    {
                        int rot = DirHelper.GetRotationFromLogicDirection(logicDirection);
                        m_PrevRail.SetRotation(rot, false);
                    }
                }
            }
        }

        if (m_CurrTile != null)
        {
            if (tileUpdated)
            {
                // Only asked for when the selected tile changed, so each tile step is built once.
                List<ATile> tilePath = m_LevelMgr.CurrentLevel.GetTilePath(m_PrevTile, m_CurrTile);
                if (m_InputMgr.IsPlaceMode)
                    UpdateRailDrawPlaceMode(tilePath);
                else
                    UpdateRailDrawDestroyMode(tilePath);

                if (tilePath.Count > 0) // If the rail has drawn at least two tiles. 
                    for (int i = 0; i < tilePath.Count; i++)
                        m_LevelMgr.HintSystem.UpdateHintTile(tilePath[i]);
                m_LevelMgr.HintSystem.UpdateHintTile(m_CurrTile);
            }
        }
        // The count marker follows the pointer even on frames where no tile changed.
        m_UI.TouchRailCountMarker.SetPosition(m_InputMgr.Pointer.CurrentPos);
    }

    /// <summary>
    /// Ends or cancels a hold. Passing true keeps the undo segment uncommitted.
    /// </summary>
    private void ResetInteraction(bool waitForEnter = false)
    {
        if (waitForEnter == false)
            m_LevelMgr.UndoMgr.UpdateStack();

        m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Select);
        m_UI.GameCursor.SetDefaultCursor();
        ResetSemaphoreDragFlag();

        m_PrevInteractHold = false;
        m_CurrentInteractHold = false;
        m_CurrTile = null;
        m_PrevTile = null;
    }

    /// <summary>
    /// Returns true only when a different non-null tile is selected. Example: with A current and B
    /// selected, A becomes previous and B current. A null selection keeps both.
    /// </summary>
    private bool UpdateCurrentTileInput()
    {
        ATile newTile = m_LevelMgr.CurrentSelectedTile;
        if (newTile != null && newTile != m_CurrTile)
        {
            if (m_CurrTile != null && m_PrevTile != m_CurrTile)
                m_PrevTile = m_CurrTile;

            m_CurrTile = newTile;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each tile in the path is built in order. A new rail replaces its entry in the list, so the
    /// next tile connects to the new rail and not to the empty tile it replaced.
    /// </summary>
    private void UpdateRailDrawPlaceMode(List<ATile> tilePath)
    {
        // Check first if a single tile path has a triple having a rotation toggle requested.
        if (tilePath.Count == 1 && TryToggleTriple(tilePath[0] as ARailTile))
            return;

        // Semaphore move check.
        if (tilePath[0] as SemaphoreTile != null && m_InputMgr.CurrentMode == EInputMode.Pointer)
        {
            if (tilePath.Count == 1 && m_PrevInteractHold == false)
                m_WaitForSemaphoreDrag = true;

            if (tilePath.Count > 1 && m_WaitForSemaphoreDrag)
            {
                ATile firstTile = tilePath[0];
                TileData refTile = m_LevelMgr.CurrentLevel.GetInitialTileData(firstTile.X, firstTile.Y);
                if (firstTile.Type != refTile.Type)
                {
                    TryMoveSemaphore(tilePath[0]);
                    return;
                }
            }
            else if (tilePath.Count > 1)
            {
                ResetSemaphoreDragFlag();
            }
        }

        // Check if new tile is replacing an open dir, and turn active otherwise.
        for (int i = 0; i < tilePath.Count; i++)
        {
            ATile prevTile = null;
            ATile currTile = tilePath[i];
            if (i > 0)
                prevTile = tilePath[i-1] as ARailTile;

            if (currTile.Type == ETileType.Empty)
            {
                ARailTile prevRail = prevTile as ARailTile;
                ETileDir dirToTarget = DirHelper.GetDirToTarget(prevTile, currTile);

                // An empty tile next to a fixed rail that does not open toward it stops the
                // drawing. The break flag then holds input until release.
                if (prevRail != null && prevRail.Data.IsRemovable == false && dirToTarget != ETileDir.Invalid
                    && prevRail.GetOpenDir().HasFlag(dirToTarget) == false)
                {
                    m_InputBreakRequested = true;
                    m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Select);
                    m_UI.GameCursor.SetDefaultCursor();
                    return;
                }

                tilePath[i] = TryPlaceNewRail(prevTile, currTile);
                ValidateSemaphores();
            }
            else
            {
                PlaceTryConnectRails(prevTile as ARailTile, currTile as ARailTile);
                ValidateSemaphores();
            }
        }

        // The marker and cursor are switched only when the whole path was processed without a
        // break.
        m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Place);
        m_UI.GameCursor.SetBuildCursor();
    }

    /// <summary>
    /// Returns the new rail when the swap produced one, otherwise the original tile. With no
    /// previous rail, the new rail only aligns to its neighbours.
    /// </summary>
    private ATile TryPlaceNewRail(ATile prevTile, ATile currTile)
    {
        ARailTile newRail = ReplaceTile(currTile, ETileType.Rail) as ARailTile;
        if (newRail != null)
        {
            ARailTile prevRail = prevTile as ARailTile;
            if (prevRail == null)
            {
                newRail.TryMatchStraightRotationToNeighbors();
            }
            else if (newRail.IsNextTo(prevRail) && newRail.CheckOpenDirections(prevRail) == false)
            {
                if (CheckRotationLockViability(newRail, prevRail))
                {
                    m_LevelMgr.UndoMgr.PushTileData(newRail, true);
                    m_LevelMgr.UndoMgr.PushTileData(prevRail, true);
                    newRail.TryUpgradeRailRotation(prevRail);
                    prevRail.TryUpgradeRailRotation(newRail);
                }
            }

            m_LevelMgr.MarkPlayerInteractionFinished();
            m_AudioMgr.PlayRailBuildSFX();
            ASISingleton<AppManager>.Instance.Vibrations.RailPlaceDeleteVibration();
  
            return newRail;
        }
        return currTile;
    }

    /// <summary>
    /// Joins two adjacent existing rails by rotating both. Feedback only plays when that rotation
    /// was allowed.
    /// </summary>
    private void PlaceTryConnectRails(ARailTile prevRail, ARailTile currRail)
    {
        if (currRail != null && prevRail != null
            && currRail.IsNextTo(prevRail) && currRail.CheckOpenDirections(prevRail) == false)
        {
            if (CheckRotationLockViability(currRail, prevRail))
            {
                m_LevelMgr.UndoMgr.PushTileData(currRail, true);
                m_LevelMgr.UndoMgr.PushTileData(prevRail, true);
                currRail.TryUpgradeRailRotation(prevRail);
                prevRail.TryUpgradeRailRotation(currRail);

                m_LevelMgr.MarkPlayerInteractionFinished();
                m_AudioMgr.PlayRailBuildSFX();
                ASISingleton<AppManager>.Instance.Vibrations.RailPlaceDeleteVibration();
            }
        }
    }

    /// <summary>
    /// Fails when either rail is fixed and does not already open toward the other. Example: a fixed
    /// railA opening only north, with railB to its east, returns false.
    /// </summary>
    private bool CheckRotationLockViability(ARailTile railA, ARailTile railB)
    {
        ETileDir dir = DirHelper.GetDirToTarget(railA, railB);
        ETileDir inv = DirHelper.GetInverseDir(dir);

        if ((railA.IsRemovable == false && railA.GetOpenDir().HasFlag(dir) == false) ||
            (railB.IsRemovable == false && railB.GetOpenDir().HasFlag(inv) == false))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each tile on the path is tried. Semaphores are validated and the interaction is marked once
    /// if any call returned true.
    /// </summary>
    private void UpdateRailDrawDestroyMode(List<ATile> tilePath)
    {
        if (tilePath.Count > 0)
        {
            bool deleteSuccess = false;
            for (int i = 0; i < tilePath.Count; i++)
            {
                if (TryDestroyRail(tilePath[i] as ARailTile) == true)
                    deleteSuccess = true;
            }

            if (deleteSuccess)
            {
                ValidateSemaphores();
                m_LevelMgr.MarkPlayerInteractionFinished();
            }
        }

        m_LevelMgr.SelectionMarker.SetMode(EBuildMode.Destroy);
        m_UI.GameCursor.SetDeleteCursor();
    }

    private void HandleSingleTapInteraction()
    {
        ARailTile rail = m_InputMgr.GetTilePointerInput() as ARailTile;
        TryToggleTriple(rail);
    }

    private bool TryToggleTriple(ARailTile rail)
    {
        // Only when a hold starts on a plain triple rail, since m_PrevRail must be null.
        if (rail != null && m_PrevRail == null && rail.RailVariant == ERailVariant.Triple && rail.Type == ETileType.Rail)
        {
            m_LevelMgr.UndoMgr.PushTileData(rail, true);

            rail.ToggleTripleLeftTurn(true);
            ASISingleton<AppManager>.Instance.Vibrations.TripleRailDirChangeVibration();

            m_LevelMgr.MarkPlayerInteractionFinished();
            m_LevelMgr.HintSystem.UpdateHintTile(rail);
            return true;
        }
        return false;
    }

    private void HandleDoubleTapInteraction()
    {

    }

    /// <summary>
    /// Returns true for any non-null rail, whether it was cleared, reset or left unchanged.
    /// </summary>
    private bool TryDestroyRail(ARailTile rail)
    {
        if (rail != null)
        {
            if (rail.IsRemovable)
            {
                // Neighbouring triples are collected before the swap, because removing this rail
                // changes their connection lists.
                List<ARailTile> updateList = new List<ARailTile>();
                for (int i = 0; i < rail.Connections.Count; i++)
                {
                    ARailTile con = rail.Connections[i];
                    if (con != null && con.RailVariant == ERailVariant.Triple)
                    {
                        updateList.Add(con);
                    }
                }

                // Removing a semaphore leaves a plain rail of the same variant; any other
                // removable rail becomes empty.
                if (rail.Data.Type == ETileType.Semaphore)
                {
                    m_AudioMgr.PlaySemaphoreDestroySFX();
                    ASISingleton<AppManager>.Instance.Vibrations.SemaphorePlaceDeleteVibration();

                    ARailTile newRail = ReplaceTile(rail, ETileType.Rail) as ARailTile;
                    newRail.Data.RailVariant = rail.RailVariant;
                    newRail.UpdateRailBase();
                }
                else
                {
                    m_AudioMgr.PlayRailDestroySFX();
                    ASISingleton<AppManager>.Instance.Vibrations.RailPlaceDeleteVibration();

                    ReplaceTile(rail, ETileType.Empty);
                }

                for (int i = 0; i < updateList.Count; i++)
                {
                    ARailTile con = updateList[i];
                    con.UpdateConnectionList();
                    
                    // A triple left with exactly two connections is pushed to undo and then
                    // re-rotated.
                    if(con.Connections.Count == 2)
                    {
                        m_LevelMgr.UndoMgr.PushTileData(con, true);
                        con.UpdateRailRotation();
                    }
                }
            }
            else if (m_LevelMgr.ResetTileToInitialState(rail))
            {
                ASISingleton<AppManager>.Instance.Vibrations.SemaphorePlaceDeleteVibration();
                m_AudioMgr.PlaySemaphoreDestroySFX();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reverts every semaphore that has no triple neighbour or is itself a triple. Removable ones
    /// become rails of the same variant, and fixed ones are reset to their initial state.
    /// </summary>
    private void ValidateSemaphores()
    {
        List<SemaphoreTile> semaphoreTiles = m_LevelMgr.CurrentLevel.GetTilesOfType<SemaphoreTile>();

        for (int i = 0; i < semaphoreTiles.Count; i++)
        {
            SemaphoreTile semaphore = semaphoreTiles[i];

            if (semaphore != null)
            {
                semaphore.UpdateConnectionList();

                if (semaphore.HasTripleNeighbour() == false || semaphore.RailVariant == ERailVariant.Triple)
                {
                    if (semaphore.IsRemovable)
                    {
                        ARailTile newRail = ReplaceTile(semaphore, ETileType.Rail) as ARailTile;
                        newRail.Data.RailVariant = semaphore.RailVariant;
                        newRail.UpdateRailBase();
                    }
                    else if (m_LevelMgr.ResetTileToInitialState(semaphore))
                    {
                        m_AudioMgr.PlaySemaphoreDestroySFX();
                    }
                }
            }
        }
    }

    private void ResetSemaphoreDragFlag()
    {
        m_WaitForSemaphoreDrag = false;
    }

    /// <summary>
    /// Lifts the semaphore off its tile and asks for the semaphore placement state. m_WaitForEnter
    /// keeps the undo segment open across that change.
    /// </summary>
    private void TryMoveSemaphore(ATile semaphore)
    {
        ResetSemaphoreDragFlag();

        if (TryDestroyRail(semaphore as ARailTile))
        {
            m_WaitForEnter = true;
            ValidateSemaphores();

            OnSemaphoreRequested.Invoke();
        }
    }

    /// <summary>
    /// Only removable tiles are swapped, and the old data is pushed to undo first. Since the swap
    /// returns a new object, the tracked previous and current tiles are redirected to it.
    /// </summary>
    private ATile ReplaceTile(ATile target, ETileType type)
    {
        if (target != null && target.Data.IsRemovable)
        {
            m_LevelMgr.UndoMgr.PushTileData(target, true);

            bool isCurrent = (target == m_CurrTile);
            bool isPrev = (target == m_PrevTile);
            ATile newTile = m_LevelMgr.PlayerTileSwap(target, type);

            if (isCurrent)
                m_CurrTile = newTile;
            if (isPrev)
                m_PrevTile = newTile;

            return newTile;
        }
        return target;
    }

    private void HandleBuildModeToggleClicked()
    {
        m_InputMgr.TogglePlaceMode();
    }

    /// <summary>
    /// Keeps the toggle's shown state and the destroy overlay in step with the input manager's
    /// place mode.
    /// </summary>
    private void HandlePlaceModeUpdated(bool isPlace)
    {
        if (m_UI != null && m_UI.BottomLeftPanel.PlaceModeToggle != null)
        {
            m_UI.BottomLeftPanel.PlaceModeToggle.SetIsPlaceMode(isPlace, false);
        }

        m_UI.SetDestroyModeOverlayVisibility(!isPlace);
    }

    /// <summary>
    /// Shown only in pointer mode while a hold is tracking a tile.
    /// </summary>
    private void UpdateRailCountMarkerVisibility(bool force = false)
    {
        if (m_UI != null && m_UI.TouchRailCountMarker != null)
        {
            bool show = m_InputMgr.CurrentMode == EInputMode.Pointer && m_CurrTile != null;
            m_UI.TouchRailCountMarker.SetVisibility(show, force);
        }
    }

    private void HandleInputModeChanged(EInputMode mode)
    {
        UpdateRailCountMarkerVisibility();
    }

    private void HandleUndoOrClearPerformed()
    {
        m_LevelMgr.MarkPlayerInteractionFinished();
    }
    #endregion
}
