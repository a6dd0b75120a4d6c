/*
 * Defines the tick-driven action base and the car crash animations built on it. An action's logic
 * advances by whole ticks through HandleTick and finishes in TryFinish once TickCount reaches
 * TicksNumber, while FixedUpdate and Update turn elapsed time into a 0-to-1 animation progress
 * that subclasses read in their hooks. Start happens lazily on the first frame update after any
 * tick delay has run out, and finishing forces the animation progress to 1 before HandleFinished
 * runs. Crash actions compute their poses in the constructor, play a curve-driven bump or tilt,
 * and on finishing put the car back in its starting pose and start smoke particles.
 */
using System;
using LanreTec;
using UnityEngine;
public abstract class AAction
{
    /// <summary>
    /// Fraction of the action done, set from the frame count in FixedUpdate and from ticks in
    /// HandleTick, whichever ran last.
    /// </summary>
    protected float m_Progress = 0f;
    /// <summary>
    /// 0 to 1 progress used for visuals, measured against ActionLength in scaled seconds.
    /// </summary>
    protected float m_AnimationProgress = 0f;
    protected float m_UpdateTimer = 0.0f;
    /// <summary>
    /// Time.time at the last Start, FixedUpdate or Update; both updates measure from it and reset
    /// it, so a span of time is counted once whichever update sees it.
    /// </summary>
    protected float m_LastTimeStamp = 0f;
    protected float m_FrameCount = 0f;

    public bool IsStarted { get; private set; } = false;
    public bool IsFinished { get; private set; } = false;
    public bool m_finishAnimation = false;

    //---------------------------------------------------------------------------------
    public readonly AEvent OnStarted = new AEvent();
    public readonly AEvent OnFinished = new AEvent();
    
    //---------------------------------------------------------------------------------
    protected readonly int ID;
    /// <summary>
    /// Each constructed action takes the next value of this static counter, so IDs rise through a
    /// run.
    /// </summary>
    private static int CURRENT_ID = 0;

    //---------------------------------------------------------------------------------
    public AAction()
    {
        ID = CURRENT_ID;
        CURRENT_ID++;
    }

    public void Start()
    {
        // Guarded so HandleStart and OnStarted run once however many updates call Start.
        if (IsStarted == false)
        {
            HandleStart();
            IsStarted = true;
            // Stamped after HandleStart so the first frame's elapsed time starts at the start
            // moment.
            m_LastTimeStamp = Time.time;
            OnStarted.Invoke();
        }
    }
    
    protected virtual void HandleStart() {}

    public bool FixedUpdate()
    {
        if (IsFinished == true)
        {
            return true;
        }

        // While a tick delay remains the action neither starts nor animates.
        if (TickDelay > 0)
        {
            return false;
        }
        // TryFinish runs first, so an action whose ticks already reached TicksNumber is marked
        // finished in this frame.
        TryFinish();
        
        Start();
        m_FrameCount += TimeManager.FixedTimeScale;
        // Frame-based progress: with FixedTimeScale 1 and TicksNumber 2 it reaches 1 after 8 fixed
        // frames.
        m_Progress = (m_FrameCount  / (TicksNumber * 4));
        m_Progress = Mathf.Clamp01(m_Progress);
        
        // Elapsed real time since the last stamp, scaled by FixedTimeScale. With TicksNumber 2 and
        // a TickLength of 0.5 the ActionLength is 1, so 0.25 scaled seconds give progress 0.25.
        float renderFrameLength = (Time.time - m_LastTimeStamp) * TimeManager.FixedTimeScale;
        m_UpdateTimer += renderFrameLength;
        m_AnimationProgress = (m_UpdateTimer / ActionLength);
        m_AnimationProgress = Mathf.Clamp01(m_AnimationProgress);
        m_LastTimeStamp = Time.time;

        // HandleFixedUpdate runs only once TickCount has reached TicksNumber; the result is then
        // false, and true while ticks remain.
        if (TicksNumber <= TickCount)
        {
            HandleFixedUpdate();
            return false;
        }
        return true;
    }

    protected virtual void HandleFixedUpdate() {}

    public void Update()
    {
        if (IsFinished == true)
        {
            return;
        }

        if (TickDelay > 0)
        {
            return;
        }
        
        Start();
        // Same time accounting as FixedUpdate, followed by HandleUpdate every render frame, where
        // movement subclasses pose the car.
        float renderFrameLength = (Time.time - m_LastTimeStamp) * TimeManager.FixedTimeScale;
        m_UpdateTimer += renderFrameLength;
        m_AnimationProgress = (m_UpdateTimer / ActionLength);
        m_AnimationProgress = Mathf.Clamp01(m_AnimationProgress);
        m_LastTimeStamp = Time.time;
        
        HandleUpdate();
    }
    
