/// <summary>
/// Starts a car moving off a track piece. It enables the front rotation animation and turns the
/// front in step with the exit movement's progress. On finish, it clears the car's starting flag.
/// </summary>
public class CarStartMoveAction : CarMoveExitAction
{
    public CarStartMoveAction(Car car, ARailTile rail) : base(car, rail)
    {
    }

    protected override void HandleStart()
    {
        base.HandleStart();
        m_Car.SetFrontRotationAnimation(true);
    }

    protected override void UpdateCarMovement()
    {
        base.UpdateCarMovement();
        m_Car.HandleFrontRotationInAction(m_AnimationProgress, true);
    }

    protected override void HandleFinished()
    {
        if (m_Car != null)
        {
            m_Car.SetIsStarting(false);
        }
        base.HandleFinished();
    }
}
