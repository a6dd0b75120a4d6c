/*
 * Flashes a UI element by fading its CanvasGroup alpha along a curve, scaled by the element's
 * current visibility.
 */
using UnityEngine;

namespace LanreTec
{
	public class UIFadeAnimWidget : AUIAnimWidget
	{
		[SerializeField] private AnimationCurve m_AlphaCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		protected override void HandleAnimation(float ratio)
		{
			m_Group.alpha = m_CurrentVisibility * m_AlphaCurve.Evaluate(ratio);
		}
	}
}
