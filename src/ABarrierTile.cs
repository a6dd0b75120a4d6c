/*
 * Models a rail tile with a barrier that is open or closed, where cars entering a closed barrier
 * are made to wait. A toggle either flips the state at once and queues an animation, or, when
 * closing would catch a car mid-ride, sets a pending-close flag. The next non-waiting car leaving
 * the tile consumes that flag through the car-action hook. IsOpen flips before the animation is
 * queued, so it can lead the visuals by the tick delay. Initialization and reset both snap the
 * rotation and reparent the model for the tile's straight or corner variant.
 */
using UnityEngine;

public abstract class ABarrierTile : ARailTile
{
    public bool IsOpen { get; private set; }

    /// <summary>
    /// Open state read from the tile data on initialization and restored by SetInitialState.
    /// </summary>
    private bool m_InitialOpenState = false;

    public BarrierToggleAnimationAction CurrentAnimationAction;

    [SerializeField]
    private Transform m_BarrierModel;
    [SerializeField]
    private Transform m_VerticalPartParent;
    public Transform VerticalPartParent { get { return m_VerticalPartParent; } }
    [SerializeField]
    private Transform m_StraightBarrierParent;
    [SerializeField]
    private Transform m_CornerBarrierParent;

    /// <summary>
    /// Set when a close was requested while a car was still riding; cleared by ChangeBarrierState
    /// or SetInitialState.
    /// </summary>
    bool m_WillClose = false;

    public void ToggleBarrier()
    {
        bool closingWhileOtherRiding = false;
        // Only closing is checked: when the barrier is closed both flags stay false, so it opens
        // immediately.
        if (CurrentCar && IsOpen)
        {
            closingWhileOtherRiding |= !CurrentCar.WillRideAfterNext() || !CurrentCar.WillRide() || CurrentCar.IsWaiting;
        }
        if(TargetCar && IsOpen)
        {
            closingWhileOtherRiding |= (!TargetCar.WillRideAfterNext() || !TargetCar.WillRide()) && !TargetCar.IsWaiting;
        }

        // A car on the tile delays the toggle by two ticks; otherwise it runs without delay.
        int delay = 0;
        if (!closingWhileOtherRiding)
        {
            if (CurrentCar)
            {
                delay = 2;
            }
            ChangeBarrierState(delay);
        }
        else
        {
            if (IsOpen)
            {
                m_WillClose = true;    
            }
        }       
    }

    public void SetOpen(bool isOpen)
    {
        IsOpen = isOpen;

        // Open is upright at 0 degrees; closed rotates the vertical part -90 degrees about the
        // local x axis, snapped without animation.
        float xRot = IsOpen ? 0f : -90f;

        m_VerticalPartParent.localRotation = Quaternion.Euler(Vector3.right * xRot);
    }

    public override void SetInitialState()
    {
        base.SetInitialState();
        SetOpen(m_InitialOpenState);
        UpdateBarrierParent();
        m_WillClose = false;
    }

    public virtual void ChangeBarrierState(int tickDelay)
    {
        if (m_WillClose)
        {
            m_WillClose = false;
        }

        IsOpen = !IsOpen;

        var action = new BarrierToggleAnimationAction(this, m_VerticalPartParent, IsOpen);
        action.SetTickDelay(tickDelay);

        ActionManager.QueueTileAction(action);
    }

    protected override void HandleInitialization(WorldPalette palette, TileList tileList, bool playerTile = false, Level level = null)
    {
        base.HandleInitialization(palette, tileList, false, null);

        // A first data value above zero means initially open; no values at all means closed.
        if(Data.Values.Length > 0)
        {
            m_InitialOpenState = Data.Values[0] > 0;
        }
        else
        {
            m_InitialOpenState = false;
        }

        SetOpen(m_InitialOpenState);
        UpdateBarrierParent();
    }

    public void UpdateBarrierParent()
    {
        // Variants other than straight and corner keep the current parent, but the local pose is
        // still reset.
        if (Data.RailVariant == ERailVariant.Straight)
        {
            m_BarrierModel.parent = m_StraightBarrierParent;
        }
        else if (Data.RailVariant == ERailVariant.Corner)
        {
            m_BarrierModel.parent = m_CornerBarrierParent; ;
        }

        m_BarrierModel.localPosition = Vector3.zero;
        m_BarrierModel.localRotation = Quaternion.identity;
    }

    public void UpdateBarrierParent(ERailVariant railVariant)
    {
        if (railVariant == ERailVariant.Straight)
        {
            m_BarrierModel.parent = m_StraightBarrierParent;
        }
        else if (railVariant == ERailVariant.Corner)
        {
            m_BarrierModel.parent = m_CornerBarrierParent; ;
        }

        m_BarrierModel.localPosition = Vector3.zero;
        m_BarrierModel.localRotation = Quaternion.identity;
    }


    public override AAction HandleCarAction(Car car, bool exiting)
    {
        var action = base.HandleCarAction(car, exiting);

        // An entering car on a closed barrier gets a wait action in place of the base action.
        if(!exiting && !IsOpen)
        {
            action = new CarWaitAction(car);
        }

        // The deferred close runs once a non-waiting car leaves, with no tick delay.
        if(exiting && !car.IsWaiting)
        {
            if (m_WillClose)
            {
                Debug.Log("Exiting", this);
                ChangeBarrierState(0);
            }
        }

        return action;
    }

    public override AAction HandleDoubleAction()
    {
        return new BarrierTryAnimationAction(this, m_VerticalPartParent, IsOpen);
    }
}
