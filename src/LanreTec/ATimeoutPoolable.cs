/*
 * Returns a pooled object to its pool after m_TimeoutDelay seconds: spawning resets the timer, and
 * each update checks it before adding the frame time, so despawning comes one frame after the
 * delay is passed.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class ATimeoutPoolable : APoolable
	{
		[SerializeField] protected float m_TimeoutDelay = 3f;

		protected float m_TimeoutTimer { get; private set; }

		protected override void HandleSpawn()
		{
			base.HandleSpawn();

			m_TimeoutTimer = 0f;
		}

		protected override void HandleUpdate()
		{
			UpdateTimeoutTimer();
		}

		private void UpdateTimeoutTimer()
		{
			if (m_TimeoutTimer > m_TimeoutDelay)
				Despawn();

			m_TimeoutTimer += Time.deltaTime;
		}
	}
}
