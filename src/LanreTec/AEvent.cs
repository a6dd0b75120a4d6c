/*
 * An event without arguments. Listeners are added and removed through an AEventBinder; Invoke calls
 * the listeners bound when it starts, in the order they were bound, except those unbound meanwhile.
 */
using System;
using System.Collections.Generic;

namespace LanreTec
{
	public class AEvent
	{
		private readonly List<Action> m_Listeners = new List<Action>();

		public void Invoke()
		{
			var listeners = m_Listeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				// A listener unbound by an earlier one during this call is skipped.
				if (m_Listeners.Contains(listeners[i]))
					listeners[i]();
			}
		}

		internal void Add(Action listener)
		{
			m_Listeners.Add(listener);
		}

		internal void Remove(Action listener)
		{
			m_Listeners.Remove(listener);
		}
	}
}
