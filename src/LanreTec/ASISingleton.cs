/*
 * Self-instantiating singleton module: Instance finds the one T in the scene or creates it on a new
 * GameObject named after the type, keeps it across scene loads and makes sure it is initialized.
 * While the application quits, Instance returns null instead of creating a new one.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class ASISingleton<T> : AModule where T : ASISingleton<T>
	{
		private static T s_Instance = null;

		[System.NonSerialized]
		private bool m_IsQuitting = false;

		public static T Instance
		{
			get
			{
				// A destroyed instance compares equal to null, so only a live one that is quitting
				// is checked here.
				if (s_Instance != null && s_Instance.m_IsQuitting)
					return null;

				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<T>();

					if (s_Instance == null)
						s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();

					DontDestroyOnLoad(s_Instance.gameObject);

					// s_Instance is set before initializing, so modules created during the
					// initialization reach this same instance.
					s_Instance.TryInitialize();
				}

				return s_Instance;
			}
		}

		private void OnApplicationQuit()
		{
			m_IsQuitting = true;
		}
	}
}
