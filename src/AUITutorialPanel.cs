/*
 * Base for tutorial hints that show only while every enabled condition holds: the game flow state,
 * the input device, place mode, rail and semaphore counts, and checks of particular tiles on the
 * current level. Initialization binds each condition to its event and calls the handler once with
 * the current value. Each handler caches one validity flag, and UpdateVisibility ANDs all the
 * flags. While visible, Update loops a timer over m_Duration, fades the canvas group along
 * m_FadeCurve and lets the subclass move content through HandleAnimationUpdate, but only after a
 * 1.3 second startup delay.
 */
using LanreTec;

using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class AUITutorialPanel : AUIBehaviour
{
    [SerializeField]
    protected RectTransform m_AnimPivot = null;
    [SerializeField]
    protected CanvasGroup m_AnimGroup = null;

    [SerializeField]
    [Range(0.1f, 10.0f)]
    protected float m_Duration = 1.0f;
    /// <summary>
    /// The default curve fades in over the first tenth of each loop, holds full alpha, then fades
    /// out over the last tenth.
    /// </summary>
    [SerializeField]
    protected AnimationCurve m_FadeCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.1f, 1.0f), new Keyframe(0.9f, 1.0f), new Keyframe(1.0f, 0.0f));
    [SerializeField]
    [Range(0.0f, 1.0f)]
    protected float m_AnimationOffset;

    [Header("Visibility")]
    [SerializeField]
    protected ETutorialDisplayState m_ShowState;
    /// <summary>
    /// Each private m_Is...Valid flag caches one condition's result and is ANDed in
    /// UpdateVisibility; a handler whose check is switched off sets its flag true.
    /// </summary>
    private bool m_IsShowStateValid;

    [Space]
    [SerializeField]
    protected bool m_CheckCurrentDevice = false;
    [SerializeField, Conditional("m_CheckCurrentDevice")]
    protected bool m_ShowIfCurrentDevice;
    [SerializeField, Conditional("m_CheckCurrentDevice")]
    protected EInputDevice m_CurrentDeviceType = default;
    private bool m_IsCurrentDeviceValid;

    [Space]
    [SerializeField]
    protected bool m_CheckPlaceMode = false;
    [SerializeField, Conditional("m_CheckPlaceMode")]
    protected bool m_ShowIfPlaceMode = true;
    private bool m_IsPlaceModeValid;

    [Space]
    [SerializeField]
    protected bool m_CheckRailCount = false;
    [SerializeField, Conditional("m_CheckRailCount")]
    protected EComparison m_RailCountComparison;
    [SerializeField, Conditional("m_CheckRailCount")]
    protected int m_RailCountCheckValue = 0;
    private bool m_IsRailCountValid;

    [Space]
    [SerializeField]
    protected bool m_CheckSemaphoreCount = false;
    [SerializeField, Conditional("m_CheckSemaphoreCount")]
    protected EComparison m_SemaphoreCountComparision;
    [SerializeField, Conditional("m_CheckSemaphoreCount")]
    protected int m_SemaphoreCountCheckValue = 0;
    private bool m_IsSemCountValid;

    [Space]
    [SerializeField]
    protected bool m_CheckExistingPath = false;
    [SerializeField, Conditional("m_CheckExistingPath")]
    protected bool m_VisibilityIfPathPresent;
    /// <summary>
    /// Ordered cells of a path; each consecutive pair must hold rails whose open directions
    /// connect.
    /// </summary>
    [SerializeField, Conditional("m_CheckExistingPath")]
    protected List<Vector2Int> m_PathData;
    private bool m_IsPathValid;

    [Space]
    [SerializeField]
    protected bool m_CheckRailTiles = false;
    [SerializeField, Conditional("m_CheckRailTiles")]
    protected bool m_VisibilityOnRailCheck;
    [SerializeField, Conditional("m_CheckRailTiles")]
    protected ERailCheckType m_RailCheckType = ERailCheckType.NoRails;
    [SerializeField, Conditional("m_CheckRailTiles")]
    protected List<Vector2Int> m_RailCheckPositions;
    private bool m_IsRailCheckValid;

    [Space]
    [SerializeField]
    protected bool m_CheckTripleLeftTurn = false;
    [SerializeField, Conditional("m_CheckTripleLeftTurn")]
    protected bool m_VisibilityOnTripleLeftTurn = false;
    [SerializeField, Conditional("m_CheckTripleLeftTurn")]
    protected Vector2Int m_TripleLeftTurnPosition;
    private bool m_IsTripleLeftTurnValid;

    [Space]
    [SerializeField]
    protected bool m_CheckRailVariant = false;
    [SerializeField, Conditional("m_CheckRailVariant")]
    protected bool m_VisibilityOnVariantCheck = false;
    [SerializeField, Conditional("m_CheckRailVariant")]
    protected ERailVariant m_RailVariant;
    [SerializeField, Conditional("m_CheckRailVariant")]
    protected List<Vector2Int> m_RailVariantCheckPositions;
    private bool m_IsRailVariantCheckValid;

    public enum ERailCheckType
    {
        NoRails,
        AnyRails,
        AllRails,
        SemaphoreRail
    }

    protected float m_Timer;

    /// <summary>
    /// Position within the current loop from 0 to 1, also read by subclasses for their own motion.
    /// </summary>
    protected float m_Ratio;

    protected float m_DelayTimer;

    protected InputManager m_InputMgr;

    protected GameFlow m_Flow;

    protected LevelManager m_LevelMgr;

    protected CameraManager m_CameraMgr;

    protected GameUIManager m_UI;

    protected const float ANIM_STARTUP_DELAY = 1.3f;

    protected override void HandleInitialization()
    {
        base.HandleInitialization();

        m_InputMgr = AppManager.Instance.Input;

        var gameMgr = AppManager.Instance.Game;
        m_Flow = gameMgr.Flow;
        m_LevelMgr = gameMgr.LevelMgr;
        m_CameraMgr = gameMgr.CameraMgr;
        m_UI = gameMgr.UIMgr;

        // Each binding is followed by an immediate call with the current value, so the cached
        // flags match the present state without waiting for the first event.
        m_Binder.Bind<int>(m_Flow.FSM.OnHierarchyAboutToChange, HandleFlowHierarchyAboutToChange);
        HandleFlowHierarchyAboutToChange(m_Flow.FSM.CurrentStateId);

        m_Binder.Bind<EInputDevice>(m_InputMgr.OnDeviceChanged, HandleDeviceChanged);
        HandleDeviceChanged(m_InputMgr.CurrentDevice);

        m_Binder.Bind<bool>(m_InputMgr.OnPlaceModeUpdated, HandlePlaceModeChanged);
        HandlePlaceModeChanged(m_InputMgr.IsPlaceMode);

        m_Binder.Bind<int>(m_LevelMgr.CurrentLevel.OnRailCountUpdated, HandleRailCountUpdated);
        HandleRailCountUpdated(m_LevelMgr.CurrentLevel.RailCount);

        m_Binder.Bind<int>(m_LevelMgr.CurrentLevel.OnSemaphoreCountUpdated, HandleSemaphoreCountUpdated);
        HandleSemaphoreCountUpdated(m_LevelMgr.CurrentLevel.SemaphoreCount);

        // The four tile-based checks share this one event, so they are always recomputed together.
        m_Binder.Bind(m_LevelMgr.OnPlayerInteractionFinished, HandleLevelPlayerInteractionFinished);
        HandleLevelPlayerInteractionFinished();

        m_DelayTimer = 0.0f;
        // Alpha starts at zero, and Update leaves the group untouched until the startup delay has
        // passed, so nothing shows before then.
        m_AnimGroup.alpha = 0.0f;
    }

    protected override void HandleShow()
    {
        base.HandleShow();

        // Restarts the loop at the configured offset every time the panel is shown.
        m_Timer = m_AnimationOffset * m_Duration;
    }

    protected override void Update()
    {
        base.Update();

        if (m_DelayTimer < ANIM_STARTUP_DELAY)
        {
            m_DelayTimer += Time.deltaTime;
            return;
        }

        if (IsVisible)
        {
            UpdateAnimation();
        }
    }

    private void UpdateAnimation()
    {
        m_Timer += Time.deltaTime;
        // Wraps by subtracting one duration rather than resetting, which keeps the overshoot; e.g.
        // with a 1 s duration a timer of 1.05 becomes 0.05.
        if (m_Timer > m_Duration)
        {
            m_Timer -= m_Duration;
        }

        // Clamped because one subtraction cannot bring a frame longer than a whole duration back
        // into range.
        m_Ratio = Mathf.Clamp01(m_Timer / m_Duration);

        if (m_AnimGroup != null)
        {
            m_AnimGroup.alpha = m_FadeCurve.Evaluate(m_Ratio);
        }

        HandleAnimationUpdate();
    }

    protected abstract void HandleAnimationUpdate();

    /// <summary>
    /// Grows as the camera zooms in: an orthographic size of 5 gives 1, size 10 gives 0.5 and size
    /// 2.5 gives 2.
    /// </summary>
    protected float GetCameraScaleRatio()
    {
        float orthographicSize = m_CameraMgr.MainCamera.orthographicSize;
        return 5.0f / orthographicSize;
    }

    public virtual bool HideBehindUI
    {
        get { return true; }
    }

    private void HandleFlowHierarchyAboutToChange(int newStateID)
    {
        EStateID newID = (EStateID)newStateID;
        m_IsShowStateValid = HasDisplayState(newID);

        UpdateVisibility();
    }

    private void HandleDeviceChanged(EInputDevice device)
    {
        // Passes when "device matches" equals m_ShowIfCurrentDevice; e.g. with
        // m_ShowIfCurrentDevice false, switching to m_CurrentDeviceType makes the flag false and
        // any other device makes it true.
        m_IsCurrentDeviceValid = !m_CheckCurrentDevice || (device == m_CurrentDeviceType) == m_ShowIfCurrentDevice;

        // Visibility is recomputed only when this check is enabled, because otherwise the flag is
        // fixed at true and cannot change the result.
        if (m_CheckCurrentDevice)
        {
            UpdateVisibility();
        }
    }

    private void HandlePlaceModeChanged(bool isPlace)
    {
        m_IsPlaceModeValid = !m_CheckPlaceMode || (isPlace == m_ShowIfPlaceMode);

        if (m_CheckPlaceMode)
        {
            UpdateVisibility();
        }
    }

    private void HandleRailCountUpdated(int count)
    {
        // The comparison result is used directly, with no show-or-hide inversion flag like the
        // device and tile checks have.
        m_IsRailCountValid = !m_CheckRailCount || ComparisonHelper.Compare(m_RailCountComparison, count, m_RailCountCheckValue);

        if (m_CheckRailCount)
        {
            UpdateVisibility();
        }
    }

    private void HandleSemaphoreCountUpdated(int count)
    {
        m_IsSemCountValid = !m_CheckSemaphoreCount || ComparisonHelper.Compare(m_SemaphoreCountComparision, count, m_SemaphoreCountCheckValue);

        if (m_CheckSemaphoreCount)
        {
            UpdateVisibility();
        }
    }

    private void HandleLevelPlayerInteractionFinished()
    {
        // Each tile check passes when its validation result equals its visibility setting, so one
        // test can either show or hide the hint; e.g. m_VisibilityIfPathPresent false shows the
        // hint only until the path exists.
        m_IsPathValid = !m_CheckExistingPath || ValidateExistingPath() == m_VisibilityIfPathPresent;

        m_IsRailCheckValid = !m_CheckRailTiles || ValidateRails() == m_VisibilityOnRailCheck;

        m_IsTripleLeftTurnValid = !m_CheckTripleLeftTurn || ValidateTripleLeftTurn() == m_VisibilityOnTripleLeftTurn;

        m_IsRailVariantCheckValid = !m_CheckRailVariant || ValidateRailVariant() == m_VisibilityOnVariantCheck;

        if (m_CheckExistingPath || m_CheckRailTiles || m_CheckTripleLeftTurn || m_CheckRailVariant)
        {
            UpdateVisibility();
        }
    }

    private bool ValidateExistingPath()
    {
        // A path of fewer than two cells has no pair to connect, so it counts as absent.
        if (m_PathData.Count < 2)
        {
            // nothing to check
            return false;
        }

        // Walks consecutive pairs; e.g. cells A, B, C check A to B and then B to C, and any
        // non-rail cell or unconnected pair ends the walk with false.
        for (int i = 0; i < m_PathData.Count - 1; i++)
        {
            Vector2Int first = m_PathData[i];
            Vector2Int second = m_PathData[i + 1];

            ARailTile firstRail = m_LevelMgr.CurrentLevel.GetTile(first) as ARailTile;
            ARailTile secondRail = m_LevelMgr.CurrentLevel.GetTile(second) as ARailTile;

            if (firstRail == null || secondRail == null)
            {
                return false;
            }

            if (!firstRail.CheckOpenDirections(secondRail))
            {
                return false;
            }
        }

        return true;
    }

    private bool ValidateRails()
    {
        // Counts how many listed cells hold any rail tile and notes whether any holds a semaphore;
        // the check type then decides the result from those.
        int aliveRailsCount = 0;
        bool isSemaphoreFound = false;

        ARailTile rail = m_LevelMgr.CurrentLevel.GetTile(m_RailCheckPositions[0]) as ARailTile;

        for (int i = 0; i < m_RailCheckPositions.Count; i++)
        {
            Vector2Int pos = m_RailCheckPositions[i];
            rail = m_LevelMgr.CurrentLevel.GetTile(pos) as ARailTile;

            if (rail != null)
            {
                aliveRailsCount++;
                isSemaphoreFound |= rail as SemaphoreTile != null;
            }
        }

        switch (m_RailCheckType)
        {
            case ERailCheckType.NoRails:
                return aliveRailsCount == 0;
            case ERailCheckType.AnyRails:
                return aliveRailsCount > 0;
            case ERailCheckType.AllRails:
                return aliveRailsCount == m_RailCheckPositions.Count;
            case ERailCheckType.SemaphoreRail:
                return isSemaphoreFound;
        }

        return true;
    }

    private bool ValidateTripleLeftTurn()
    {
        // A rail at the position reports its own TripleLeftTurn value; an empty or non-rail cell
        // counts as true.
        ARailTile rail = m_LevelMgr.CurrentLevel.GetTile(m_TripleLeftTurnPosition) as ARailTile;
        if (rail != null)
        {
            return rail.TripleLeftTurn;
        }

        return true;
    }

    private bool ValidateRailVariant()
    {
        // Every listed cell must hold a rail of exactly m_RailVariant; the first miss returns
        // false, and an empty list returns true.
        for (int i = 0; i < m_RailVariantCheckPositions.Count; ++i)
        {
            Vector2Int pos = m_RailVariantCheckPositions[i];
            ARailTile rail = m_LevelMgr.CurrentLevel.GetTile(pos) as ARailTile;
            if (rail == null || rail.RailVariant != m_RailVariant)
            {
                return false;
            }
        }

        return true;
    }

    public void UpdateVisibility( bool force = false )
    {
        // The hint is visible only when all nine cached flags hold; SetVisibility runs only when
        // that result differs from IsVisible, or when force is true.
        bool isVisible = m_IsShowStateValid &&
            m_IsRailCountValid &&
            m_IsPathValid &&
            m_IsRailCheckValid &&
            m_IsPlaceModeValid &&
            m_IsTripleLeftTurnValid &&
            m_IsCurrentDeviceValid &&
            m_IsRailVariantCheckValid &&
            m_IsSemCountValid;

        if (force || isVisible != IsVisible)
        {
            SetVisibility( isVisible, force, true );
        }
    }

    private bool HasDisplayState( EStateID id )
    {
        // Any flow state other than the two build states hides the hint, whatever m_ShowState
        // holds.
        switch (id)
        {
            case EStateID.LevelPlayBuildRail: return m_ShowState.HasFlag( ETutorialDisplayState.BuildRail );
            case EStateID.LevelPlayBuildSemaphore: return m_ShowState.HasFlag( ETutorialDisplayState.BuildSemaphore );
            default: return false;
        }
    }
}
