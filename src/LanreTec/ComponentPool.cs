/*
 * Keeps inactive copies of a template APoolable under its own object; a despawned copy is
 * deactivated and put back under the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanreTec
{
	public class ComponentPool : MonoBehaviour
	{
		private APoolable m_Template = null;

		private readonly Stack<APoolable> m_Free = new Stack<APoolable>();

		public void Initialize(APoolable template, int initialCount, bool spawnAtRootLevel)
		{
			m_Template = template;

			for (int i = 0; i < initialCount; i++)
				m_Free.Push(CreateInstance());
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
