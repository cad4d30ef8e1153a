/*
 * Extends the click trigger with per-element handler delegates, a key/value store for caller data,
 * and forwarding of drag and scroll events to an enclosing ScrollRect. The nearest ScrollRect at
 * or above the element is looked up once Start has run and again on each later enable, unless a
 * different one was assigned by hand. Each event-system callback calls its delegate when one is
 * set, and pointer down and up are dropped while a Selectable on the object is not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jalledex {
	public class EventTrigger : OnClickedEventTrigger {
		/// <summary>
		/// Created on the first AddUserData call; until then reads return default and removals or
		/// clears do nothing.
		/// </summary>
		private Dictionary<string, object> userDatas;
		public ScrollRect scrollView;

		public void AddUserData(string key, object data) {
			if (userDatas == null) {
				userDatas = new Dictionary<string, object>();
			}
			// Indexer assignment, so adding an existing key replaces its value instead of
			// throwing.
			userDatas[key] = data;
		}

		public T GetUserData<T>(string key) {
			if (userDatas == null) {
				return default(T);
			}
			object data = null;
			userDatas.TryGetValue(key, out data);
			// The stored object is cast straight to T, so T must match the type that was added. A
			// missing key gives default(T).
			return data == null ? default(T) : (T)data;
		}

		public void RemoveUserData(string key) {
			if (userDatas != null) userDatas.Remove(key);
		}

		public void ClearUserData() {
			if (userDatas != null) userDatas.Clear();
		}

		private Transform mTrans;
		private ScrollRect mScroll;
		/// <summary>
		/// mAutoFind marks scrollView as found by lookup rather than set by hand; mStarted holds
		/// back lookups until Start has run.
		/// </summary>
		private bool mAutoFind;
		private bool mStarted;

		public delegate void PointerHandler(EventTrigger t, PointerEventData p);

		public PointerHandler onClicked;
		public PointerHandler onPressed;
		public PointerHandler onReleased;
		public PointerHandler onDragged;
		public PointerHandler onEndDragged;
		public PointerHandler onDropped;
		public PointerHandler onPointerEnter;
		public PointerHandler onPointerExit;

		public Action<EventTrigger, AxisEventData> onMoved;
		public Action<EventTrigger, BaseEventData> onUpdateSelect;
		public Action<EventTrigger, BaseEventData> onSelected;
		public Action<EventTrigger, BaseEventData> onDeselected;

		protected override void OnEnable() {
			base.OnEnable();

			mTrans = transform;
			// On first activation OnEnable runs before Start, so the first lookup is left to
			// Start; later enables, for example after reparenting, look again when the view was
			// auto-found or none is cached.
			if (mStarted && (mAutoFind || mScroll == null)) FindScrollView();
		}

		private void Start() {
			mStarted = true;
			FindScrollView();
		}

		/// <summary>
		/// Automatically find the scroll view.
		/// </summary>
		void FindScrollView() {
			ScrollRect scrollRect = mTrans.GetComponentInParent<ScrollRect>();

			// Replace when nothing is assigned or a previously auto-found view differs from the
			// current parent; an assigned view equal to the found one is also treated as
			// auto-found, while a different hand-set view is kept and never replaced.
			if (scrollView == null || (mAutoFind && scrollView != scrollRect)) {
				scrollView = scrollRect;
				mAutoFind = true;
			} else if (scrollView == scrollRect) {
				mAutoFind = true;
			}
			mScroll = scrollView;
		}

		/// <summary>
		/// Raising these events.
		/// </summary>

		override public void OnPointerClicked(PointerEventData eventData) {
			if (onClicked != null) {
				// eventData is null when the click arrives through an attached Button's onClick.
				onClicked(this, eventData);
			}
		}

		public override void OnPointerDown(PointerEventData eventData) {
			// The base call records the press position that is later used to reject clicks after
			// the element has moved.
			base.OnPointerDown(eventData);
			if (onPressed != null) {
				if (CheckIgnore()) return;
				onPressed(this, eventData);
			}
		}

		public override void OnPointerUp(PointerEventData eventData) {
			if (onReleased != null) {
				if (CheckIgnore()) return;
				onReleased(this, eventData);
			}
		}

		public override void OnPointerEnter(PointerEventData eventData) {
			if (onPointerEnter != null) {
				onPointerEnter(this, eventData);
			}
		}

		public override void OnPointerExit(PointerEventData eventData) {
			if (onPointerExit != null) {
				onPointerExit(this, eventData);
			}
		}

		public override void OnMove(AxisEventData eventData) {
			if (onMoved != null) {
				onMoved(this, eventData);
			}
		}

		public override void OnSelect(BaseEventData eventData) {
			if (onSelected != null) {
				onSelected(this, eventData);
			}
		}
		
		public override void OnDeselect(BaseEventData eventData) {
			if (onDeselected != null) {
				onDeselected(this, eventData);
			}
		}

		public override void OnUpdateSelected(BaseEventData eventData) {
			if (onUpdateSelect != null) {
				onUpdateSelect(this, eventData);
			}
		}

		public override void OnDrag(PointerEventData eventData) {
			if (onDragged != null) onDragged(this, eventData);
			// Forwarded even when no drag handler is set, so dragging over this element still
			// scrolls its list.
			if (scrollView) scrollView.OnDrag(eventData);
		}

		public override void OnDrop(PointerEventData eventData) {
			if (onDropped != null) onDropped(this, eventData);
		}

		public override void OnBeginDrag(PointerEventData eventData) {
			base.OnBeginDrag(eventData);

			if(scrollView) {
				scrollView.OnBeginDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData) {
			base.OnEndDrag(eventData);

			if (onEndDragged != null) onEndDragged(this, eventData);

			if(scrollView) {
				scrollView.OnEndDrag(eventData);
			}
		}

		public override void OnInitializePotentialDrag(PointerEventData eventData) {
			if (scrollView) {
				scrollView.OnInitializePotentialDrag(eventData);
			}
		}

		public override void OnScroll(PointerEventData eventData) {
			if(scrollView) {
				scrollView.OnScroll(eventData);
			}
		}
	}
}
