/*
 * Scales a RectTransform between its starting scale and that scale plus m_ScaleOffset, shaped by a
 * curve, using the ratio the base widget passes in.
 */
using UnityEngine;

namespace LanreTec
{
	public class UIScaleAnimWidget : AUIAnimWidget
	{
		[SerializeField] private AnimationCurve m_AnimCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		/// <summary>
		/// The Vector2 default converts to (.7, .4, 0), so depth scale is left alone.
		/// </summary>
		[SerializeField] private Vector3 m_ScaleOffset = new Vector2(.7f, .4f);
		[Space]
		[SerializeField] protected RectTransform m_AnimTransform = null;

		private Vector3 m_InitialScale = Vector3.one;

		protected override void Awake()
		{
			base.Awake();

			m_InitialScale = m_AnimTransform.localScale;
		}

		protected override void HandleAnimation(float ratio)
		{
			var ev = m_AnimCurve.Evaluate(ratio);
			// Example: from scale (1, 1, 1) at ratio 0.5 the default ease gives 0.5, so the scale
			// becomes (1.35, 1.2, 1).
			var targetScale = Vector3.Lerp(m_InitialScale, m_InitialScale + m_ScaleOffset, ev);

			m_AnimTransform.localScale = targetScale;
		}
	}
}
