/*
 * Timed car actions for special rail tiles: a plain wait, a station stop that boards one
 * passenger, station start and stop moves that drain a fill indicator, a car swap between grouped
 * swap tiles, and a tunnel pass that shrinks the car, teleports it to the paired tunnel and grows
 * it back. Each class builds on a base move or wait action and hooks HandleStart, HandleUpdate and
 * HandleFinished, reading the base's m_AnimationProgress on each update. Car flags pass control
 * from one action to the next: a finished wait sets IsStarting, and a tunnel start action clears
 * it. Tunnel and swap tiles share lock, crash and CanSwap flags that the enter and exit actions
 * set and clear in turn.
 */
using LanreTec;
using UnityEngine;

/// <summary>
/// Keeps a car in place for the length of the action.
/// </summary>
public class CarWaitAction : ACarAction
{
    public override float TickWidth => 0f;
    public override float ActionOffset => 0f;
    
    
    // ----------------------------------------------------------------------
    public CarWaitAction( Car car ) : base( car )
    {
        // These flags are set at construction rather than in HandleStart, so the car reports
        // waiting and stops its rotation animations as soon as the action is created.
        m_Car.SetIsWaiting( true );
        m_Car.SetFrontRotationAnimation( false );
        m_Car.SetSideRotationAnimation( false );
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleStart()
    {
        base.HandleStart();
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        // Marks the car as about to move off; TunnelStartAction.HandleFinished clears this flag
        // again.
        m_Car.SetIsStarting( true );
    }
}

/// <summary>
/// A station wait that animates one passenger boarding and takes it off the station's count when
/// done.
/// </summary>
public class StationWaitAction : CarWaitAction
{
    StationTile m_StationTile;
    float m_StartPos;
    float m_EndPos;
    int m_PassengerIndex;
    
    public override int TicksNumber => 8;
    
    // ----------------------------------------------------------------------
    public StationWaitAction( Car car, StationTile stationTile ) : base( car )
    {
        m_StationTile = stationTile;
        
        // These are fractions of the initial passenger count before and after boarding, cast to
        // float to avoid integer division. With 3 of 4 passengers left, start is 0.75 and end is
        // 0.5. A zero InitialPassengerCount gives an infinite or NaN float rather than an
        // exception.
        m_StartPos = (float) m_StationTile.PassengerCount / m_StationTile.InitialPassengerCount;
        m_EndPos = (float) ( m_StationTile.PassengerCount - 1 ) / m_StationTile.InitialPassengerCount;
        // The boarding passenger is the last entry in PassengersList, fixed at construction. With
        // PassengerCount 3 it is index 2.
        m_PassengerIndex = m_StationTile.PassengerCount - 1;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleStart()
    {
        base.HandleStart();

        ASISingleton<AppManager>.Instance.Audio.PlayStationGetOn();
        
        m_Car.SetIsStationed( true );
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        // Three curves from the station's animation data, sampled at the same progress, give the
        // passenger's height, the passenger's width and depth, and the car's uniform scale.
        float catY = m_StationTile.AnimationData.CatAnimationCurve.Evaluate( m_AnimationProgress );
        float catXZ = m_StationTile.AnimationData.CatAnimationCurveXZ.Evaluate( m_AnimationProgress );
        float carS = m_StationTile.AnimationData.CarAnimationCurve.Evaluate( m_AnimationProgress );
        
        // This guard covers a list shorter than the count and destroyed entries; the car still
        // animates when the passenger can't.
        if(m_StationTile.PassengersList.Count > m_PassengerIndex && m_StationTile.PassengersList[m_PassengerIndex] != null)
            m_StationTile.PassengersList[m_PassengerIndex].localScale = new Vector3( catXZ, catY, catXZ );
        m_Car.AnimationParent.localScale = new Vector3( carS, carS, carS );
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        // The count drops only after the animation, so the index taken at construction pointed at
        // the right passenger throughout the update.
        m_StationTile.DecrementPassengerCount();

        // Restores full size whatever value the car curve ended on.
        m_Car.AnimationParent.localScale = Vector3.one;
    }
}

public class StationStartAction : CarStartMoveAction
{
    StationTile m_StationTile;
    
    // ----------------------------------------------------------------------
    public StationStartAction( Car car, ARailTile rail ) : base( car, rail )
    {
        // This is null when the rail isn't a StationTile; the checks below then skip the indicator
        // and only the base movement runs.
        m_StationTile = rail as StationTile;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        // The starting indicator empties as the car leaves: at progress 0.25 it is 0.75 full.
        if(m_StationTile && m_StationTile.StationCanvas && m_StationTile.StationCanvas.StartingIndicator)
            m_StationTile.StationCanvas.StartingIndicator.fillAmount = 1 - m_AnimationProgress;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        // Forced to zero at the end, since the last update may have run just short of progress 1.
        if(m_StationTile && m_StationTile.StationCanvas && m_StationTile.StationCanvas.StartingIndicator)
            m_StationTile.StationCanvas.StartingIndicator.fillAmount = 0f;
    }
}

public class StationStopAction : CarStopMoveAction
{
    StationTile m_StationTile;
    
