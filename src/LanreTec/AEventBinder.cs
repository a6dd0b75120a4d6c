/*
 * Binds listeners to events and remembers each binding, so that Unbind() removes them all at once
 * and Unbind(event, listener) removes one.
 */
using System;
using System.Collections.Generic;

namespace LanreTec
{
	public class AEventBinder
	{
		private struct Binding
		{
			public object Event;
			public Delegate Listener;
			public Action Remove;
		}

		private readonly List<Binding> m_Bindings = new List<Binding>();

		// ----------------------------------------------------------------------
		public void Bind(AEvent e, Action listener)
		{
			e.Add(listener);
			Record(e, listener, () => e.Remove(listener));
		}

		public void Bind<T>(AEvent<T> e, Action<T> listener)
		{
			e.Add(listener);
			Record(e, listener, () => e.Remove(listener));
		}

		/// <summary>
		/// Binds a listener that ignores the event's argument.
		/// </summary>
		public void Bind<T>(AEvent<T> e, Action listener)
		{
			e.Add(listener);
			Record(e, listener, () => e.Remove(listener));
		}

		public void Bind<T1, T2>(AEvent<T1, T2> e, Action<T1, T2> listener)
		{
			e.Add(listener);
			Record(e, listener, () => e.Remove(listener));
		}

		// ----------------------------------------------------------------------
		public void Unbind()
		{
			// Removed in reverse so that the last binding of a listener bound twice goes first.
			for (int i = m_Bindings.Count - 1; i >= 0; i--)
				m_Bindings[i].Remove();

			m_Bindings.Clear();
		}

		public void Unbind(AEvent e, Action listener)
		{
			UnbindOne(e, listener);
		}

		public void Unbind<T>(AEvent<T> e, Action<T> listener)
		{
			UnbindOne(e, listener);
		}

		public void Unbind<T>(AEvent<T> e, Action listener)
		{
			UnbindOne(e, listener);
		}

		// ----------------------------------------------------------------------
		private void Record(object e, Delegate listener, Action remove)
		{
			m_Bindings.Add(new Binding { Event = e, Listener = listener, Remove = remove });
		}

		private void UnbindOne(object e, Delegate listener)
		{
			for (int i = m_Bindings.Count - 1; i >= 0; i--)
			{
				if (m_Bindings[i].Event == e && m_Bindings[i].Listener.Equals(listener))
				{
					m_Bindings[i].Remove();
					m_Bindings.RemoveAt(i);
					return;
				}
			}
		}
	}
}
