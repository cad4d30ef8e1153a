// Engine stand-in: UnityEngine.UI.ScrollRect. Drags move the content's anchoredPosition along the
// allowed axes (kept inside the view when Clamped); normalizedPosition reads and sets the scroll
// position from the content and view rects. There is no inertia or elastic spring.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			/// <summary>
			/// Unity's enum also has Unrestricted as its first member, so these two values sit one
			/// lower than Unity's.
			/// </summary>
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private bool m_Horizontal = true;
		[SerializeField]
		private bool m_Vertical = true;
		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField]
		private float m_ScrollSensitivity = 1.0f;
		[SerializeField]
		private RectTransform m_Viewport;
		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_PointerStartCursor = Vector2.zero;
		private Vector2 m_ContentStartPosition = Vector2.zero;
		private Vector2 m_Velocity;
		private bool m_Dragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			Vector2 delta = data.scrollDelta;
			// Down is positive for scroll events, while in UI system up is positive.
			delta.y *= -1;
			if (vertical && !horizontal)
			{
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
				delta.x = 0;
			}
			if (horizontal && !vertical)
			{
				if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
				delta.y = 0;
			}
			SetContentAnchoredPosition(m_Content != null ? m_Content.anchoredPosition + delta * m_ScrollSensitivity : delta);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || m_Content == null) return;
			// Screen position kept as is; Unity converts it into the view's local space with the
			// press camera, so here a drag moves the content by screen pixels whatever the canvas
			// scale.
			m_PointerStartCursor = eventData.position;
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging) return;
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || m_Content == null) return;
			Vector2 pointerDelta = eventData.position - m_PointerStartCursor;
			SetContentAnchoredPosition(m_ContentStartPosition + pointerDelta);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (m_Content == null) return;
			if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
			if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
			if (m_MovementType == MovementType.Clamped)
			{
				for (int axis = 0; axis < 2; axis++) position[axis] = ClampAxis(axis, position[axis]);
			}
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				// Fires at once on each change, while Unity sends onValueChanged from LateUpdate
				// after the position has moved.
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}

		/// <summary>Keeps the content covering the view along an axis (or inside it when smaller).</summary>
		private float ClampAxis(int axis, float anchored)
		{
			Vector2 viewMin, viewSize, contentMin, contentSize;
			GetBounds(out viewMin, out viewSize, out contentMin, out contentSize);
			float offset = anchored - m_Content.anchoredPosition[axis];
			float min = contentMin[axis] + offset;
			float hidden = contentSize[axis] - viewSize[axis];
			float lo = hidden > 0 ? viewMin[axis] - hidden : viewMin[axis];
			float hi = hidden > 0 ? viewMin[axis] : viewMin[axis] - hidden;
			float clamped = Mathf.Clamp(min, lo, hi);
			return anchored + (clamped - min);
		}

		/// <summary>View and content rectangles in the view's local space; the content is laid out in the view by its anchors.</summary>
		private void GetBounds(out Vector2 viewMin, out Vector2 viewSize, out Vector2 contentMin, out Vector2 contentSize)
		{
			Rect view = viewRect.rect;
			viewMin = view.min;
			viewSize = view.size;
			var c = m_Content;
			// Worked out from the content's anchors, sizeDelta and pivot as if its parent were the
			// view; Unity measures the content's actual corners in view space, so rotation, scale
			// or another parent are not taken into account here.
			contentSize = Vector2.Scale(c.anchorMax - c.anchorMin, viewSize) + c.sizeDelta;
			contentMin = viewMin + Vector2.Scale(c.anchorMin, viewSize) + c.anchoredPosition - Vector2.Scale(c.sizeDelta, c.pivot);
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private float GetNormalizedPosition(int axis)
		{
			if (m_Content == null) return 0;
			Vector2 viewMin, viewSize, contentMin, contentSize;
			GetBounds(out viewMin, out viewSize, out contentMin, out contentSize);
			if (contentSize[axis] <= viewSize[axis] || Mathf.Approximately(contentSize[axis], viewSize[axis]))
				return viewMin[axis] > contentMin[axis] ? 1 : 0;
			return (viewMin[axis] - contentMin[axis]) / (contentSize[axis] - viewSize[axis]);
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null) return;
			Vector2 viewMin, viewSize, contentMin, contentSize;
			GetBounds(out viewMin, out viewSize, out contentMin, out contentSize);
			float hiddenLength = contentSize[axis] - viewSize[axis];
			float contentBoundsMinPosition = viewMin[axis] - value * hiddenLength;
			float newAnchoredPosition = m_Content.anchoredPosition[axis] + contentBoundsMinPosition - contentMin[axis];
			Vector3 anchoredPosition = m_Content.anchoredPosition;
			if (Mathf.Abs(anchoredPosition[axis] - newAnchoredPosition) > 0.01f)
			{
				anchoredPosition[axis] = newAnchoredPosition;
				m_Content.anchoredPosition = anchoredPosition;
				m_Velocity[axis] = 0;
				m_OnValueChanged.Invoke(normalizedPosition);
			}
		}
	}
}
