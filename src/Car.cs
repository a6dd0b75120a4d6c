/*
 * A train car on the grid, driven tick by tick by the ActionManager. The car holds one action at a
 * time and alternates between the two halves of a ride: an exit, asked of its current tile, that
 * carries it from the tile's center to the edge, and an enter, asked of its target tile, that
 * carries it from the edge to the next tile's center, where it takes its new direction and tile.
 * Before a closed barrier the car waits at the center, and waits at the edge when the barrier
 * closed while it was leaving. Around the tile actions the car keeps its own rules: it docks
 * behind its locomotive (or behind a car already there) in number order, picks the crash action
 * that fits the way it met the obstacle, rides out behind the locomotive when the level is won,
 * and tilts on starts, stops and corners by its CarAnimationData.
 */
using System.Collections.Generic;
using LanreTec;
using TMPro;
using UnityEngine;

public class Car : CachedMonoBehaviour
{
    [SerializeField] private CarAnimationData m_CarAnimationData;

    [SerializeField] private Transform m_AnimationParent;
    [SerializeField] private Transform m_FrontRotationPoint;
    [SerializeField] private Transform m_LeftRotationPoint;
    [SerializeField] private Transform m_RightRotationPoint;

    [SerializeField] private ParticleSystem m_SmokeCrashParticles;
    [SerializeField] private List<ArrowAnimation> m_ArrowAnimations = new List<ArrowAnimation>();
    [SerializeField] private List<MeshRenderer> m_Renderers = new List<MeshRenderer>();
    [SerializeField] private TMP_Text m_IDLabel;

    private Level m_Level;

    /// <summary>
    /// True once an exit has carried the car to the edge of its tile, so its next move is the
    /// enter into its target tile; false while the car stands at (or rides to) a tile's center.
    /// </summary>
    private bool m_AtEdge;
    /// <summary>
    /// The last finished action whose end was applied to m_AtEdge, so it is applied once.
    /// </summary>
    private AAction m_SyncedAction;
    /// <summary>
    /// Set when an enter has finished and the tile's arrival effects are still to run.
    /// </summary>
    private bool m_HasArrived;
    private ACarMoveAction m_LastMoveAction;

    /// <summary>
    /// The locomotive this car tried to connect to and was taken into the car list of.
    /// </summary>
    private LocomotiveTile m_Locomotive;
    private readonly List<Car> m_CrashPartners = new List<Car>();

    private bool m_FrontRotationAnimation;
    private bool m_SideRotationAnimation;
    private float m_FrontTilt;
    private float m_SideTilt;
    private bool m_SideTiltLeft;

    //---------------------------------------------------------------------------------
    public CarData Data { get; private set; }
    public ARailTile CurrentTile { get; private set; }
    public ARailTile TargetTile { get; set; }
    public Vector2Int LogicDirection { get; private set; }
    public Vector3 WorldDirection { get { return DirHelper.LogicToWorld(LogicDirection); } }
    public AAction CurrentAction { get; private set; }
    public Vector2 LastActionPosition { get; private set; }

    public bool IsWaiting { get; private set; }
    public bool IsStarting { get; private set; }
    public bool IsStationed { get; private set; }
    public bool IsDocked { get; private set; }
    public bool IsCrashed { get; private set; }
    public bool IsPermanentlyStopped { get; private set; }
    public bool IsLeavingLevel { get; private set; }
    public bool WrongOrder { get; private set; }

    /// <summary>
    /// Numbered cars belong behind a locomotive; the X car (a negative id) does not.
    /// </summary>
    public bool IsConnectable { get { return Data.CarID >= 0; } }
    public bool CanMove { get { return !IsCrashed && !IsPermanentlyStopped && !IsDocked && !IsWaiting; } }

    public CarAnimationData CarAnimationData { get { return m_CarAnimationData; } }
    public Transform AnimationParent { get { return m_AnimationParent; } }
    public Transform FrontRotationPoint { get { return m_FrontRotationPoint; } }
    public Transform LeftRotationPoint { get { return m_LeftRotationPoint; } }
    public Transform RightRotationPoint { get { return m_RightRotationPoint; } }

    // INITIALIZATION /////////////////////////////////////////////////////////////////

    public void Initialize(CarData data, Level level, WorldPalette palette = null)
    {
        Data = data;
        m_Level = level;
        gameObject.name = "Car_" + data.CarID + "_" + data.LocomotiveID;

        SetMaterials(palette);
        UpdateIDLabel();
        ResetCar(true);
    }

