/*
 * Wraps a required Unity UI Button and re-raises its clicks, pointer enter, exit, down and up, and
 * selection as events, tracking whether the pointer is held. Initializing it subscribes to the
 * app's input-mode changes so raycast blocking is recomputed. Raycasts are blocked only while the
 * button is meant to be visible and input is in pointer mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LanreTec
{
	[RequireComponent(typeof(Button))]
	public class UIButton : AUIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler
	{
		public readonly AEvent OnClicked = new AEvent();
		public readonly AEvent<UIButton> OnEnter = new AEvent<UIButton>();
		public readonly AEvent OnDown = new AEvent();
		public readonly AEvent OnUp = new AEvent();
		public readonly AEvent<UIButton> OnExit = new AEvent<UIButton>();
		public readonly AEvent<UIButton> OnSelected = new AEvent<UIButton>();

		[SerializeField] protected Button m_Button = null;

		public bool IsHeld { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			m_Button.onClick.AddListener(HandleButtonClicked);
		}

		/// <summary>
		/// Removes the listener added in Awake so the Button stops calling this component once it
		/// is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			m_Button.onClick.RemoveListener(HandleButtonClicked);
		}

		protected override void HandleInitialization()
		{
			base.HandleInitialization();

			// Bound through m_Binder, so Uninitialize removes this subscription.
			m_Binder.Bind<EInputMode>(ASISingleton<AppManager>.Instance.Input.OnInputModeChanged, HandleInputModeChange);
		}

		protected virtual void HandleButtonClicked()
		{
			OnClicked.Invoke();
		}

		public void SetInteractable(bool set)
		{
			m_Button.interactable = set;
		}

		public bool IsInteractable()
		{
			return m_Button.interactable;
		}

		protected override void FindReferences()
		{
			base.FindReferences();

			if (m_Button == null)
				m_Button = GetComponent<Button>();
		}

		#region pointer events

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			OnEnter.Invoke(this);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Stays true until OnPointerUp clears it.
			IsHeld = true;

			OnDown.Invoke();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			IsHeld = false;

			OnUp.Invoke();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			OnExit.Invoke(this);
		}

		public void OnSelect(BaseEventData eventData)
		{
			OnSelected.Invoke(this);
		}

		#endregion

		#region Raycast 

		private void HandleInputModeChange(EInputMode mode)
		{
			UpdateRaycastBlock();
		}

		protected override bool IsRaycastBlockEnabled()
		{
			return base.IsRaycastBlockEnabled() && ASISingleton<AppManager>.Instance.Input.CurrentMode == EInputMode.Pointer;
		}

		#endregion
	}
}
