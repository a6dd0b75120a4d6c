/*
 * An object that a ComponentPool hands out and takes back. While spawned it runs HandleUpdate every
 * frame; Despawn returns it to its pool (or destroys it when it has none).
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class APoolable : CachedMonoBehaviour
	{
		[System.NonSerialized]
		private ComponentPool m_Pool = null;
		[System.NonSerialized]
		private bool m_IsSpawned = false;

		internal void SetPool(ComponentPool pool)
		{
			m_Pool = pool;
		}

		protected virtual void HandleSpawn() { }

		protected void Despawn()
		{
			if (!m_IsSpawned)
				return;

			m_IsSpawned = false;

			if (m_Pool != null)
				m_Pool.Release(this);

			else
				Destroy(gameObject);
		}

		private void Update()
		{
			if (m_IsSpawned)
				HandleUpdate();
		}
		protected virtual void HandleUpdate() { }
	}
}
