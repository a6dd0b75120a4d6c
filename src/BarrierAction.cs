/*
 * Rotate a barrier transform about its local x axis over an action's progress: a full open or
 * close, a short try wiggle that returns to where it started, and a crash swing. While an
 * animation runs, the tile's CurrentAnimationAction points at it, and it is cleared when the
 * animation finishes. Subclasses reuse the base constructor and then overwrite the start and end
 * angles.
 */
using UnityEngine;

public class BarrierToggleAnimationAction : AAction
{
    ABarrierTile m_BarrierTile;

    public ABarrierTile BarrierTile => m_BarrierTile;
    
    protected Transform m_Barrier;

    protected bool m_Open;

    protected Vector3 m_StartRotation, m_EndRotation;
    
    // ----------------------------------
    // METHODS
    // ----------------------------------
    // ----------------------------------------------------------------------
    public BarrierToggleAnimationAction( ABarrierTile barrierTile, Transform barrier, bool open )
    {
        m_Barrier = barrier;
        m_BarrierTile = barrierTile;
        // Registering here lets the tile see which animation is running; HandleFinished clears it.
        m_BarrierTile.CurrentAnimationAction = this;
        
        m_Open = open;

        // Opening swings from -90 degrees to 0 on x, and closing does the reverse.
        if ( m_Open )
        {
            m_StartRotation = new Vector3(-90f, 0f, 0f);
            m_EndRotation = new Vector3(0f, 0f, 0f);
        }
        else
        {
            m_StartRotation = new Vector3(0f, 0f, 0f);
            m_EndRotation = new Vector3(-90f, 0f, 0f);
        }
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleUpdate()
    {

        base.HandleUpdate();
        
        if ( m_Barrier )
        {
            m_Barrier.localEulerAngles = Vector3.Lerp( m_StartRotation, m_EndRotation, m_AnimationProgress );
        }
    }
    
    // ----------------------------------------------------------------------
    protected override void HandleFinished()
    {
        base.HandleFinished();
        
        m_BarrierTile.CurrentAnimationAction = null;
        
        if ( m_Barrier )
        {
            m_Barrier.localEulerAngles = m_EndRotation;
        }
    }

    /// <summary>
    /// Two actions are equal when they animate the same barrier transform on the same tile,
    /// whatever their direction or subclass.
    /// </summary>
    public override bool Equals( object obj )
    {
        var other = obj as BarrierToggleAnimationAction;
        
        if ( ReferenceEquals( this, other ) ) return true;
        if ( this == null ) return false;
        if ( other == null ) return false;
        
        if ( m_BarrierTile == other.m_BarrierTile && m_Barrier == other.m_Barrier )
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // A constant hash stays consistent with Equals, since equal actions always get the same
        // hash.
        return 0;
    }
}

public class BarrierTryAnimationAction : BarrierToggleAnimationAction
{
    public override int TicksNumber => 2;

    public BarrierTryAnimationAction(ABarrierTile barrierTile, Transform barrier, bool open) : base(barrierTile, barrier, open)
    {
        // A try moves only partway and back: an open try swings from 0 to -35, a close try from
        // -90 to -45.
        if ( open )
        {
            m_StartRotation = new Vector3(0f, 0f, 0f);
            m_EndRotation = new Vector3(-35f, 0f, 0f);
        }
        else
        {
            m_StartRotation = new Vector3(-90f, 0f, 0f);
            m_EndRotation = new Vector3(-45f, 0f, 0f);
        }
    }

    protected override void HandleUpdate()
    {
        
        if ( m_Barrier )
        {
            // The first half moves toward the end angle at doubled progress, and the second half
            // returns. At animation progress 0.75 the barrier is halfway back.
            if ( m_Progress < 0.5)
            {
                
                m_Barrier.localEulerAngles = Vector3.Lerp(m_StartRotation, m_EndRotation, m_AnimationProgress * 2f);
            }
            else
            {
                m_Barrier.localEulerAngles = Vector3.Lerp(m_EndRotation, m_StartRotation, (m_AnimationProgress - 0.5f) * 2f);
            }
        }
    }

    protected override void HandleFinished()
    {
        // The base HandleFinished is not called, so the barrier resets to its start angle rather
        // than its end angle.
        BarrierTile.CurrentAnimationAction = null;
        
        if ( m_Barrier )
        {
            m_Barrier.localEulerAngles = m_StartRotation;
        }
    }
}

public class BarrierCrashAnimationAction : BarrierToggleAnimationAction
{
    public BarrierCrashAnimationAction(ABarrierTile barrierTile, Transform barrier, bool open) : base(barrierTile, barrier, open)
    {
        if ( open )
        {
            m_StartRotation = new Vector3(-30f, 0f, 0f);
            m_EndRotation = new Vector3(0f, 0f, 0f);
        }
        else
        {
            m_StartRotation = new Vector3(0f, 0f, 0f);
            m_EndRotation = new Vector3(-30f, 0f, 0f);
        }
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        if ( m_Barrier )
        {
            // This runs from the end angle back to the start: an open crash goes from 0 to -30, a
            // closed one from -30 to 0.
            m_Barrier.localEulerAngles = Vector3.Lerp(m_EndRotation, m_StartRotation, m_AnimationProgress);
        }
    }

    protected override void HandleFinished()
    {
        // The barrier keeps whatever angle the last update set.
        BarrierTile.CurrentAnimationAction = null;
    }
}