    protected virtual void HandleUpdate() {}

    private void Finish()
    {
        // IsFinished is set before the hooks, so a nested call does nothing; RequestFinish first
        // puts the animation progress at 1 so HandleFinished sees a completed animation.
        if (IsFinished == false)
        {
            RequestFinish();
            IsFinished = true;
            HandleFinished();
            OnFinished.Invoke();
        }
    }
    
    protected virtual void HandleFinished() {}

    public void TryFinish(bool force = false)
    {
        // force finishes regardless of the tick count; Finish itself ignores repeat calls.
        if ((TickCount >= TicksNumber && !IsFinished) || force)
        {
            Finish();
        }
    }

    public void HandleTick()
    {
        // Delay ticks are used up before counting: after SetTickDelay(2) the first two ticks only
        // lower the delay and the third makes TickCount 1.
        if (TickDelay > 0)
        {
            TickDelay--;
            return;
        }
        
        TickCount++;
        // Overwrites the frame-based progress with tick progress: 1 of 2 ticks gives 0.5.
        m_Progress = Mathf.Clamp01((float)TickCount / TicksNumber);
    }

    public void SetTickDelay(int tickDelay)
    {
        TickDelay = tickDelay;
    }

    protected void RequestFinish()
    {
        m_AnimationProgress = 1f;
    }
    
    public virtual int TicksNumber => 1;
    
    public int TickCount { get; protected set; }
    public int TickDelay { get; protected set; }

    public virtual float TickWidth
    {
        get
        {
            // Zero ticks give width 0 instead of dividing by zero.
            if (TicksNumber <= 0)
            {
                return 0f;
            }
            
            // Half the range split over the ticks: TicksNumber 2 gives 0.25, so ActionOffset goes
            // 0, 0.25, 0.5 as TickCount goes from 0 to 2.
            return 1f / 2f / TicksNumber;
        }
    }
    
    public virtual float ActionOffset => TickCount * TickWidth;
    /// <summary>
    /// Scaled seconds the animation takes, used as the divisor for m_AnimationProgress.
    /// </summary>
    public float ActionLength => TicksNumber * TimeManager.TickLength;
}

public abstract class ACarAction : AAction
{
    protected Car m_Car;

    //---------------------------------------------------------------------------------
    public ACarAction(Car car)
    {
        m_Car = car;
    }
}

/// <summary>
/// Base for crash animations; side and front rotation animations are switched off both when the
/// crash is created and when it finishes.
/// </summary>
public abstract class ACarCrashAction : ACarMoveAction
{
    protected AnimationCurve m_animationCurve;

    //---------------------------------------------------------------------------------
    public ACarCrashAction(Car car, ARailTile rail) : base(car, rail)
    {
        car.SetSideRotationAnimation(false);
        car.SetFrontRotationAnimation(false);
    }

    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        // Does not call ACarMoveAction.HandleFinished, so the car is not snapped to m_CarFinalPos;
        // each crash places the car itself afterwards.
        m_Car.SetSideRotationAnimation(false);
        m_Car.SetFrontRotationAnimation(false);
    }
}

public class CarBumpCrashAction : ACarCrashAction
{
    public override int TicksNumber => 6;
    protected ACarMoveAction m_PreviousAction;
    private Vector3 m_CarCrashPosition;

    //---------------------------------------------------------------------------------
    public CarBumpCrashAction(Car car, ARailTile rail, ACarMoveAction previousAction = null, Car crashCar = null) : base(car, rail)
    {
        // A crash with another car uses the frontal curve, and one with no other car uses the
        // obstacle curve.
        if (!crashCar)
        {
            m_animationCurve = car.CarAnimationData.ObstacleCrashCurve;    
        }
        else
        {
            m_animationCurve = car.CarAnimationData.FrontalCrashCurve;
        }
        
        m_CarCrashPosition = m_Car.Transform.position;
        
        // On a tunnel tile within 0.25 of its center the crash starts from the tile center instead
        // of the car's own position.
        if (m_Car.CurrentTile && m_Car.CurrentTile.Type == ETileType.Tunnel && Vector3.Distance(m_Car.Transform.position, m_Car.CurrentTile.Transform.position) < 0.25f)
        {
            m_CarStartPos = m_Car.CurrentTile.Transform.position;
        }
        else
        {
            m_CarStartPos = m_Car.Transform.position;
        }
        
        m_CarStartRight = m_Car.Transform.right;
        m_PreviousAction = previousAction;

        // Without a previous move, or on a tunnel, the car bounces half a unit back along its
        // world direction; otherwise it returns to where the previous move began, with that move's
        // facing.
        if (m_PreviousAction == null || m_Car.CurrentTile.Data.Type == ETileType.Tunnel)
        {
            m_CarFinalPos = m_CarStartPos - m_Car.WorldDirection * 0.5f;
            m_CarFinalRight = CalculateFinalRight();
        }
        else
        {
            m_CarFinalPos = m_PreviousAction.CarStartPos;
            m_CarFinalRight = m_PreviousAction.CarStartRight;
        }
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        // Replaces ACarMoveAction.HandleStart without calling it, so the poses set in the
        // constructor are kept; the car only stops waiting and being stationed.
        m_Car.SetIsWaiting(false);
        m_Car.SetIsStationed(false);
    }

    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        if (m_animationCurve == null) return;
        