    public void Uninitialize()
    {
        ReleaseTiles();
        CurrentAction = null;
        DisableArrowAnimations();

        if (m_SmokeCrashParticles != null)
        {
            m_SmokeCrashParticles.Stop();
        }
    }

    /// <summary>
    /// Puts the car back on its start tile, facing its start direction, with every run state
    /// cleared.
    /// </summary>
    public void ResetCar(bool initial)
    {
        if (!initial)
        {
            ReleaseTiles();
        }

        CurrentAction = null;
        TargetTile = null;
        m_LastMoveAction = null;
        m_SyncedAction = null;
        m_HasArrived = false;
        m_AtEdge = false;
        m_Locomotive = null;
        m_CrashPartners.Clear();

        IsWaiting = false;
        IsStarting = true;
        IsStationed = false;
        IsDocked = false;
        IsCrashed = false;
        IsPermanentlyStopped = false;
        IsLeavingLevel = false;
        WrongOrder = false;

        Vector2Int start = Data.InitialPosition;
        Transform.localPosition = DirHelper.LogicToWorld(start);
        SetLogicDirection(DirHelper.GetLogicDirectionFromRotation(Data.InitialRotation), true);
        SetTile(m_Level.GetTile(start) as ARailTile, true);
        LastActionPosition = start;

        m_FrontRotationAnimation = false;
        m_SideRotationAnimation = false;
        m_FrontTilt = 0f;
        m_SideTilt = 0f;
        if (m_AnimationParent != null)
        {
            m_AnimationParent.localScale = Vector3.one;
        }
        ApplyTilt();

        if (m_SmokeCrashParticles != null)
        {
            m_SmokeCrashParticles.Stop();
            m_SmokeCrashParticles.Clear();
        }
    }

    private void ReleaseTiles()
    {
        if (CurrentTile != null)
        {
            CurrentTile.NullCurrentCar(this);
        }
        if (TargetTile != null)
        {
            TargetTile.NullTargetCar(this);
        }
    }

    private void SetMaterials(WorldPalette palette)
    {
        if (palette == null)
        {
            return;
        }

        Palette_ColorChannels channels = (Data.LocomotiveID == 0) ? palette.CarChannels : palette.CarChannels2;
        for (int i = 0; i < m_Renderers.Count; i++)
        {
            if (m_Renderers[i] != null)
            {
                Material mat = new Material(m_Renderers[i].sharedMaterial);
                channels.SetMaterialData(mat);
                m_Renderers[i].material = mat;
            }
        }
    }

    private void UpdateIDLabel()
    {
        if (m_IDLabel == null)
        {
            return;
        }

        // Same numbering as the station signs: 1, 2, 3 behind the first locomotive, I, II, III
        // behind the second, X for the car that belongs to no locomotive.
        if (Data.CarID < 0)
        {
            m_IDLabel.text = "X";
        }
        else if (Data.LocomotiveID != 0 && Data.CarID < 3)
        {
            m_IDLabel.text = new string('I', Data.CarID + 1);
        }
        else
        {
            m_IDLabel.text = (Data.CarID + 1).ToString();
        }
    }

    // FRAME HOOKS ////////////////////////////////////////////////////////////////////

    public void HandleFixedUpdate()
    {
        if (CurrentAction != null)
        {
            CurrentAction.FixedUpdate();
        }
    }

    public void HandleUpdate()
    {
        if (CurrentAction != null)
        {
            CurrentAction.Update();
        }
    }

    // TICK STEPS /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Runs once per tick after every car's action has finished or advanced: a car that has just
    /// entered a tile tells the tile (its OnCarFullyEntered and its special action) and crashes
    /// when a barrier closed on it while it was entering.
    /// </summary>
    public void HandleSpecialActions()
    {
        SyncFinishedAction();

        if (!m_HasArrived)
        {
            return;
        }
        m_HasArrived = false;

        if (IsCrashed || CurrentTile == null)
        {
            return;
        }

        CurrentTile.AssignCurrentCar(this);

        if (IsClosedBarrier(CurrentTile))
        {
            HandleCrash();
            return;
        }

        if (CurrentTile.Type == ETileType.PressurePlateRail)
        {
            AppManager.Instance.Audio.PlayButtonRailPassSFX();
        }

        CurrentTile.HandleSpecialActions();
    }

