/*
 * Animate the locomotive in two ways. One action runs a two-phase move: it eases the locomotive a
 * short way forward, then drives it off in a straight line. The other is a one-tick action that
 * fires the steam particles when it finishes.
 */
using LanreTec;
using UnityEngine;

public class LocomotiveAnimationAction : AAction
{
    AnimationCurve m_animationCurve;
    
    Transform m_LocomotiveTransform;
    private Vector3 m_LocomotiveStartPos;
    private Vector3 m_LocomotiveFinalPos;

    public override int TicksNumber => 40;
    private bool m_IsStarting = true;

    public LocomotiveAnimationAction(Transform locomotiveTransform, AnimationCurve animationCurve)
    {
        m_animationCurve = animationCurve;
        
        m_LocomotiveTransform = locomotiveTransform;
        m_LocomotiveStartPos = m_LocomotiveTransform.position;
        // The first phase's target is half a unit along the locomotive's right axis.
        m_LocomotiveFinalPos = m_LocomotiveStartPos + ( m_LocomotiveTransform.right * 0.5f );

        m_finishAnimation = true;
        m_IsStarting = true;
    }
    
    protected override void HandleStart()
    {
        base.HandleStart();
        
        ASISingleton<AppManager>.Instance.Audio.PlayCarRidingSFX(0);
    }
    
    protected override void HandleFinished()
    {
        base.HandleFinished();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        UpdateLocomotiveMovement();
    }
    
    protected void UpdateLocomotiveMovement()
    {
        
        if ( m_IsStarting )
        {
            // The curve is sampled at ten times the progress, so the short pull covers about the
            // first tenth of the action; at progress 0.05 the curve is read at 0.5.
            m_LocomotiveTransform.position = Vector3.Lerp(m_LocomotiveStartPos, m_LocomotiveFinalPos, m_animationCurve.Evaluate( m_AnimationProgress * 10 ) ) ;
            // Within 0.2 units of the target, the move rebases from the current position to a
            // point 10 units further on. All timing fields are zeroed, so the 40-tick action
            // restarts for the second phase.
            if ( Vector3.Distance( m_LocomotiveTransform.position, m_LocomotiveFinalPos ) < 0.2f ) {
                m_LocomotiveStartPos = m_LocomotiveTransform.position;
                m_LocomotiveFinalPos = m_LocomotiveStartPos + ( m_LocomotiveTransform.right * 10f );
                m_AnimationProgress = 0;
                m_UpdateTimer = 0;
                TickCount = 0;
                m_FrameCount = 0;
                m_Progress = 0;
                m_IsStarting = false;
                
                return;
            }
        }
        else
        {
            // The second phase is linear over the whole restarted progress.
            m_LocomotiveTransform.position = Vector3.Lerp(m_LocomotiveStartPos, m_LocomotiveFinalPos, m_AnimationProgress);
        }
    }
}

public class LocomotiveSteamAction : AAction
{
    ParticleSystem m_LocomotiveSteamParticles;
    
    public override int TicksNumber => 1;
    
    public LocomotiveSteamAction(ParticleSystem steamParticles)
    {
        m_LocomotiveSteamParticles = steamParticles;
        
        m_finishAnimation = true;
    }
    
    protected override void HandleStart()
    {
        base.HandleStart();
    }
    
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        // The steam starts only when the single tick finishes.
        m_LocomotiveSteamParticles.Play();
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        
    }
}
