/*
 * An event with one argument. A listener takes the argument or, bound through the parameterless
 * form, ignores it. Invoke calls the listeners bound when it starts, in the order they were
 * bound, except those unbound meanwhile.
 */
using System;
using System.Collections.Generic;

namespace LanreTec
{
	public class AEvent<T>
	{
		private readonly List<Delegate> m_Listeners = new List<Delegate>();

		public void Invoke(T arg)
		{
			var listeners = m_Listeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				// A listener unbound by an earlier one during this call is skipped.
				if (!m_Listeners.Contains(listeners[i]))
					continue;

				if (listeners[i] is Action<T> withArg)
					withArg(arg);

				else
					((Action)listeners[i])();
			}
		}

		internal void Add(Delegate listener)
		{
			m_Listeners.Add(listener);
		}

		internal void Remove(Delegate listener)
		{
			m_Listeners.Remove(listener);
		}
	}
}
