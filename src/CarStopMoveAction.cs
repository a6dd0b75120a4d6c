/// <summary>
/// Brings a car to a stop on a track piece. It enables front rotation and turns the front in step
/// with the entry movement's progress.
/// </summary>
public class CarStopMoveAction : CarMoveEnterAction
{
    public CarStopMoveAction(Car car, ARailTile rail) : base(car, rail)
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
        m_Car.HandleFrontRotationInAction(m_AnimationProgress, false);
    }
}