    /// <summary>
    /// The grid position where the last finished move left the car: a tile position, or half a
    /// tile further along its direction when it stands at the tile's edge.
    /// </summary>
    public void UpdateLastActionPosition()
    {
        SyncFinishedAction();

        if (CurrentTile == null)
        {
            return;
        }

        Vector2 position = CurrentTile.Position;
        if (m_AtEdge)
        {
            position += (Vector2)LogicDirection * 0.5f;
        }
        LastActionPosition = position;
    }

    /// <summary>
    /// A car standing on a locomotive tile, or right behind a car that went to a locomotive,
    /// tries to connect; the locomotive decides whether it came in order. A refused car that the
    /// locomotive still took into its list came in the wrong order and stays undocked, so it
    /// crashes; a connected X car crashes too.
    /// </summary>
    public void CheckDocking()
    {
        SyncFinishedAction();

        if (IsDocked || IsCrashed || WrongOrder || IsLeavingLevel || CurrentTile == null || !IsAtTileCenter())
        {
            return;
        }

        LocomotiveTile locomotive = CurrentTile as LocomotiveTile;
        if (locomotive == null)
        {
            ARailTile next = GetNextTile();
            Car front = (next != null) ? next.CurrentCar : null;
            if (front == null || front == this || front.m_Locomotive == null || front.LogicDirection != LogicDirection)
            {
                return;
            }
            locomotive = front.m_Locomotive;
        }

        bool connected = locomotive.TryConnectCar(this);
        if (locomotive.CarList.Contains(this))
        {
            m_Locomotive = locomotive;
        }

        if (connected)
        {
            IsDocked = true;
            IsPermanentlyStopped = true;
            TargetTile = null;

            if (IsConnectable)
            {
                locomotive.IncrementConnectedCars();
                AppManager.Instance.Audio.PlayLocomotiveConnectCorrectSFX();
            }
            else
            {
                AppManager.Instance.Audio.PlayLocomotiveConnectWrongSFX();
                HandleCrash();
            }
        }
        else if (m_Locomotive != null)
        {
            WrongOrder = true;
            AppManager.Instance.Audio.PlayLocomotiveConnectWrongSFX();
        }
    }

    /// <summary>
    /// Gives the car its next action once the current one is done: the enter into the target
    /// tile when it stands at an edge, otherwise the exit from its tile, or a wait before a
    /// closed barrier. Crashed, docked and stopped cars get none; in the level's finish
    /// animation only cars riding out behind their locomotive keep their action.
    /// </summary>
    public void UpdateCurrentAction(bool finishAnimation)
    {
        SyncFinishedAction();

        if (CurrentAction != null && !CurrentAction.IsFinished)
        {
            return;
        }

        if (IsCrashed || IsPermanentlyStopped || IsDocked || IsLeavingLevel || finishAnimation || CurrentTile == null)
        {
            CurrentAction = null;
            return;
        }

        AAction action;
        if (m_AtEdge)
        {
            action = (TargetTile != null) ? TargetTile.HandleCarAction(this, false) : null;
        }
        else
        {
            action = GetExitAction();
        }

        SetCurrentAction(action);
    }

    private AAction GetExitAction()
    {
        ARailTile next = GetNextTile();
        if (next == null)
        {
            return null;
        }

        // Passengers board before anything else; otherwise a closed barrier ahead holds the car
        // at this tile's center.
        StationTile station = CurrentTile as StationTile;
        bool boarding = station != null && station.IsWaiting(this);
        if (!boarding && IsClosedBarrier(next))
        {
            return new CarWaitAction(this);
        }

        return CurrentTile.HandleCarAction(this, true);
    }

    private void SetCurrentAction(AAction action)
    {
        CurrentAction = action;

        ACarMoveAction move = action as ACarMoveAction;
        if (move != null)
        {
            m_LastMoveAction = move;
        }
        if (action is CarMoveEnterAction)
        {
            SetSideRotationAnimation(true);
        }
    }

