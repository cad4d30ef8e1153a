/*
 * Base for click handling that turns a pointer click, or an attached Button's onClick, into one
 * OnPointerClicked call. When a Button is present only its onClick path raises the click;
 * otherwise a click is dropped if the element moved since the press or its Selectable is not
 * interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex {
	public class OnClickedEventTrigger : UnityEngine.EventSystems.EventTrigger {
		protected float pressedStartTime = 0;
		protected Vector3 pressedPosition;
		protected bool isButton;
		protected Button button;

		protected virtual void OnEnable() {
			// button stays set after the first enable, so the listener is added only once.
			if(button != null) {
				return;
			}
			button = GetComponent<Button>();
			isButton = button != null;
			if(isButton) {
				button.onClick.AddListener(OnButtonClick);
			}
		}

		private void OnButtonClick() {
			OnPointerClicked(null);
		}
		
		protected bool CheckIgnore() {
			Selectable selectable = gameObject.GetComponent<Selectable>();
			
			if(selectable != null && !selectable.IsInteractable()) {
				return true;
			}
			
			return false;
		}
		
		protected bool IsInRange() {
			// Compares the element's own position at press time with now: pressed at y 100 and
			// scrolled to y 120 gives 20 > 15, so the click is ignored.
			if((pressedPosition - transform.position).magnitude > 15f) {
				return false;
			}
			return true;
		}
		
		public override void OnPointerClick(PointerEventData eventData) {
			if(isButton) return;
			if(!IsInRange()) return;
			if(CheckIgnore()) return;
			OnPointerClicked(eventData);
		}

		public virtual void OnPointerClicked(PointerEventData eventData) {
		}

		public override void OnPointerDown(PointerEventData eventData) {
			pressedPosition = transform.position;
			pressedStartTime = UnityEngine.Time.time;
		}

		public override void OnBeginDrag(PointerEventData eventData) {
		}
		
		public override void OnEndDrag(PointerEventData eventData) {
		}
	}
}
