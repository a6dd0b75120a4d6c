/*
 * An event with two arguments. Invoke calls the listeners bound when it starts, in the order they
 * were bound, except those unbound meanwhile.
 */
using System;
using System.Collections.Generic;

namespace LanreTec
{
	public class AEvent<T1, T2>
	{
		private readonly List<Action<T1, T2>> m_Listeners = new List<Action<T1, T2>>();

		public void Invoke(T1 arg1, T2 arg2)
		{
			var listeners = m_Listeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				// A listener unbound by an earlier one during this call is skipped.
				if (m_Listeners.Contains(listeners[i]))
					listeners[i](arg1, arg2);
			}
		}

		internal void Add(Action<T1, T2> listener)
		{
			m_Listeners.Add(listener);
		}

		internal void Remove(Action<T1, T2> listener)
		{
			m_Listeners.Remove(listener);
		}
	}
}
