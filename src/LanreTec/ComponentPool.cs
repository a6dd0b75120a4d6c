/*
 * Keeps inactive copies of a template APoolable under its own object. Spawn activates a free copy
 * (making a new one when none is left), at the root of the scene when spawnAtRootLevel is set;
 * a despawned copy is deactivated and put back under the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanreTec
{
	public class ComponentPool : MonoBehaviour
	{
		private APoolable m_Template = null;
		private bool m_SpawnAtRootLevel = false;

		private readonly Stack<APoolable> m_Free = new Stack<APoolable>();

		public void Initialize(APoolable template, int initialCount, bool spawnAtRootLevel)
		{
			m_Template = template;
			m_SpawnAtRootLevel = spawnAtRootLevel;

			for (int i = 0; i < initialCount; i++)
				m_Free.Push(CreateInstance());
		}

		public APoolable Spawn()
		{
			var instance = m_Free.Count > 0 ? m_Free.Pop() : CreateInstance();

			if (m_SpawnAtRootLevel)
				instance.transform.SetParent(null, true);

			instance.Spawn();

			return instance;
		}

		internal void Release(APoolable instance)
		{
			instance.gameObject.SetActive(false);
			instance.transform.SetParent(transform, false);

			m_Free.Push(instance);
		}

		private APoolable CreateInstance()
		{
			var instance = Instantiate(m_Template, transform);
			instance.gameObject.SetActive(false);
			instance.SetPool(this);

			return instance;
		}
	}
}