    /// <summary>
    /// Applies the end of a finished move: an exit leaves the car at the edge, an enter at the new
    /// tile's center (to be announced to the tile), and a stop leaves it about to start again.
    /// </summary>
    private void SyncFinishedAction()
    {
        AAction action = CurrentAction;
        if (action == null || !action.IsFinished || action == m_SyncedAction)
        {
            return;
        }
        m_SyncedAction = action;

        if (action is CarMoveExitAction)
        {
            m_AtEdge = true;
        }
        else if (action is CarMoveEnterAction)
        {
            m_AtEdge = false;
            m_HasArrived = true;

            if (action is CarStopMoveAction)
            {
                SetIsStarting(true);
            }
        }
    }

    private bool IsAtTileCenter()
    {
        return !m_AtEdge && (CurrentAction == null || CurrentAction.IsFinished || CurrentAction is CarWaitAction);
    }

    private bool IsStandingStill()
    {
        if (IsCrashed || IsDocked || IsWaiting || IsStationed || CurrentAction == null || CurrentAction is CarWaitAction)
        {
            return true;
        }
        return CurrentAction.IsFinished && CurrentAction is CarStopMoveAction;
    }

    // NEXT TILES /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The tile the car is heading for: the connection of its tile in its direction.
    /// </summary>
    public ARailTile GetNextTile()
    {
        if (CurrentTile == null)
        {
            return null;
        }
        return CurrentTile.GetConnectionInDirection(LogicDirection);
    }

    /// <summary>
    /// The tile the car will head for once it has passed its target: through a tunnel it comes
    /// out of the paired tunnel, elsewhere the target's rail turns it.
    /// </summary>
    public ATile GetNextTileAfterTarget()
    {
        ARailTile target = TargetTile;
        if (target == null || target == CurrentTile)
        {
            target = GetNextTile();
        }
        if (target == null)
        {
            return null;
        }

        TunnelTile tunnel = target as TunnelTile;
        if (tunnel != null)
        {
            if (tunnel.Pair == null)
            {
                return null;
            }
            return tunnel.Pair.GetConnectionInDirection(tunnel.Pair.GetLogicDirection());
        }

        Vector2Int direction = target.GetNewCarDirection(LogicDirection);
        return target.GetConnectionInDirection(direction);
    }

    /// <summary>
    /// True when the car's next ride is open: it can move and the tile it heads for exists and
    /// is not a closed barrier.
    /// </summary>
    public bool WillRide()
    {
        if (IsCrashed || IsPermanentlyStopped || IsDocked)
        {
            return false;
        }

        ARailTile next = GetNextTile();
        return next != null && !IsClosedBarrier(next);
    }

    /// <summary>
    /// True when the ride after the next one is open too.
    /// </summary>
    public bool WillRideAfterNext()
    {
        if (!WillRide())
        {
            return false;
        }

        ARailTile afterNext = GetNextTileAfterTarget() as ARailTile;
        return afterNext != null && !IsClosedBarrier(afterNext);
    }

    /// <summary>
    /// True when the car stops at a station it serves: the one it stands on or the one it heads
    /// for still has passengers for it.
    /// </summary>
    public bool WillBeStationed()
    {
        if (IsCrashed || IsDocked)
        {
            return false;
        }

        StationTile current = CurrentTile as StationTile;
        if (current != null && !m_AtEdge && current.IsWaiting(this))
        {
            return true;
        }

        StationTile next = GetNextTile() as StationTile;
        return next != null && next.IsWaiting(this);
    }

    private static bool IsClosedBarrier(ARailTile tile)
    {
        ABarrierTile barrier = tile as ABarrierTile;
        return barrier != null && !barrier.IsOpen;
    }

