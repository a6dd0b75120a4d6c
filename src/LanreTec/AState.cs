/*
 * One state of an FSM, identified by Id, with its own FSM of sub-states. Entering runs HandleEnter;
 * leaving first resets the sub-state machine, then runs HandleLeave and unbinds m_Binder. Update
 * and FixedUpdate run the state's handler and then its active sub-state.
 */
namespace LanreTec
{
	public abstract class AState
	{
		private readonly int m_Id;
		// Created with the state, so constructors can already add sub-states.
		private readonly FSM m_FSM = new FSM();

		protected readonly AEventBinder m_Binder = new AEventBinder();

		public int Id => m_Id;
		protected FSM FSM => m_FSM;
		internal FSM SubStates => m_FSM;

		protected AState(int id)
		{
			m_Id = id;
		}

		// ----------------------------------------------------------------------
		internal void Enter(AState prevState)
		{
			HandleEnter(prevState);
		}
		protected virtual void HandleEnter(AState prevState) { }

		internal void Leave(AState nextState)
		{
			m_FSM.Reset();

			HandleLeave(nextState);
			m_Binder.Unbind();
		}
		protected virtual void HandleLeave(AState nextState) { }

		internal void Update()
		{
			HandleUpdate();
			m_FSM.Update();
		}
		protected virtual void HandleUpdate() { }

		internal void FixedUpdate()
		{
			HandleFixedUpdate();
			m_FSM.FixedUpdate();
		}
		protected virtual void HandleFixedUpdate() { }
	}
}
