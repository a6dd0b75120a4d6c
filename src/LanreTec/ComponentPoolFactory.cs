/*
 * Builds a new GameObject named after the template with "Pool" appended, adds a ComponentPool to
 * it and initializes that pool with the template, starting count and root-level flag.
 */
using UnityEngine;

namespace LanreTec
{
	public static class ComponentPoolFactory
	{
		public static ComponentPool Create(APoolable template, int initialCount = 4, bool spawnAtRootLevel = false)
		{
			var go = new GameObject();
			go.name = template.gameObject.name + "Pool";

			var pool = go.AddComponent<ComponentPool>();
			pool.Initialize(template, initialCount, spawnAtRootLevel);

			return pool;
		}
	}
}
