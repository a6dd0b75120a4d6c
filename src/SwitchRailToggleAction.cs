/*
 * Animate a switch rail rotating between two given angles over two ticks, shaped by an animation
 * curve, and optionally toggle the tile's triple left turn once the rotation ends.
 */
using UnityEngine;

public class SwitchRailToggleAction : AAction
{
    Transform m_SwitchRail;
    ARailTile m_RailTile;

    Vector3 m_StartRotation, m_EndRotation;

    AnimationCurve m_Curve;

    bool m_SwapTripleLeftTurn;
    
    public override int TicksNumber => 2;

    public SwitchRailToggleAction(ARailTile railTile, Transform switchRail, Vector3 startRotation, Vector3 endRotation, AnimationCurve curve, bool swapTripleLeftTurn)
    {
        m_RailTile = railTile;
        m_SwitchRail = switchRail;
        m_StartRotation = startRotation;
        m_EndRotation = endRotation;
        m_Curve = curve;
        m_SwapTripleLeftTurn = swapTripleLeftTurn;
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
        if ( m_SwitchRail )
        {
            m_SwitchRail.localEulerAngles = Vector3.Lerp( m_StartRotation, m_EndRotation, m_Curve.Evaluate( m_AnimationProgress ) );
        }
    }

    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        // Snapped to the end angle, since the last update may stop short of it.
        m_SwitchRail.localEulerAngles = m_EndRotation;

        // The toggle runs only after the rail has reached its end angle.
        if ( m_SwapTripleLeftTurn )
        {
            m_RailTile.ToggleTripleLeftTurn( false, false );
        }
    }
}