    // ----------------------------------------------------------------------
    public StationStopAction( Car car, ARailTile rail ) : base( car, rail )
    {
        m_StationTile = rail as StationTile;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        // The stopping indicator drains the same way while the car stops at the station.
        if(m_StationTile && m_StationTile.StationCanvas && m_StationTile.StationCanvas.StoppingIndicator)
            m_StationTile.StationCanvas.StoppingIndicator.fillAmount = 1 - m_AnimationProgress;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if(m_StationTile && m_StationTile.StationCanvas && m_StationTile.StationCanvas.StoppingIndicator)
            m_StationTile.StationCanvas.StoppingIndicator.fillAmount = 0f;
    }
}

/// <summary>
/// When a car finishes entering a swap tile, it trades places with the car on a ready swap tile
/// from the same group.
/// </summary>
public class SwapEnterAction : CarMoveEnterAction
{
    // ----------------------------------
    // VARIABLES
    // ----------------------------------
    CarSwapTile m_SwapTile;
    
    // ----------------------------------------------------------------------
    public SwapEnterAction( Car car, ARailTile rail ) : base( car, rail )
    {
        m_SwapTile = rail as CarSwapTile;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();

        // With no group or no car there is no partner, and CanSwap is left unchanged.
        if (m_SwapTile.GroupList.Count == 0 || m_Car == null)
            return;
        
        // This tile is marked ready first, so a car that arrives later on a grouped tile can find
        // it as a partner.
        m_SwapTile.SetCanSwap(true);

        CarSwapTile swapPartner = null;
        // The first ready member is taken and later ones are ignored. With members [A not ready, B
        // ready, C ready], the partner is B.
        for ( int i = 0; i < m_SwapTile.GroupList.Count; i++ )
        {
            if ( m_SwapTile.GroupList[i].CanSwap )
            {
                swapPartner = m_SwapTile.GroupList[i];
                break;
            }
        }

        // Both tiles must still be ready. CanSwap is set when a car finishes entering and cleared
        // when a car starts exiting or after a swap.
        if ( m_Car != null && m_SwapTile.CanSwap && swapPartner && swapPartner.CanSwap )
        {
            // This car's direction, position and facing are saved before they are overwritten, so
            // the partner car can take them afterwards. Transform.right serves as the facing
            // vector.
            Vector2Int currentCarDirection = m_Car.LogicDirection;
            Vector3 currentCarPosition = m_Car.Transform.position;
            Vector3 currentCarAnimationForward = m_Car.Transform.right;
            
            m_Car.Transform.position = swapPartner.CurrentCar.Transform.position;
            m_Car.SetLogicDirection( swapPartner.CurrentCar.LogicDirection, true );
            m_Car.Transform.right = swapPartner.CurrentCar.Transform.right;

            swapPartner.CurrentCar.Transform.position = currentCarPosition;
            swapPartner.CurrentCar.SetLogicDirection( currentCarDirection, true );
            swapPartner.CurrentCar.Transform.right = currentCarAnimationForward;

            // The tiles are exchanged too, so each car continues from the tile it now stands on.
            swapPartner.CurrentCar.SetTile( m_SwapTile, false );
            m_Car.SetTile( swapPartner, false );
            
            // With both flags cleared, these two tiles won't match again until a car next finishes
            // entering one of them.
            m_SwapTile.SetCanSwap( false );
            swapPartner.SetCanSwap( false );
        }
    }
}

/// <summary>
/// Leaving a swap tile clears its CanSwap at the start of the exit, so no car can swap with a tile
/// whose car is already leaving.
/// </summary>
public class SwapExitAction : CarMoveExitAction
{
    // ----------------------------------
    // VARIABLES
    // ----------------------------------
    CarSwapTile m_Swap;
    
    // ----------------------------------------------------------------------
    public SwapExitAction( Car car, ARailTile rail ) : base( car, rail )
    {
        m_Swap = rail as CarSwapTile;
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleStart()
    {
        base.HandleStart();
        
        m_Swap.SetCanSwap( false );
    }
}

/// <summary>
/// Moves a car into a tunnel while shrinking it. On completion the car either teleports to the
/// paired tunnel or crashes where it is.
/// </summary>
public class TunnelEnterAction : CarMoveEnterAction
{
    TunnelTile m_Pair;
    TunnelTile m_Tunnel;
    
    Vector3 m_TeleportDestination;
    Vector2Int m_TeleportDirection;
    bool m_TunnelCrash;
    
    public TunnelEnterAction( Car car, ARailTile rail, TunnelTile pairTunnel ) : base( car, rail )
    {
        m_Pair = pairTunnel;
        m_Tunnel = rail as TunnelTile;
        
        // The destination and direction are read from the pair when the action is built, not when
        // it finishes.
        m_TeleportDestination = pairTunnel.GetWorldPosition();
        m_TeleportDirection = pairTunnel.GetLogicDirection();
    }
    
