/*
 * Moves a car across rail tiles by blending its position and facing from a pose taken at start to
 * a computed final pose as the animation progress rises, then snapping to the final pose on
 * finish. A ride through a tile is an enter action, which turns the car to the tile's corner point
 * and then commits its new direction and tile, and an exit action, which carries it half a unit
 * past the tile center and tells the target tile which car is coming. Subclasses change only the
 * final pose and what happens around start and finish.
 */
using UnityEngine;

public abstract class ACarMoveAction : ACarAction
{
    protected ARailTile m_Rail;
    protected Vector3 m_CarStartPos;
    protected Vector3 m_CarFinalPos;
    protected Vector3 m_CarStartRight;
    protected Vector3 m_CarFinalRight;
    public ARailTile Rail => m_Rail;
    public Vector3 CarStartPos => m_CarStartPos;
    public Vector3 CarFinalPos => m_CarFinalPos;
    public Vector3 CarStartRight => m_CarStartRight;
    public Vector3 CarFinalRight => m_CarFinalRight;
    
    //---------------------------------------------------------------------------------
    public ACarMoveAction(Car car, ARailTile rail) : base(car)
    {
        m_Rail = rail;
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        // The start pose is taken when the action starts, not when it is created, so it reflects
        // where the previous action left the car.
        m_CarStartPos = m_Car.Transform.position;
        m_CarFinalPos = CalculateFinalPos();
        m_CarStartRight = m_Car.Transform.right;
        m_CarFinalRight = CalculateFinalRight();
        m_Car.SetIsWaiting(false);
        m_Car.SetIsStationed(false);
        base.HandleStart();
    }

    //---------------------------------------------------------------------------------
    protected override void HandleFixedUpdate()
    {
        base.HandleFixedUpdate();
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        UpdateCarMovement();
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
                
        if (m_Car != null)
        {
            // Snapping to the final pose lands the car exactly even when the last frame stopped
            // short of progress 1.
            m_Car.Transform.position = m_CarFinalPos;
            m_Car.Transform.right = m_CarFinalRight;
        }
    }

    //---------------------------------------------------------------------------------
    protected virtual Vector3 CalculateFinalPos()
    {
        // The default target is half a unit ahead along the car's world direction.
        return m_Car.Transform.position + m_Car.WorldDirection * 0.5f;
    }

    //---------------------------------------------------------------------------------
    protected virtual Vector3 CalculateFinalRight()
    {
        return m_Car.Transform.right;
    }

    //---------------------------------------------------------------------------------
    protected virtual void UpdateCarMovement()
    {
        // Progress 0.5 puts the car halfway between its start and final positions, and likewise
        // for facing.
        m_Car.Transform.position = Vector3.Lerp(m_CarStartPos, m_CarFinalPos, m_AnimationProgress);
        m_Car.Transform.right = Vector3.Lerp(m_CarStartRight, m_CarFinalRight, m_AnimationProgress);
    }
}

public class CarMoveEnterAction : ACarMoveAction
{
    public override int TicksNumber => 2;

    private Vector2Int m_NextLogicDirection;

    //---------------------------------------------------------------------------------
    public CarMoveEnterAction(Car car, ARailTile rail) : base(car, rail)
    {
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        // Computed before base.HandleStart because that calls CalculateFinalRight, which reads
        // m_NextLogicDirection.
        m_NextLogicDirection = m_Rail.GetNewCarDirection(m_Car.LogicDirection);
        base.HandleStart();
    }
    
    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        base.UpdateCarMovement();
        // The side roll follows the same progress from the old direction to the new one.
        m_Car.HandleSideRotationInAction(m_AnimationProgress, m_Car.LogicDirection, m_NextLogicDirection);
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        if (m_Car != null)
        {
            // The car's direction and tile change only when the enter finishes, before the base
            // snaps it to the corner point.
            m_Car.SetLogicDirection(m_NextLogicDirection, set:true);
            m_Car.SetTile(m_Car.TargetTile, set:false);
        }
        base.HandleFinished();
    }

    //---------------------------------------------------------------------------------
    protected override Vector3 CalculateFinalPos()
    {
        Vector3 origin = m_Rail.Transform.position;
        ETileDir incomingDir = DirHelper.GetIncomingDirFromLogicDirection(m_Car.LogicDirection);
        Vector3 vec = DirHelper.GetWorldDirectionFromDir(m_Rail.GetCornerMovementDir(incomingDir));
        // Corner point a quarter unit from the rail's center, in the direction the rail gives for
        // a car arriving from the incoming side.
        return origin + vec * ARailTile.CORNER_OFFSET;
    }

    //---------------------------------------------------------------------------------
    protected override Vector3 CalculateFinalRight()
    {
        Vector3 old = DirHelper.LogicToWorld(m_Car.LogicDirection);
        Vector3 next = DirHelper.LogicToWorld(m_NextLogicDirection);
        // Facing is the average of the old and new directions: a turn from (1,0) to (0,1) gives a
        // diagonal, and a straight ride keeps the old direction.
        Vector3 diff = old + next;
        return diff.normalized;
    }
}

public class CarMoveExitAction : ACarMoveAction
{
    public override int TicksNumber => 2;

    //---------------------------------------------------------------------------------
    public CarMoveExitAction(Car car, ARailTile rail) : base(car, rail)
    {
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        base.HandleStart();
        // The target tile learns which car is heading for it once the exit begins, after the start
        // pose is captured.
        if (m_Car.TargetTile)
        {
            m_Car.TargetTile.AssignTargetCar(m_Car);
        }
    }
    
    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        base.UpdateCarMovement();
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        if (m_Car != null)
        {
            m_Car.SetSideRotationAnimation(false);
            m_Car.SetFrontRotationAnimation(false);
        }
        base.HandleFinished();
    }

    //---------------------------------------------------------------------------------
    protected override Vector3 CalculateFinalPos()
    {
        // Half a unit past the rail's center along the car's direction, measured from the tile
        // rather than from the car.
        return m_Rail.Transform.position + m_Car.WorldDirection * 0.5f;
    }

    //---------------------------------------------------------------------------------
    protected override Vector3 CalculateFinalRight()
    {
        // Facing ends aligned with the logic direction, taking out the diagonal left by an enter
        // turn.
        return DirHelper.LogicToWorld(m_Car.LogicDirection);
    }
}
