/*
 * Base for UI elements shown and hidden through a required CanvasGroup, either instantly or, when
 * m_UseFade is set, by fading alpha over time. Show and Hide set a target visibility and update
 * the group's raycast and interactable flags. With fading on, Update steps the current visibility
 * toward the target and raises OnShown or OnHidden on arrival; otherwise visibility jumps at once
 * and the event fires straight away. Subclasses hook in through the Handle methods.
 */
using System;
using UnityEngine;
using LanreTec;

namespace LanreTec
{
	[RequireComponent(typeof(CanvasGroup))]
	public abstract class AUIBehaviour : CachedMonoBehaviour
	{
		[SerializeField] protected CanvasGroup m_Group = null;
		/// <summary>
		/// x is the fade-in duration in seconds and y the fade-out duration, as UpdateVisibility
		/// chooses them.
		/// </summary>
		[SerializeField, Conditional("m_UseFade")] protected Vector2 m_FadeDurations = Vector2.one;
		[SerializeField, Space] protected bool m_UseFade = false;

		public readonly AEvent<AUIBehaviour> OnShown = new AEvent<AUIBehaviour>();
		public readonly AEvent<AUIBehaviour> OnHidden = new AEvent<AUIBehaviour>();

		protected float m_PrevVisibility = 0f;
		protected float m_TargetVisibility = 1f;
		protected float m_CurrentVisibility = 0f;

		protected readonly AEventBinder m_Binder = new AEventBinder();

		[System.NonSerialized]
		private RectTransform m_RectTransform = null;

		public RectTransform RectTransform
		{
			get
			{
				if (m_RectTransform == null)
					m_RectTransform = transform as RectTransform;

				return m_RectTransform;
			}
		}

		public bool IsVisible => m_CurrentVisibility > 0f;

		protected virtual void Awake()
		{
			FindReferences();
		}

		protected virtual void Update()
		{
			if (m_UseFade)
				UpdateVisibility();
		}

		public void Initialize(bool initializeVisible = true)
		{
			// Dropping a fading element to zero alpha without an OnHidden event makes the
			// following Show fade it in instead of appearing at full alpha.
			if (m_UseFade && initializeVisible)
				Hide(force: true, sendEvent: false);

			HandleInitialization();
			SetVisibility(initializeVisible, force: false);
		}
		protected virtual void HandleInitialization() { }

		public void Uninitialize()
		{
			Hide(force: false);
			m_Binder.Unbind();

			HandleUninitialization();
		}
		protected virtual void HandleUninitialization() { }

		public void SetVisibility(bool set, bool force = false, bool sendEvent = true)
		{
			if (set)
				Show(force, sendEvent);

			else
				Hide(force, sendEvent);
		}

		public void Show(bool force = false, bool sendEvent = true)
		{
			HandleShow();

			m_TargetVisibility = 1f;
			UpdateRaycastBlock();

			if (m_Group != null)
				m_Group.interactable = true;

			// With fading on and no force, only the target changes; the fade and OnShown come over
			// later Update calls.
			if (!m_UseFade || force)
			{
				ForceVisibility(1f);

				if (sendEvent)
					OnShown.Invoke(this);
			}
		}
		protected virtual void HandleShow() { }


		public void Hide(bool force = false, bool sendEvent = true)
		{
			HandleHide();

			m_TargetVisibility = 0f;
			UpdateRaycastBlock();

			if (m_Group != null)
				m_Group.interactable = false;

			if (!m_UseFade || force)
			{
				ForceVisibility(0f);

				if (sendEvent)
					OnHidden.Invoke(this);
			}
		}

		protected virtual bool IsRaycastBlockEnabled() => m_TargetVisibility > 0f;

		protected void UpdateRaycastBlock()
		{
			bool set = IsRaycastBlockEnabled();
			if (m_Group != null)
				m_Group.blocksRaycasts = set;
		}

		protected virtual void HandleHide() { }

		private void UpdateVisibility()
		{
			m_PrevVisibility = m_CurrentVisibility;

			if (m_CurrentVisibility != m_TargetVisibility)
			{
				float dir = Mathf.Sign(m_TargetVisibility - m_CurrentVisibility);
				float dur = dir > 0 ? m_FadeDurations.x : m_FadeDurations.y;
				// Avoids dividing by zero when a duration is zero; the resulting huge step is
				// clamped, so the fade finishes in one frame.
				dur += float.Epsilon;

				// Example: fading in with x = 0.5 and a 0.02 s frame adds 0.04 per frame, reaching
				// 1 after 25 frames.
				var diff = dir * (Time.deltaTime / dur);
				var next = m_CurrentVisibility + diff;

				m_CurrentVisibility = next;
				m_CurrentVisibility = Mathf.Clamp01(m_CurrentVisibility);

				HandleVisibilityUpdate(m_CurrentVisibility);

				// Fires only on the frame the target is reached, since m_PrevVisibility still
				// holds the value from before this step.
				if (m_CurrentVisibility == m_TargetVisibility && m_PrevVisibility != m_CurrentVisibility)
				{
					if (m_CurrentVisibility == 1f)
						OnShown.Invoke(this);

					else if (m_CurrentVisibility == 0f)
						OnHidden.Invoke(this);
				}
			}
		}

		protected void ForceVisibility(float value)
		{
			m_PrevVisibility = value;
			m_CurrentVisibility = value;
			m_TargetVisibility = value;

			HandleVisibilityUpdate(value);
		}

		protected virtual void HandleVisibilityUpdate(float progress)
		{
			m_Group.alpha = progress;
		}

		private void OnValidate()
		{
			FindReferences();
		}

		protected virtual void FindReferences()
		{
			if (m_Group == null)
				m_Group = GetComponent<CanvasGroup>();
		}
	}
}