        // Two blends: a base point slides linearly from the crash position to the start position,
        // and the curve then pulls the car from that point toward the final position. At progress
        // 0.5 with the curve at 0 the car sits halfway between the crash and start positions.
        Vector3 curveVec = Vector3.Lerp(m_CarCrashPosition, m_CarStartPos, m_AnimationProgress);
        m_Car.Transform.position = Vector3.Lerp(curveVec, m_CarFinalPos, m_animationCurve.Evaluate(m_AnimationProgress));
        m_Car.Transform.right = Vector3.Lerp(m_CarStartRight, m_CarFinalRight, m_animationCurve.Evaluate(m_AnimationProgress));
        // The car pitches about its front rotation point around the z axis by the tilt curve times
        // the tilt angle, negated.
        float crashOffset = m_Car.CarAnimationData.FrontCrashTiltCurve.Evaluate(m_AnimationProgress) * m_Car.CarAnimationData.FrontCrashTiltAngle;
        m_Car.Rotate(pos:m_Car.FrontRotationPoint.position, rot:-crashOffset, new Vector3(0f, 0f, 1f));
    }

    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if (m_Car != null)
        {
            // Ends back in the start pose rather than at m_CarFinalPos, then starts smoke.
            m_Car.Transform.position = m_CarStartPos;
            m_Car.Transform.right = m_CarStartRight;
            m_Car.StartSmokeCrashParticles();
        }
    }
}

public class CarSideCrashAction : ACarCrashAction
{
    public override int TicksNumber => 12;
    private bool m_LeftSide;
    private float m_Sign;

    //---------------------------------------------------------------------------------
    public CarSideCrashAction(Car car, ARailTile rail, Car crashCar) : base(car, rail)
    {
        m_animationCurve = m_Car.CarAnimationData.SideCrashTiltCurve;

        // The sign of the y of the cross product of the two logic directions, laid in the XZ
        // plane, picks the side hit. Example: this car (1,0) and the other (0,1) give (0,-1,0), so
        // the right side and sign -1.
        if (Vector3.Cross(new Vector3(car.LogicDirection.x, 0, car.LogicDirection.y), 
                new Vector3(crashCar.LogicDirection.x, 0, crashCar.LogicDirection.y)).y > 0)
        {
            m_LeftSide = true;
            m_Sign = 1f;
        }
        else
        {
            m_LeftSide = false;
            m_Sign = -1f;
        }

        // In a tunnel the car is moved to the tile center before the tilt starts.
        if (m_Car.CurrentTile.Type == ETileType.Tunnel)
        {
            m_CarStartPos = m_Car.CurrentTile.Transform.position;
            m_Car.Transform.position = m_CarStartPos;
        }
        else
        {
            m_CarStartPos = m_Car.Transform.position;
        }
        m_CarStartRight = m_Car.Transform.right;
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        m_Car.SetIsWaiting(false);
        m_Car.SetIsStationed(false);
    }
    
    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        if (m_animationCurve == null) return;
        
        float crashOffset = m_animationCurve.Evaluate(m_AnimationProgress) * m_Car.CarAnimationData.SideCrashTiltAngle;
        Vector3 crashPoint = Vector3.zero;

        bool localLeft = m_LeftSide;
        // A negative curve value tilts the other way, so the pivot switches to the opposite
        // rotation point.
        if (crashOffset < 0)
            localLeft = !localLeft;
        
        if (localLeft)
        {
            crashPoint = m_Car.LeftRotationPoint.position;
        }
        else
        {
            crashPoint = m_Car.RightRotationPoint.position;
        }
        
