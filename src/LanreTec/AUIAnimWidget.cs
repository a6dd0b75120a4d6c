/*
 * A UI element that animates while visible: each frame it hands HandleAnimation a ratio that runs
 * from 0 to 1 and back over m_AnimDuration seconds of unscaled time, starting from 0 when shown.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class AUIAnimWidget : AUIBehaviour
	{
		[SerializeField] protected float m_AnimDuration = 1f;

		private float m_AnimTimer = 0f;

		protected override void Update()
		{
			base.Update();

			if (IsVisible)
			{
				m_AnimTimer += Time.unscaledDeltaTime;
				HandleAnimation(Mathf.PingPong(m_AnimTimer / m_AnimDuration, 1f));
			}
		}

		protected override void HandleShow()
		{
			base.HandleShow();

			m_AnimTimer = 0f;
		}

		protected abstract void HandleAnimation(float ratio);
	}
}
