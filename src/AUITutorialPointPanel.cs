/*
 * Each frame, moves the animated pivot to a world point supplied by the subclass plus an offset
 * that swings between two set offsets, converted into the game UI canvas's coordinates.
 */
using LanreTec;
using UnityEngine;


public abstract class AUITutorialPointPanel : AUITutorialPanel
{
	protected abstract Vector3 GetPosition();

    [Space]
    [SerializeField]
    private Vector3 m_StartOffset;
	[SerializeField]
	private Vector3 m_EndOffset;

	[SerializeField]
	protected AnimationCurve m_AnimCurve = new AnimationCurve( new Keyframe( 0.0f, 1.0f ), new Keyframe( 0.5f, 0.0f ), new Keyframe( 1.0f, 1.0f ) );

    protected override void HandleAnimationUpdate()
    {
        m_AnimPivot.anchoredPosition = CalculateScreenPosition();
    }

    protected virtual Vector3 CalculateScreenPosition( bool uIPointer = false )
    {
        Vector3 worldPosition = GetPosition();
        float animRatio = m_AnimCurve.Evaluate( m_Ratio );

        Vector3 offset = Vector3.Lerp( m_StartOffset, m_EndOffset, animRatio );
        Vector3 finalPosition = worldPosition + offset;

        return m_CameraMgr.MainCamera.WorldToUI( finalPosition, m_UI.CanvasRT, uIPointer );
    }
}
