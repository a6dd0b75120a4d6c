/*
 * Slide an arrow sprite from a start point to an end point at a fixed speed, fading it by a curve
 * of its progress, and send it back to the start once it passes the end.
 */
using System;
using LanreTec;
using UnityEngine;

public class ArrowAnimation : MonoBehaviour
{
    [SerializeField] private Transform m_StartPoint;
    
    [SerializeField] private Transform m_EndPoint;
   
    [SerializeField] private AnimationCurve m_TransparencyCurve;

    [SerializeField] private float m_Speed;

    [SerializeField] private SpriteRenderer m_ArrowRenderer;

    /// <summary>
    /// The starting fraction along the path lets several arrows be staggered; 0.5 starts an arrow
    /// midway.
    /// </summary>
    [Range(0, 1)]
    [SerializeField] private float m_Offset;

    void Start()
    {
        m_ArrowRenderer.transform.position = Vector3.Lerp( m_StartPoint.position, m_EndPoint.position , m_Offset );
        
        float transparency = m_TransparencyCurve.Evaluate( m_Offset );
        
        m_ArrowRenderer.color = new Color( m_ArrowRenderer.color.r, m_ArrowRenderer.color.g, m_ArrowRenderer.color.b, transparency );
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    private void FixedUpdate()
    {
        // p2-p1/|p2-p1|

        Vector3 dir = (m_EndPoint.position - m_StartPoint.position).normalized;
        
        // The arrow moves speed units per second in world space; speed 2 with a 0.02 s fixed step
        // moves it 0.04 units.
        m_ArrowRenderer.transform.Translate( dir * m_Speed * Time.fixedDeltaTime, Space.World );

        // Progress is the arrow's fraction of the start-to-end segment, and it is used to sample
        // the transparency curve.
        float progress = ABVectorExt.InverseLerp(m_StartPoint.position, m_EndPoint.position, m_ArrowRenderer.transform.position);

        float transparency = m_TransparencyCurve.Evaluate( progress );
        
        m_ArrowRenderer.color = new Color( m_ArrowRenderer.color.r, m_ArrowRenderer.color.g, m_ArrowRenderer.color.b, transparency );

        // verifica se dot menor que zero ->> se sim, chegou no end point
        
        bool hasReachedEnd = Vector3.Dot( dir, (m_EndPoint.position - m_ArrowRenderer.transform.position).normalized ) < 0;
        
        // The end is passed once the direction to it points against the direction of travel, which
        // makes the dot product negative. The arrow then jumps back to the start.
        if ( hasReachedEnd )
        {
            m_ArrowRenderer.transform.position = m_StartPoint.position;
        }
    }
}
