/*
 * Moves a car behind a moving locomotive in two phases. While the car is starting, it eases half a
 * unit forward along its world direction using the start curve. Near that point, it switches to a
 * linear glide toward ten units ahead.
 */
using UnityEngine;

public class CarMoveWithLocomotive : CarMoveExitAction
{
    AnimationCurve m_animationCurve;
    public CarMoveWithLocomotive(Car car, ARailTile rail) : base(car, rail)
    {
        m_animationCurve = car.CarAnimationData.StartRideCurve;
    }

    public override int TicksNumber
    {
        get => 40;
    }

    protected override void HandleStart()
    {
        base.HandleStart();
        m_CarFinalPos = m_CarStartPos + m_Car.WorldDirection * 0.5f;
    }

    protected override void HandleFinished()
    {
        base.HandleFinished();
    }

    protected override void UpdateCarMovement()
    {
        if (m_Car.IsStarting)
        {
            // The curve is sampled at ten times the action's progress, so the easing advances much
            // faster than the glide.
            m_Car.Transform.position = Vector3.Lerp(m_CarStartPos, m_CarFinalPos, m_animationCurve.Evaluate(m_AnimationProgress * 10f));
            if (Vector3.Distance(m_Car.Transform.position, m_CarFinalPos) < 0.2f)
            {
                // Once the car is within 0.2 units of the half-unit target, the glide leg restarts
                // from here with all timers and counters zeroed, so its progress begins at 0.
                m_CarStartPos = m_Car.Transform.position;
                m_CarFinalPos = m_CarStartPos + m_Car.WorldDirection * 10f;
                m_AnimationProgress = 0f;
                m_UpdateTimer = 0f;


                TickCount = 0;
                m_FrameCount = 0;
                m_Progress = 0;

                m_Car.SetIsStarting(false);
            }
        }
        else
        {
            m_Car.Transform.position = Vector3.Lerp(m_CarStartPos, m_CarFinalPos, m_AnimationProgress);
        }
    }

    /// <summary>
    /// This returns the same two targets set in HandleStart and in the phase switch.
    /// </summary>
    protected override Vector3 CalculateFinalPos()
    {
        if(m_Car.IsStarting) return m_CarStartPos + m_Car.WorldDirection * 0.5f;
        return m_CarStartPos + m_Car.WorldDirection * 10f;
    }
}
