/*
 * A component with an explicit lifetime. Initialize runs HandleInitialization and then initializes
 * the child modules in the order they were added; Uninitialize uninitializes the children in
 * reverse order, then runs HandleUninitialization and unbinds m_Binder. Both calls do nothing when
 * the module is already in the requested state, so a module initialized twice runs once. A child
 * added while its parent is initialized (or initializing) is initialized at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanreTec
{
	public abstract class AModule : CachedMonoBehaviour
	{
		protected readonly AEventBinder m_Binder = new AEventBinder();

		[System.NonSerialized]
		private readonly List<AModule> m_Modules = new List<AModule>();
		[System.NonSerialized]
		private bool m_IsInitialized = false;

		// ----------------------------------------------------------------------
		public void Initialize()
		{
			if (m_IsInitialized)
				return;

			// Set first, so that modules added by HandleInitialization initialize right away, in
			// the order they are added.
			m_IsInitialized = true;

			HandleInitialization();

			// Children registered by an earlier initialization are not added again.
			for (int i = 0; i < m_Modules.Count; i++)
			{
				if (m_Modules[i] != null)
					m_Modules[i].Initialize();
			}
		}
		protected virtual void HandleInitialization() { }

		public void Uninitialize()
		{
			if (!m_IsInitialized)
				return;

			for (int i = m_Modules.Count - 1; i >= 0; i--)
			{
				if (m_Modules[i] != null)
					m_Modules[i].Uninitialize();
			}

			HandleUninitialization();
			m_Binder.Unbind();

			m_IsInitialized = false;
		}
		protected virtual void HandleUninitialization() { }

		protected void TryInitialize()
		{
			if (!m_IsInitialized)
				Initialize();
		}

		protected void TryUninitialize()
		{
			if (m_IsInitialized)
				Uninitialize();
		}

		// ----------------------------------------------------------------------
		protected void AddModule(AModule module)
		{
			if (module == null || m_Modules.Contains(module))
				return;

			m_Modules.Add(module);

			if (m_IsInitialized)
				module.Initialize();
		}

		protected T CreateChildModule<T>() where T : AModule
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.SetParent(Transform, false);

			var module = go.AddComponent<T>();
			AddModule(module);

			return module;
		}
	}
}
