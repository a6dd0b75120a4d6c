/*
 * MonoBehaviour that looks its transform up once and keeps it, for components that use their
 * transform every frame.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class CachedMonoBehaviour : MonoBehaviour
	{
		[System.NonSerialized]
		private Transform m_Transform = null;

		public Transform Transform
		{
			get
			{
				if (m_Transform == null)
					m_Transform = transform;

				return m_Transform;
			}
		}
	}
}
