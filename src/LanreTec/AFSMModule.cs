/*
 * A module that runs a state machine: Unity's Update and FixedUpdate tick the active state (and
 * through it the active sub-states). Uninitializing leaves the active state and unbinds
 * m_StateBinder.
 */
using UnityEngine;

namespace LanreTec
{
	public abstract class AFSMModule : AModule
	{
		[System.NonSerialized]
		private readonly FSM m_FSM = new FSM();

		protected readonly AEventBinder m_StateBinder = new AEventBinder();

		public FSM FSM => m_FSM;

		protected override void HandleUninitialization()
		{
			m_StateBinder.Unbind();
			m_FSM.Reset();

			base.HandleUninitialization();
		}

		private void Update()
		{
			m_FSM.Update();
		}

		private void FixedUpdate()
		{
			m_FSM.FixedUpdate();
		}
	}
}
