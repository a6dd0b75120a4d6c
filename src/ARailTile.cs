/*
 * Represents a rail tile on the level grid. It keeps a list of adjacent rail tiles whose open
 * sides face its own, and derives those open sides from its variant (straight, corner or triple)
 * and its rotation. It also picks the side a car leaves by, and records which car occupies the
 * tile and which car is heading to it. Connection lists are rebuilt lazily: initialization,
 * rotation, removal and forced data only set IsConnectionListDirty on this tile and its
 * neighbours, and UpdateConnectionList later rebuilds the list and clears the flag.
 * TryUpgradeRailRotation reshapes a removable rail around a new neighbour by connection count,
 * while meshes, animations and arrows are handled by m_Base.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class ARailTile : ATile
{
    
    
    [SerializeField] protected RailBase m_Base;
    [SerializeField] protected List<ARailTile> m_Connections = new List<ARailTile>();
    [SerializeField] private ColorAccessibilityObject m_ColorAccessibilityObject;
    
    /// <summary>
    /// Raised by AssignCurrentCar when a car becomes the occupant and sendEvent is true.
    /// </summary>
    public readonly LanreTec.AEvent OnCarFullyEntered = new LanreTec.AEvent();

    /// <summary>
    /// In this class, the fraction of the way from the tile centre at which gizmo cubes are drawn.
    /// </summary>
    public const float CORNER_OFFSET = 0.25f;





    private const float GIZMO_CONNECTION_THICKNESS = 0.1f;
    private const float GIZMO_TRIPLELEFT_THICKNESS = 0.2f;


    public List<ARailTile> Connections { get { return m_Connections; } }
    public ColorAccessibilityObject ColorAccessibilityObject { get { return m_ColorAccessibilityObject; } }
    /// <summary>
    /// CurrentCar is the car occupying the tile; TargetCar is a car that has claimed the tile but
    /// not yet arrived. AssignCurrentCar clears TargetCar when a car arrives.
    /// </summary>
    public Car CurrentCar { get; private set; }
    public Car TargetCar { get; private set; }
    /// <summary>
    /// Set by SetOwnConnectionListDirty and cleared only at the end of UpdateConnectionList.
    /// </summary>
    public bool IsConnectionListDirty { get; private set; }
    

    /// <summary>
    /// The stored flag in Data survives resets. TripleLeftTurn below is the runtime value: it is
    /// copied from the stored flag at initialization and by SetInitialState, and written back only
    /// when SetTripleLeftTurn is called with setInitialValue.
    /// </summary>
    public bool InitialTripleLeftTurn { get { return Data.TripleLeftTurn; } protected set { Data.TripleLeftTurn = value; } }
    public bool TripleLeftTurn { get; protected set; }
    public ERailVariant RailVariant { get { return Data.RailVariant; } protected set { Data.RailVariant = value; } }
    public bool IsRemovable { get { return Data.IsRemovable; } protected set { Data.IsRemovable = value; } }

    // INITIALIZATION /////////////////////////////////////////////////////////////////

    protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null)
    {
        // The player flag is not forwarded to the base; the spawn animation for player tiles is
        // played below instead.
        base.HandleInitialization(palette, tileList, false);

        m_Base.Initialize(tileList);
        m_Base.SetRemovable(IsRemovable);
        m_Base.SetMaterials(palette);

        // Copies the stored turn flag into the runtime value without writing it back. The same
        // variant is then re-applied so that UpdateRailBase builds the mesh for it.
        SetTripleLeftTurn(InitialTripleLeftTurn, false);
        SetRailVariant(RailVariant);

        UpdatePairings(palette);
        // The triple-direction arrow appears only on removable tiles of plain Rail type.
        m_Base.SetTripleArrowActive(IsRemovable && Data.Type == ETileType.Rail);
        
        // Connections are not built here; the flag leaves the rebuild to a later
        // UpdateConnectionList call.
        SetOwnConnectionListDirty();

        if (playerTile)
            m_Base.SpawnAnimation();

        ActivateColorAccessibility();
    }

    protected override void HandleUninitialization(bool playerTile = false)
    {
        // Neighbours are flagged before teardown so their next rebuild looks up whatever tile then
        // sits at this position.
        MarkConnectedRailsDirty();

        if (playerTile)
            { m_Base.DestroyAnimation(); }

        base.HandleUninitialization(false);
    }

    protected override void HandleRotationSet()
    {
        base.HandleRotationSet();

        // Rotation changes this tile's open sides, so its own list and each connected neighbour's
        // list may now hold links that no longer face each other.
        SetSelfAndConnectedRailsDirty();
    }

    // ACTIONS ////////////////////////////////////////////////////////////////////////

    public virtual AAction HandleCarAction(Car car, bool exiting)
    {
        // An exiting car gets a start action if it is starting, otherwise an exit action. An
        // entering car checks the tile after its target: the cast gives null for anything but a
        // barrier, so only a closed barrier yields a stop action, and every other case enters.
        if (exiting)
        {
            if (car.IsStarting)
                return new CarStartMoveAction(car, this);
            else
                return new CarMoveExitAction(car, this);
        }
        else
        {
            ATile nextBarrierTile = car.GetNextTileAfterTarget();
                            
            if(nextBarrierTile as ABarrierTile && !(nextBarrierTile as ABarrierTile).IsOpen)
                return new CarStopMoveAction(car, this);

            return new CarMoveEnterAction(car, this);
        }
    }

    /// <summary>
    /// Default hooks: no double action and no special actions; subclasses override them.
    /// </summary>
    public virtual AAction HandleDoubleAction() { return null; }
    public virtual void HandleSpecialActions() { }

    // CAR ASSIGNING /////////////////////////////////////////////////////////////////

    public void NullCurrentCar(Car car) { if (CurrentCar == car) { CurrentCar = null; } }
    /// <summary>
    /// Like NullCurrentCar, this clears only when the given car is the recorded one, so a car
    /// releasing its claim cannot erase another car's claim.
    /// </summary>
    public void NullTargetCar(Car car) { if (TargetCar == car) { TargetCar = null; } }

    /// <summary>
    /// A null car is ignored and leaves both slots unchanged. Otherwise the car becomes the
    /// occupant, the target slot is cleared, and OnCarFullyEntered fires unless sendEvent is false.
    /// </summary>
    public void AssignCurrentCar(Car car, bool sendEvent = true)
    {
        if (car == null)
            return;

        // Mark as occupied by current car
        CurrentCar = car;
        TargetCar = null;


        // Trigger cars callback when setting a new current car
        if (car != null && sendEvent)
            OnCarFullyEntered.Invoke();
    }

    /// <summary>
    /// Ignores null; otherwise overwrites any existing target claim without checking it.
    /// </summary>
    public void AssignTargetCar(Car car)
    {
        if (car == null)
            return;

        TargetCar = car;
    }

    // CONNECTIONS & DIRECTIONS ////////////////////////////////////////////////////////////

    public virtual Vector2Int GetNewCarDirection(Vector2Int carForward)
    {
        // Converts the car's forward vector to the side it enters by, resolves the exit side with
        // GetNewCarDir, and converts the result back to a grid vector.
        ETileDir incomingDir = DirHelper.GetIncomingDirFromLogicDirection(carForward);
        ETileDir newCarDir = GetNewCarDir(incomingDir);
        return DirHelper.GetLogicDirectionFromDir(newCarDir);
    }

    public ETileDir GetNewCarDir(ETileDir fromDir)
    {
        ETileDir openDir = GetOpenDir();
        ETileDir newCarDir;

        if (RailVariant != ERailVariant.Triple)
        {
            // For straight and corner rails the open set holds the entry side and one other side,
            // so XOR removes the entry side and leaves the exit. For example, a straight rail open
            // Left|Right entered from Left gives Right.
            newCarDir = fromDir ^ openDir;
        }
        else
        {
            // Get Arrow direction
            ETileDir arrowDir = DirHelper.GetDirFromRotation(Rotation); // Fixed arrow dir
            // With GetTripleDir's open sides (the arrow, its clockwise side and its inverse), the
            // side opposite the entry is closed only when the car enters by the arrow's clockwise
            // side. The car then turns onto the inverse of the arrow when TripleLeftTurn is set,
            // and onto the arrow otherwise.
            ETileDir inverseFromDir = DirHelper.GetInverseDir(fromDir);


            // Does dir open?
            if (!openDir.HasFlag(inverseFromDir))
            {
                newCarDir = (TripleLeftTurn) ? DirHelper.GetInverseDir(arrowDir) : arrowDir;
            }
            else
            {
                // For a car entering along the arrow axis from the arrow side, a left turn takes
                // the clockwise side and otherwise goes straight to the inverse. From the inverse
                // side, a left turn goes straight through and otherwise takes the clockwise side.
                ETileDir alternativeDir = DirHelper.GetClockwiseDir(arrowDir);

                // Is incoming dir the arrow?
                if (fromDir == arrowDir)
                    newCarDir = (TripleLeftTurn) ? alternativeDir : inverseFromDir;
                else
                    newCarDir = (TripleLeftTurn) ? inverseFromDir : alternativeDir;
            }
        }


        return newCarDir;
    }


    /// <summary>
    /// Scans the connection list for the tile at Position + direction. Returns null when that
    /// neighbour is absent or not connected, even if a rail sits there.
    /// </summary>
    public ARailTile GetConnectionInDirection(Vector2Int direction)
    {
        foreach (var connection in m_Connections)
            if (Position + direction == connection.Position)
                return connection;

        return null;
    }

    public void UpdateConnectionList()
    {
        // Copied before clearing so earlier neighbours can be re-checked. Each one is fetched
        // again from the level, so a tile replaced at that position is checked instead. Re-adding
        // them first keeps them at the front of the list, which UpdateRailRotation reads by index.
        var oldConnections = new List<ARailTile>(m_Connections);
        m_Connections.Clear();

        // REMOVE OLD INVALID CONNECTIONS (Like when Rotating a rail for example)
        for (int i = 0; i < oldConnections.Count; i++)
            TryAddConnection(Level.GetTile(oldConnections[i].Position));

        // ADD NEW CONNECTIONS (Even if space is empty or tile is not a rail)
        TryAddConnection(Level.GetTile(X + 1, Y));
        // The four orthogonal neighbours are tried next. Ones already re-added are skipped by
        // HasConnection, so no tile is listed twice.
        TryAddConnection(Level.GetTile(X, Y - 1));
        TryAddConnection(Level.GetTile(X - 1, Y));
        TryAddConnection(Level.GetTile(X, Y + 1));


        // The subclass hook runs after the list is complete and before the dirty flag clears.
        HandleConnectionsUpdated();

        IsConnectionListDirty = false;
    }


    protected virtual void HandleConnectionsUpdated() { } // Hook
    /// <summary>
    /// Non-rail tiles and empty cells cast to null and are ignored.
    /// </summary>
    private void TryAddConnection(ATile target, bool updateConnection = true) { TryAddConnection(target as ARailTile, updateConnection); }
    /// <summary>
    /// Adds the target only if it is adjacent, not yet listed, and both tiles' open sides face each
    /// other. Whether or not that succeeds, the target is asked to add this tile back; passing
    /// false stops that reverse call from bouncing back again. Nothing is removed from the target's
    /// list here.
    /// </summary>
    private void TryAddConnection(ARailTile target, bool updateConnection = true)
    {
        if (target != null)
        {
            if (CanAddNeighbourConnection(target) && CheckOpenDirections(target))
            {
                m_Connections.Add(target);
            }

            if(updateConnection)
            target.TryAddConnection(this, false);
        }
    }

    // HELPERS

    public bool CanAddNeighbourConnection(ARailTile target)
    {
        return target != null && !HasConnection(target) && IsNextTo(target);
    }

    public bool HasConnection(ARailTile target)
    {
        return m_Connections.Contains(target);
    }

    public bool IsNextTo(ARailTile target)
    {
        // Vector2Int.magnitude is exactly 1 only for orthogonal neighbours: (1,0) gives 1, a
        // diagonal (1,1) gives about 1.414, and the same cell gives 0.
        return (Position - target.Position).magnitude == 1;
    }


    /// <summary>
    /// Both ends must agree: this tile must be open toward the target, and the target must be open
    /// on the opposite side. For example, a target to the Right must be open Left. Null targets and
    /// tiles with no direction between them fail.
    /// </summary>
    public bool CheckOpenDirections(ARailTile target)
    {
        if (target == null)
            return false;

        // GET DIRECTION TO
        ETileDir dirToTarget = DirHelper.GetDirToTarget(this, target);
        if (dirToTarget == ETileDir.None)
            return false;


        // GET THIS OPEN DIRECTIONS
        ETileDir openDir;
        ETileDir inOpenDir;

        openDir = GetOpenDir();
        inOpenDir = target.GetOpenDir();

        ETileDir inverseDirToTarget = DirHelper.GetInverseDir(dirToTarget);

        // CHECK

        if (openDir.HasFlag(dirToTarget) && inOpenDir.HasFlag(inverseDirToTarget))
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Any variant other than the three listed has no open side, so it connects to nothing.
    /// </summary>
    public ETileDir GetOpenDir()
    {
        if (RailVariant == ERailVariant.Straight)
        {
            return GetStraightDir();
        }
        else if (RailVariant == ERailVariant.Corner)
        {
            return GetCornerDir();
        }
        else if (RailVariant == ERailVariant.Triple)
        {
            return GetTripleDir();
        }
        return ETileDir.None;
    }

    /// <summary>
    /// A straight rail is open on its rotation side and the opposite side. The method is virtual so
    /// subclasses can open different sides.
    /// </summary>
    protected virtual ETileDir GetStraightDir()
    {
        ETileDir rotationalDir = DirHelper.GetDirFromRotation(Rotation);
        // need to return inverse dir from rotationalDir e.g right and left, up and down
        ETileDir inverseDir = DirHelper.GetInverseDir(rotationalDir);
        
        return rotationalDir | inverseDir;
    }

    /// <summary>
    /// A corner opens its rotation side and the side clockwise from it.
    /// </summary>
    private ETileDir GetCornerDir()
    {
        ETileDir rotationalDir = DirHelper.GetDirFromRotation(Rotation);
        ETileDir clockwiseDir = DirHelper.GetClockwiseDir(rotationalDir);

        return rotationalDir | clockwiseDir;
    }



    /// <summary>
    /// A triple opens three sides: its rotation side, the clockwise side and the opposite side; the
    /// fourth side stays closed.
    /// </summary>
    private ETileDir GetTripleDir()
    {
        ETileDir rotationalDir = DirHelper.GetDirFromRotation(Rotation);
        ETileDir clockwiseDir = DirHelper.GetClockwiseDir(rotationalDir);
        ETileDir inverseDir = DirHelper.GetInverseDir(rotationalDir);

        return rotationalDir | clockwiseDir | inverseDir;
    }

    /// <summary>
    /// Returns the pair of sides a car's path links. A corner always reports its two open sides
    /// whatever the entry, a triple reports the entry side plus the exit from GetNewCarDir, and
    /// other variants report None.
    /// </summary>
    public ETileDir GetCornerMovementDir(ETileDir fromDir)
    {
        switch (RailVariant)
        {
            case ERailVariant.Corner:
                return GetCornerDir();
            case ERailVariant.Triple:
                ETileDir carDir = GetNewCarDir(fromDir);
                return fromDir | carDir;
            default:
                return ETileDir.None;
        }
    }

    // PALETTE /////////////////////////////////////////////////////////////////////////

    public virtual void UpdatePairings(WorldPalette palette)
    {
        // Colours are looked up by the tile's group ID and type and handed to the subclass hook;
        // this class does nothing with them itself.
        Palette_ColorChannels colors = palette.GetColorChannelsFromInt(Data.GroupID, Data.Type);
        HandleUpdatePairings(colors);
    }

    protected virtual void HandleUpdatePairings(Palette_ColorChannels c){ }

    // ROTATION HELPERS ///////////////////////////////////////////////////////////////

    public void TryMatchStraightRotationToNeighbors()
    {
        // Horizontal alignment wins: if the left neighbour opens Right or the right neighbour
        // opens Left, the rail becomes horizontal. Otherwise the vertical pair is checked the same
        // way, and with no facing neighbour the rotation is left unchanged. Each && pair binds
        // tighter than ||, so every neighbour is null-checked before use.
        ARailTile left = Level.GetTile(X - 1, Y) as ARailTile;
        ARailTile right = Level.GetTile(X + 1, Y) as ARailTile;

        if (left != null && left.GetOpenDir().HasFlag(ETileDir.Right) ||
            right != null && right.GetOpenDir().HasFlag(ETileDir.Left))
        {
            SetRotation(ETileDir.Right);
        }
        else
        {
            ARailTile up = Level.GetTile(X, Y - 1) as ARailTile;
            ARailTile down = Level.GetTile(X, Y + 1) as ARailTile;
            if (up != null && up.GetOpenDir().HasFlag(ETileDir.Down) ||
                down != null && down.GetOpenDir().HasFlag(ETileDir.Up))
            {
                SetRotation(ETileDir.Up);
            }
        }
    }


    /// <summary>
    /// Tentatively appends the neighbour (adjacent and not yet listed, without checking open sides)
    /// and lets UpdateRailRotation reshape the rail around the enlarged list. On failure the
    /// neighbour is removed again, so the list is unchanged; on success the animation and hook run.
    /// This tile is not added to the neighbour's list here.
    /// </summary>
    public bool TryUpgradeRailRotation(ARailTile newConnection)
    {
        if (newConnection != null && CanAddNeighbourConnection(newConnection))
        {
            m_Connections.Add(newConnection);

            if (UpdateRailRotation())
            {
                m_Base.TypeChangeAnimation(new Vector3(0f, 2.3f, 0f));

                HandleConnectionsUpdated();
                return true;
            }
            else
                m_Connections.Remove(newConnection);
        }

        return false;
    }

    /// <summary>
    /// Only removable rails are reshaped, and the variant follows the connection count. One
    /// connection gives a straight facing it. Two give a straight when all three tiles share a row
    /// or column, and a corner otherwise. Three give a triple. Zero, more than four, or a null in a
    /// pair return false.
    /// </summary>
    public bool UpdateRailRotation()
    {
        if (IsRemovable)
        {
            switch (m_Connections.Count)
            {
                case 1:
                    return SetRotationStraight(m_Connections[0]);
                case 2:
                    var neighbour1 = m_Connections[0];
                    var neighbour2 = m_Connections[1];

                    if (neighbour1 != null && neighbour2 != null)
                    { 
                        if (this.X == neighbour1.X && neighbour1.X == neighbour2.X
                            || this.Y == neighbour1.Y && neighbour1.Y == neighbour2.Y) 
                            return SetRotationStraight(neighbour1); 
                        else 
                            return SetRotationCorner(neighbour1, neighbour2); 
                    }
                    break;
                case 3:
                    return SetRotationTriple();
                case 4:
                    // Only neighbours at same position
                    var connection = m_Connections[0];
                    // The entry at the front of the list is dropped and flagged dirty so its own
                    // list is rebuilt; the remaining three form the triple.
                    m_Connections.Remove(connection);
                    connection.SetOwnConnectionListDirty();

                    return SetRotationTriple();
                default:
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Rejects null or same-cell targets. A target in the same row sets Right or Left; any other
    /// target sets Down when its Y is larger and Up otherwise. For example, this tile at (2,3) with
    /// a target at (2,4) gives Down. Straight open sides include both ends, so Right and Left give
    /// the same opening.
    /// </summary>
    public bool SetRotationStraight(ARailTile target)
    {
        // SET ROTATION
        if (target == null || X == target.X && Y == target.Y)
            return false;


        // Get Rotation
        ETileDir dir;
        if (target.Y == Y)
            dir = (target.X > X) ? ETileDir.Right : ETileDir.Left;
        else
            dir = (target.Y > Y) ? ETileDir.Down : ETileDir.Up;


        SetRotation(dir);
        SetRailVariant(ERailVariant.Straight);

        AppManager.Instance.Game.LevelMgr.HintSystem.UpdateHintTile(this);
        return true;
    }

    /// <summary>
    /// Expects two non-null neighbours, one sharing this tile's X and one sharing its Y; the swap
    /// puts the same-column neighbour in neighbour1. For example, with this tile at (5,5) and
    /// neighbours (6,5) and (5,6), neighbour1 becomes (5,6) after the swap. Its Y of 6 exceeds 5
    /// and its X of 5 is below 6, so the rotation is Right.
    /// </summary>
    public bool SetRotationCorner(ARailTile neighbour1, ARailTile neighbour2)
    {
        // SET ROTATION
        if (neighbour1.X != X)
        {
            var t = neighbour1;
            neighbour1 = neighbour2;
            neighbour2 = t;
        }

        ETileDir dir;

        if (neighbour1.Y > neighbour2.Y)
            dir = neighbour1.X < neighbour2.X ? ETileDir.Right : ETileDir.Down;
        else
            dir = neighbour1.X > neighbour2.X ? ETileDir.Left : ETileDir.Up;

        SetRotation(dir);

        SetRailVariant(ERailVariant.Corner);
        AppManager.Instance.Game.LevelMgr.HintSystem.UpdateHintTile(this);

        return true;
    }

    /// <summary>
    /// Sets the rotation for a Triple rail. 
    /// The m_Connections list will have at least three 
    /// items when this function gets called.
    /// A Triple rail has 4 different connections in general.
    /// Max three connections can act like a triple rail.
    /// So if 4 connections are present, we need to remove
    /// the conflicting one - before this method.
    /// </summary>
    /// <returns></returns>
    public bool SetRotationTriple()
    {
        // SET ROTATION
        if (m_Connections.Count < 3)
            return false;

        // NOT TRIPLE - WHICH CONNECTION?
        if (m_Connections[0] == null || m_Connections[1] == null || m_Connections[2] == null)
            return false;

        // Each direction points at one connection. With three of four sides taken, the branches
        // pick the connection whose counter-clockwise side holds neither other connection, and
        // rotate toward it. This matches GetTripleDir's pattern of rotation, clockwise and
        // opposite sides open.
        ETileDir missDir = DirHelper.GetDirToTarget(this, m_Connections[0]);
        ETileDir missDir2 = DirHelper.GetDirToTarget(this, m_Connections[1]);
        ETileDir missDir3 = DirHelper.GetDirToTarget(this, m_Connections[2]);

        ETileDir inMiss1 = DirHelper.GetCounterClockwiseDir(missDir);
        ETileDir inMiss2 = DirHelper.GetCounterClockwiseDir(missDir2);

        if (inMiss1 != missDir2 && inMiss1 != missDir3)
        {
            SetRotation(missDir);

            // RailVariant still holds the old variant here because SetRailVariant runs after these
            // branches. The turn flag is therefore only derived when a corner is being upgraded,
            // and the result is also stored as the initial value.
            if (RailVariant == ERailVariant.Corner)
            {
                ETileDir missDir3CW = DirHelper.GetClockwiseDir(missDir3);

                SetTripleLeftTurn(missDir3CW == missDir2, true);
            }
        }
        else if (inMiss2 != missDir && inMiss2 != missDir3)
        {
            SetRotation(missDir2);

            if (RailVariant == ERailVariant.Corner)
            {
                ETileDir missDir3CW = DirHelper.GetClockwiseDir(missDir3);

                SetTripleLeftTurn(missDir3CW == missDir, true);
            }
        }
        else
        {
            // When neither of the first two connections qualifies, the third is taken and the turn
            // flag is set on without checking the old variant.
            SetRotation(missDir3);
            SetTripleLeftTurn(true, true);
        }

        SetRailVariant(ERailVariant.Triple);

        // The hint system is told about every successful reshape, as in the straight and corner
        // setters.
        AppManager.Instance.Game.LevelMgr.HintSystem.UpdateHintTile(this);
        return true;
    }

    // TRIPLE LEFT TURN /////////////////////////////////////////////////////////////////

    public void ToggleTripleLeftTurn(bool setInitialValue = false, bool animate = true)
    {
        // Only tiles that pass CanToggleTripleLeftTurn react. The flag flips with sound, particles
        // and a bounce, and is stored as the initial value only when setInitialValue is true.
        if (CanToggleTripleLeftTurn())
        {
            AppManager.Instance.Audio.PlayTripleRailDirChangeSFX(true);
            SetTripleLeftTurn(!TripleLeftTurn, setInitialValue, animate);

            m_Base.SpawnRotateParticles();
            m_Base.TypeChangeAnimation(new Vector3(0f, 2.3f, 0f));
        }
    }

    public bool CanToggleTripleLeftTurn()
    {
        // Removable rails and SwitchRail tiles may be toggled; non-removable tiles of other types
        // may not.
        return IsRemovable || Data.Type == ETileType.SwitchRail;
    }

    /// <summary>
    /// Updates the runtime flag and the mesh flip for the current variant; with setInitialValue,
    /// the stored value in Data is overwritten too.
    /// </summary>
    public virtual void SetTripleLeftTurn(bool set, bool setInitialValue, bool animate = false)
    {
        TripleLeftTurn = set;
        m_Base.SetTripleFlip(TripleLeftTurn, RailVariant);

        if (setInitialValue)
            InitialTripleLeftTurn = TripleLeftTurn;
    }

    // ACCESSIBILITY /////////////////////////////////////////////////////////////////

    void ActivateColorAccessibility()
    {
        // Skipped when no accessibility object is assigned or outside play mode. When the setting
        // is on, the marker is shown for triple plain rails with a non-negative group ID and for
        // the listed tile types, and hidden for everything else.
        if (m_ColorAccessibilityObject == null || !Application.isPlaying)
            return;

        if (AppManager.Instance.Settings.IsColorAccessibilityOn)
        {
            // Only triple rail have multiple connections 
            if ((Type == ETileType.Rail && RailVariant == ERailVariant.Triple && Data.GroupID >= 0) ||
                (Type == ETileType.Barrier || Type == ETileType.PressurePlateRail || Type == ETileType.Tunnel || Type == ETileType.CarSwap || Type == ETileType.Locomotive))
            {
                m_ColorAccessibilityObject.Initialize(Data);
                m_ColorAccessibilityObject.gameObject.SetActive(true);
            }
            else
            {
                m_ColorAccessibilityObject.gameObject.SetActive(false);
            }
        }
        else
            m_ColorAccessibilityObject.gameObject.SetActive(false);
    }

    public virtual void SetInitialState()
    {
        // Restores the runtime turn flag from the stored one without rewriting it.
        SetTripleLeftTurn(InitialTripleLeftTurn, false, false);
    }

    // RAIL FORCES ////////////////////////////////////////////////////////////////

    public void ForceRailData(TileData oldData)
    {
        // Applies saved tile data with the avoid-undo flag set first; this method leaves the flag
        // set. The turn flag, variant, values, rotation and group ID are copied in that order.
        SetAvoidUndoFlag(true);

        // Set Saved Data
        this.SetTripleLeftTurn(oldData.TripleLeftTurn, true);
        InitialTripleLeftTurn = TripleLeftTurn;

        this.SetRailVariant(oldData.RailVariant);
        this.SetValues(oldData.Values);
        this.SetRotation(oldData.Rotation);
        SetGroupID(oldData.GroupID);

        // Dirtiness is set explicitly because a variant or turn change alters open sides without
        // going through HandleRotationSet. SetRotation only calls that hook when Data reports a
        // change.
        this.SetSelfAndConnectedRailsDirty();

        LevelData levelData = AppManager.Instance.Game.LevelMgr.CurrentLevel.Data;
        LevelSelectData levelSelectData = AppManager.Instance.Game.LevelMgr.LevelSelectData;

        // Colours come from the current level's world palette, or from the fallback palette when
        // the world or its palette is missing.
        WorldData worldData = levelSelectData.GetWorld(levelData);
        WorldPalette worldPalette = null;

        if (worldData != null)
        {
            worldPalette = worldData.WorldPalette;
        }

        if (worldPalette == null)
        {
            worldPalette = levelSelectData.FallbackPalette;
        }

        this.UpdatePairings(worldPalette);

        HandleRailDataForced();
    }

    void SetGroupID(int gID)
    {
        Data.GroupID = gID;
    }

    protected virtual void HandleRailDataForced(){ }

    // PRIVATE ///////////////////////////////////////////////////////////////////////

    public void UpdateRailBase()
    {
        // Re-applies removability and rebuilds the mesh from the current variant and the runtime
        // turn flag.
        m_Base.SetRemovable(IsRemovable);
        m_Base.UpdateMesh(RailVariant, TripleLeftTurn);
    }

    /// <summary>
    /// Every variant change goes through here so the mesh always matches RailVariant.
    /// </summary>
    private void SetRailVariant(ERailVariant type)
    {
        RailVariant = type;
        UpdateRailBase();
    }

    // CONNECTION LIST HELPERS ////////////////////////////////////////////////////////

    public void SetOwnConnectionListDirty() { IsConnectionListDirty = true; }

    /// <summary>
    /// Only flags neighbours; their lists change only when each one rebuilds.
    /// </summary>
    private void MarkConnectedRailsDirty()
    {
        for (int i = 0; i < m_Connections.Count; i++)
        {
            ARailTile connection = m_Connections[i];

            if (connection != null)
                connection.SetOwnConnectionListDirty();
        }
    }

    public void SetSelfAndConnectedRailsDirty()
    {
        SetOwnConnectionListDirty();
        MarkConnectedRailsDirty();
    }

    // SEMAPHORE /////////////////////////////////////////////////////////////////////

    public void SetSemGizmo(bool value)
    {
        m_Base.SetSemaphoreGizmoActive(value);
    }

    // GIZMOS ////////////////////////////////////////////////////////////////////////

    void OnDrawGizmos()
    {
        // Editor gizmos: magenta bars show connections, and a yellow cube marks the turn side of
        // triple rails.
        Gizmos_DrawConnections();
        Gizmos_DrawTripleLeftTurn();
    }

    void Gizmos_DrawConnections()
    {
        Gizmos.color = Color.magenta;
        for (int i = 0; i < m_Connections.Count; i++)
        {
            ARailTile connection = m_Connections[i];

            if (connection != null)
            {
                // The bar starts at this tile's centre and reaches the shared edge. For a
                // neighbour 1 unit along x, the centre sits 0.25 along x and the size is (0.5,
                // 0.1, 0.1); any axis the offset does not span gets the thin thickness.
                Vector3 v = connection.Transform.position - Transform.position;
                Vector3 c = Transform.position + (v * CORNER_OFFSET);
                float x = Mathf.Abs(v.x) * 0.5f;
                float z = Mathf.Abs(v.z) * 0.5f;
                Vector3 s = new Vector3( (x > float.Epsilon) ? x : GIZMO_CONNECTION_THICKNESS, GIZMO_CONNECTION_THICKNESS, (z > float.Epsilon) ? z : GIZMO_CONNECTION_THICKNESS );

                Gizmos.DrawCube(c, s);
            }
        }
    }

    void Gizmos_DrawTripleLeftTurn()
    {
        Gizmos.color = Color.yellow;

        // Data is checked because gizmos can draw before a tile is initialized. The cube sits a
        // quarter tile to the tile's local left for a left turn, and to its right otherwise.
        if (Data != null && RailVariant == ERailVariant.Triple)
        {
            Vector3 v = (TripleLeftTurn) ? -Transform.right : Transform.right;
            Gizmos.DrawCube(Transform.position + v * CORNER_OFFSET, new Vector3(GIZMO_TRIPLELEFT_THICKNESS, GIZMO_TRIPLELEFT_THICKNESS, GIZMO_TRIPLELEFT_THICKNESS));
        }
    }
}