    protected override void HandleStart()
    {
        base.HandleStart();

        // Locking this tunnel at the start lets a car that enters the pair from the other side
        // detect the collision.
        m_Tunnel.SetTunnelLocked(true);

        if ( m_Tunnel && m_Pair )
        {
            // A crash happens when the pair is already locked by a car entering it, or when the
            // pair's current car has crashed. Both tunnels are flagged, so either side resolves
            // the crash.
            if ( m_Pair.TunnelLocked || ( m_Pair.CurrentCar && m_Pair.CurrentCar.IsCrashed ) )
            {
                m_Tunnel.SetTunnelCrashed( true );
                m_Pair.SetTunnelCrashed( true );
            }
        }
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        UpdateCarScale();
    }
    
    // ----------------------------------------------------------------------
    void UpdateCarScale()
    {
        // Only the x scale narrows, from 1 to 0.3; at progress 0.5 it is 0.65. Y and z are copied
        // from the car's own transform, not from the animation parent.
        float scale = Mathf.Lerp( 1f, 0.3f, m_AnimationProgress );
        
        m_Car.AnimationParent.localScale = new Vector3( scale, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
         if ( m_Car != null )
        {
            m_Car.TargetTile = m_Pair;
            // The flags are checked again here because another car's tunnel entry may have flagged
            // both tunnels after this action started.
            if ( m_Tunnel.TunnelCrashed || m_Pair.TunnelCrashed )
            {
                // On a crash the car keeps its direction and stays on this tunnel tile before the
                // crash is handled.
                m_Car.SetLogicDirection( m_Car.LogicDirection, true );
                m_Car.SetTile( m_Rail, false );
                
                m_Car.HandleCrash( false, null );
                m_Tunnel.HandleTunnelCrash( false );
            }
            else
            {
                // debloqueia o atual, bloqueia o outro
                m_Tunnel.SetTunnelCrashed( false );
                m_Pair.SetTunnelCrashed( false );
                m_Tunnel.SetTunnelLocked( false );
                // The pair stays locked while this car comes out of it, until an exit action on
                // that tile unlocks it at its start.
                m_Pair.SetTunnelLocked( true );

                // transporta o carrinho para o destino
                m_Car.AnimationParent.localScale = new Vector3( 0.3f, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
            
                // The width was just set to the entry's final 0.3, which is where the exit
                // action's growth begins. The car is then placed on the pair with the pair's
                // direction.
                m_Car.Transform.position = m_TeleportDestination;
                m_Car.SetLogicDirection( m_TeleportDirection, true );
                m_Car.SetTile( m_Pair, false );
            }
        }
    }
}

/// <summary>
/// Brings a car out of a tunnel, unlocking the tunnel at the start and growing the car back to full
/// width.
/// </summary>
public class TunnelExitAction : CarMoveExitAction
{
    TunnelTile m_Tunnel;
    
    public TunnelExitAction( Car car, ARailTile rail ) : base( car, rail )
    {
        m_Tunnel = rail as TunnelTile;
    }
    
    protected override void HandleStart()
    {
        base.HandleStart();
        
        m_Tunnel.SetTunnelLocked( false );
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        UpdateCarScale();
    }
    
    protected override void UpdateCarMovement()
    {
        base.UpdateCarMovement();
    }
    
    void UpdateCarScale()
    {
        // The reverse of the entry: x scale goes from 0.3 to 1, so at progress 0.5 it is 0.65.
        float scale = Mathf.Lerp( 0.3f, 1f, m_AnimationProgress );

        scale = Mathf.Clamp01( scale );
        
        m_Car.AnimationParent.localScale = new Vector3( scale, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
    }
    
    protected override void HandleFinished()
    {
        base.HandleFinished();

        if ( m_Car != null )
        {
            // Sets full width even if the last update stopped short of progress 1.
            m_Car.AnimationParent.localScale = new Vector3( 1f, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
        }
    }
}

/// <summary>
/// A tunnel exit used as a car's first move after a wait. It also runs the car's front rotation
/// animation and ends the starting state.
/// </summary>
public class TunnelStartAction : TunnelExitAction
{
    public TunnelStartAction( Car car, ARailTile rail ) : base( car, rail )
    {
        car.SetFrontRotationAnimation( true );
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        UpdateCarScale();
    }
    
    protected override void UpdateCarMovement()
    {
        base.UpdateCarMovement();
        
        // The front rotation follows the same progress as the movement.
        m_Car.HandleFrontRotationInAction( m_AnimationProgress, true );
    }
    
    // ----------------------------------------------------------------------
    void UpdateCarScale()
    {
        float scale = Mathf.Lerp( 0.3f, 1f, m_AnimationProgress );
        
        scale = Mathf.Clamp01( scale );
        
        m_Car.AnimationParent.localScale = new Vector3( scale, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
    }
    
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        if ( m_Car != null )
        {
            m_Car.AnimationParent.localScale = new Vector3( 1f, m_Car.Transform.localScale.y, m_Car.Transform.localScale.z );
            
            // Clears the IsStarting flag that CarWaitAction set when the wait finished.
            m_Car.SetIsStarting( false );
        }
    }
}