    // CRASH //////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Stops the car for good with the crash that fits: a standing car that is hit gets a small
    /// bump, a car hit from the side a side crash, a car that had not set off yet a start crash,
    /// and a riding car a bump (frontal against a car, against an obstacle otherwise; a barrier
    /// that closed on the car swings onto it). Each pair of cars crashes once.
    /// </summary>
    public void HandleCrash(bool withCar = false, Car other = null)
    {
        if (withCar && other != null)
        {
            if (m_CrashPartners.Contains(other))
            {
                return;
            }
            m_CrashPartners.Add(other);
        }
        else if (IsCrashed)
        {
            return;
        }

        bool standingStill = IsStandingStill();
        bool crashRunning = IsCrashed && CurrentAction is ACarCrashAction && !CurrentAction.IsFinished;

        IsCrashed = true;
        IsPermanentlyStopped = true;

        if (crashRunning || CurrentTile == null)
        {
            return;
        }

        ACarCrashAction crash;
        if (withCar && other != null)
        {
            AppManager.Instance.Audio.PlayCarCrashSFX(Data.CarID);

            float dot = Vector2.Dot(LogicDirection, other.LogicDirection);
            Vector2 toOther = other.LastActionPosition - LastActionPosition;
            bool hitFromBehind = dot > 0f && Vector2.Dot(toOther, LogicDirection) < 0f;

            if (standingStill || hitFromBehind)
            {
                crash = new CarSmallBumpCrashAction(this, CurrentTile, other);
            }
            else if (dot == 0f)
            {
                crash = new CarSideCrashAction(this, CurrentTile, other);
            }
            else
            {
                crash = new CarBumpCrashAction(this, CurrentTile, m_LastMoveAction, other);
            }
        }
        else if (IsStarting && standingStill && !IsDocked)
        {
            AppManager.Instance.Audio.PlayCarDerailSFX(Data.CarID);
            crash = new CarStartCrashAction(this, CurrentTile);
        }
        else
        {
            ABarrierTile barrier = CurrentTile as ABarrierTile;
            if (barrier != null && !barrier.IsOpen)
            {
                AppManager.Instance.Audio.PlayBarrierFailCloseSFX();
                ActionManager.QueueTileAction(new BarrierCrashAnimationAction(barrier, barrier.VerticalPartParent, true));
            }
            else
            {
                AppManager.Instance.Audio.PlayCarDerailSFX(Data.CarID);
            }
            crash = new CarBumpCrashAction(this, CurrentTile, m_LastMoveAction, null);
        }

        CurrentAction = crash;
    }

    public void StartSmokeCrashParticles()
    {
        if (m_SmokeCrashParticles != null)
        {
            m_SmokeCrashParticles.Play();
        }
    }

    // LEVEL FLOW /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// A docked car rides out behind its locomotive, after the same tick delay as the
    /// locomotive's own animation.
    /// </summary>
    public void SetLevelFinishAction(int tickDelay)
    {
        if (!IsDocked || IsCrashed)
        {
            return;
        }

        IsLeavingLevel = true;
        SetIsStarting(true);

        CarMoveWithLocomotive action = new CarMoveWithLocomotive(this, CurrentTile);
        action.SetTickDelay(tickDelay);
        SetCurrentAction(action);
    }

    /// <summary>
    /// The run was cancelled: a crash still playing is played to its end pose with its smoke, and
    /// a car that did not crash drops its tilts.
    /// </summary>
    public void CarEffectOnCancelState()
    {
        if (CurrentAction is ACarCrashAction && !CurrentAction.IsFinished)
        {
            CurrentAction.TryFinish(true);
        }
        else if (IsCrashed)
        {
            StartSmokeCrashParticles();
        }
        else
        {
            SetFrontRotationAnimation(false);
            SetSideRotationAnimation(false);
        }
    }

    // ARROWS /////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Shows the direction arrows while the player builds, when the cell the car faces is part of
    /// the level.
    /// </summary>
    public void TryEnableArrowAnimations(Level level)
    {
        bool show = level != null && level.GetTile(Data.InitialPosition + LogicDirection) != null;
        SetArrowsActive(show);
    }

    public void DisableArrowAnimations()
    {
        SetArrowsActive(false);
    }

    private void SetArrowsActive(bool active)
    {
        for (int i = 0; i < m_ArrowAnimations.Count; i++)
        {
            if (m_ArrowAnimations[i] != null)
            {
                m_ArrowAnimations[i].gameObject.SetActive(active);
            }
        }
    }

    // SETTERS ////////////////////////////////////////////////////////////////////////

    public void SetIsWaiting(bool set) { IsWaiting = set; }
    public void SetIsStarting(bool set) { IsStarting = set; }
    public void SetIsStationed(bool set) { IsStationed = set; }

    /// <summary>
    /// Sets the direction of travel; with set, the car is also turned to face it.
    /// </summary>
    public void SetLogicDirection(Vector2Int dir, bool set)
    {
        LogicDirection = dir;

        if (set && dir != Vector2Int.zero)
        {
            Transform.rotation = Quaternion.Euler(Vector3.up * -90f * DirHelper.GetRotationFromLogicDirection(dir));
        }
    }

