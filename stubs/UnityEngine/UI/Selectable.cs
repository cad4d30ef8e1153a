// Engine stand-in: UnityEngine.UI.Selectable, the base of the controls. It takes pointer down/up,
// enter/exit and select events; it can be used when it is active, interactable, and every
// CanvasGroup above it (up to one that ignores its parents) is interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField]
		private bool m_Interactable = true;
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		/// <summary>The CanvasGroups above (and on) this object allow interaction.</summary>
		private bool GroupsAllowInteraction()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				bool ignoreParents = false;
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.isActiveAndEnabled) continue;
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) ignoreParents = true;
				}
				if (ignoreParents) break;
			}
			return true;
		}

		public virtual bool IsInteractable()
		{
			return GroupsAllowInteraction() && m_Interactable;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// Pressing an interactable control selects it.
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}

		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}
}
