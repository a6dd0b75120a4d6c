/*
 * A state machine with at most one active state. TransitionTo leaves the current state and enters
 * the next one; Reset leaves the current state so that none is active. Each state owns a child
 * machine for its sub-states; adding a state links that child machine to this one, so
 * OnHierarchyAboutToChange reports the id of a state about to be entered anywhere below, raised on
 * the child machine first and then on each machine above it.
 */
using System.Collections.Generic;

namespace LanreTec
{
	public class FSM
	{
		/// <summary>
		/// No state is active.
		/// </summary>
		public const int NO_STATE = -1;

		public readonly AEvent<int> OnHierarchyAboutToChange = new AEvent<int>();

		private readonly List<AState> m_States = new List<AState>();
		private AState m_CurrentState = null;
		private FSM m_Parent = null;

		public int CurrentStateId => m_CurrentState != null ? m_CurrentState.Id : NO_STATE;

		// ----------------------------------------------------------------------
		/// <summary>
		/// Registers a state. A state with the id of one already added replaces it, so adding the
		/// same states again (or new objects for the same ids) leaves one state per id.
		/// </summary>
		public void AddState(AState state)
		{
			int index = m_States.FindIndex(s => s.Id == state.Id);

			if (index >= 0)
				m_States[index] = state;

			else
				m_States.Add(state);

			state.SubStates.m_Parent = this;
		}

		public void TransitionTo(AState nextState)
		{
			if (!m_States.Contains(nextState))
				AddState(nextState);

			RaiseHierarchyAboutToChange(nextState.Id);

			AState prevState = m_CurrentState;
			// Cleared before leaving, so a transition started from a leave handler cannot leave the
			// same state twice.
			m_CurrentState = null;

			if (prevState != null)
				prevState.Leave(nextState);

			// Nothing runs after Enter, so a transition made while entering stands.
			m_CurrentState = nextState;
			nextState.Enter(prevState);
		}

		public void Reset()
		{
			AState prevState = m_CurrentState;
			m_CurrentState = null;

			if (prevState != null)
				prevState.Leave(null);
		}

		// ----------------------------------------------------------------------
		public void Update()
		{
			if (m_CurrentState != null)
				m_CurrentState.Update();
		}

		public void FixedUpdate()
		{
			if (m_CurrentState != null)
				m_CurrentState.FixedUpdate();
		}

		private void RaiseHierarchyAboutToChange(int stateId)
		{
			OnHierarchyAboutToChange.Invoke(stateId);

			if (m_Parent != null)
				m_Parent.RaiseHierarchyAboutToChange(stateId);
		}
	}
}