    /// <summary>
    /// Moves the car onto a tile; with set, the car is also placed at the tile's center. The tile
    /// hears of the car without its entered event, which HandleSpecialActions sends once every car
    /// has settled in the tick.
    /// </summary>
    public void SetTile(ARailTile tile, bool set)
    {
        if (CurrentTile != null && CurrentTile != tile)
        {
            CurrentTile.NullCurrentCar(this);
        }

        CurrentTile = tile;

        if (tile != null)
        {
            tile.AssignCurrentCar(this, false);

            if (set)
            {
                Transform.position = tile.Transform.position;
            }
        }
    }

    // TILTS //////////////////////////////////////////////////////////////////////////

    public void SetFrontRotationAnimation(bool set)
    {
        m_FrontRotationAnimation = set;
        if (!set)
        {
            m_FrontTilt = 0f;
            ApplyTilt();
        }
    }

    public void SetSideRotationAnimation(bool set)
    {
        m_SideRotationAnimation = set;
        if (!set)
        {
            m_SideTilt = 0f;
            ApplyTilt();
        }
    }

    /// <summary>
    /// Pitches the car while it starts (nose up by StartTiltCurve) or stops (nose down by
    /// StopTiltCurve); the curves give degrees.
    /// </summary>
    public void HandleFrontRotationInAction(float progress, bool starting)
    {
        if (!m_FrontRotationAnimation || m_CarAnimationData == null)
        {
            return;
        }

        AnimationCurve curve = starting ? m_CarAnimationData.StartTiltCurve : m_CarAnimationData.StopTiltCurve;
        if (curve == null)
        {
            return;
        }

        m_FrontTilt = curve.Evaluate(progress) * (starting ? 1f : -1f);
        ApplyTilt();
    }

    /// <summary>
    /// Rolls the car outwards while it turns from one direction to another, by SideCrashTiltCurve2
    /// times SideCrashTiltAngle2, on the same sides as a side crash.
    /// </summary>
    public void HandleSideRotationInAction(float progress, Vector2Int from, Vector2Int to)
    {
        if (!m_SideRotationAnimation || m_CarAnimationData == null || m_CarAnimationData.SideCrashTiltCurve2 == null)
        {
            return;
        }
        if (from == to || to == Vector2Int.zero)
        {
            return;
        }

        bool left = Vector3.Cross(new Vector3(from.x, 0, from.y), new Vector3(to.x, 0, to.y)).y > 0;
        float sign = left ? 1f : -1f;

        m_SideTiltLeft = left;
        m_SideTilt = m_CarAnimationData.SideCrashTiltCurve2.Evaluate(progress) * m_CarAnimationData.SideCrashTiltAngle2 * sign;
        ApplyTilt();
    }

    /// <summary>
    /// Sets the tilt of the animation parent: from its rest pose it is turned by rot degrees
    /// about the car's local axis through the world point pos. Rot 0 puts it back at rest.
    /// </summary>
    public void Rotate(Vector3 pos, float rot, Vector3 axis)
    {
        if (m_AnimationParent == null)
        {
            return;
        }

        m_AnimationParent.localPosition = Vector3.zero;
        m_AnimationParent.localRotation = Quaternion.identity;
        RotateAnimationParent(pos, rot, axis);
    }

    private void ApplyTilt()
    {
        if (m_AnimationParent == null)
        {
            return;
        }

        m_AnimationParent.localPosition = Vector3.zero;
        m_AnimationParent.localRotation = Quaternion.identity;

        if (m_FrontTilt != 0f && m_FrontRotationPoint != null)
        {
            RotateAnimationParent(m_FrontRotationPoint.position, m_FrontTilt, new Vector3(0f, 0f, 1f));
        }

        Transform sidePoint = m_SideTiltLeft ? m_LeftRotationPoint : m_RightRotationPoint;
        if (m_SideTilt != 0f && sidePoint != null)
        {
            RotateAnimationParent(sidePoint.position, m_SideTilt, new Vector3(1f, 0f, 0f));
        }
    }

    private void RotateAnimationParent(Vector3 pivot, float angle, Vector3 localAxis)
    {
        Quaternion rotation = Quaternion.AngleAxis(angle, Transform.TransformDirection(localAxis));
        Vector3 position = m_AnimationParent.position;

        m_AnimationParent.rotation = rotation * m_AnimationParent.rotation;
        m_AnimationParent.position = pivot + rotation * (position - pivot);
    }
}