        // Rolls about the x axis by the curve times SideCrashTiltAngle, signed by the side hit.
        m_Car.Rotate(crashPoint, crashOffset * m_Sign, new Vector3(1f, 0f, 0f));
    }

    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if (m_Car != null)
        {
            m_Car.Transform.position = m_CarStartPos;
            m_Car.Transform.right = m_CarStartRight;
            m_Car.StartSmokeCrashParticles();
            
            Vector3 crashPoint = Vector3.zero;
            if (m_LeftSide)
            {
                crashPoint = m_Car.LeftRotationPoint.position;
            }
            else
            {
                crashPoint = m_Car.RightRotationPoint.position;
            }                        
            // After the pose reset the car is tilted once more by the curve's end value on the
            // original side, so it stays at the final tilt.
            float crashOffset = m_animationCurve.Evaluate(1f) * m_Car.CarAnimationData.SideCrashTiltAngle;
            m_Car.Rotate(crashPoint, crashOffset * m_Sign, new Vector3(1f, 0f, 0f));
        }
    }
}

public class CarSmallBumpCrashAction : ACarCrashAction
{
    public override int TicksNumber => 6;
    
    //---------------------------------------------------------------------------------
    public CarSmallBumpCrashAction(Car car, ARailTile rail, Car crashCar) : base(car, rail)
    {
        m_animationCurve = car.CarAnimationData.SmallBumpCrash;
        m_CarStartPos = m_Car.Transform.position;
        m_CarStartRight = m_Car.Transform.right;
        // Cars whose right vectors point the same way push this car 0.075 forward along its world
        // direction; opposite right vectors push it 0.075 back.
        if (Vector3.Dot(car.Transform.right, crashCar.Transform.right) > 0)
        {
            m_CarFinalPos = m_Car.Transform.position + m_Car.WorldDirection * 0.075f;
        }
        else
        {
            m_CarFinalPos = m_Car.Transform.position - m_Car.WorldDirection * 0.075f;
        }
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        m_Car.SetIsWaiting(false);
        m_Car.SetIsStationed(false);
    }

    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        if (m_animationCurve == null) return;
        // Only the position moves, blended by the curve value between the start and the 0.075
        // offset.
        m_Car.Transform.position = Vector3.Lerp(m_CarStartPos, m_CarFinalPos, m_animationCurve.Evaluate(m_AnimationProgress));
    }
    
    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if (m_Car != null)
        {
            m_Car.Transform.position = m_CarStartPos;
            m_Car.Transform.right = m_CarStartRight;
            m_Car.Rotate(pos:m_Car.FrontRotationPoint.position, rot:0f, new Vector3(0f, 0f, 1f));
            m_Car.StartSmokeCrashParticles();
        }
    }
}

public class CarStartCrashAction : ACarCrashAction
{
    public override int TicksNumber => 4;
    
    protected ACarMoveAction m_PreviousAction;

    //---------------------------------------------------------------------------------
    public CarStartCrashAction(Car car, ARailTile rail) : base(car, rail)
    {
        m_animationCurve = car.CarAnimationData.StartRideCrash;
        // Starts from the current tile's world position, while CalculateFinalPos gives a point
        // half a unit ahead of the car's present position.
        m_CarStartPos = m_Car.CurrentTile.GetWorldPosition();
        m_CarStartRight = m_Car.Transform.right;
        m_CarFinalPos = CalculateFinalPos();
        m_CarFinalRight = CalculateFinalRight();
    }

    //---------------------------------------------------------------------------------
    protected override void HandleStart()
    {
        m_Car.SetIsWaiting(false);
        m_Car.SetIsStationed(false);
    }

    //---------------------------------------------------------------------------------
    protected override void UpdateCarMovement()
    {
        if (m_animationCurve == null) return;
        
        m_Car.Transform.position = Vector3.Lerp(m_CarStartPos, m_CarFinalPos, m_animationCurve.Evaluate(m_AnimationProgress));
        m_Car.Transform.right = Vector3.Lerp(m_CarStartRight, m_CarFinalRight, m_animationCurve.Evaluate(m_AnimationProgress));
        // The nose tilt is the same curve value times 25.
        float crashOffset = m_animationCurve.Evaluate(m_AnimationProgress) * 25f;
        m_Car.Rotate(pos:m_Car.FrontRotationPoint.position, rot:-crashOffset, new Vector3(0f, 0f, 1f));
    }

    //---------------------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if (m_Car != null)
        {
            // Ends at the tile position with the starting facing, then starts smoke.
            m_Car.Transform.position = m_CarStartPos;
            m_Car.Transform.right = m_CarStartRight;
            m_Car.Rotate(pos:m_Car.FrontRotationPoint.position, rot:0f, new Vector3(0f, 0f, 1f));
            m_Car.StartSmokeCrashParticles();
        }
    }
}
