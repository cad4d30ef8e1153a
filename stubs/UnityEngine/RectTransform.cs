// Engine stand-in: UnityEngine.RectTransform, a Transform laid out as a rectangle inside its parent's
// rectangle (anchors, pivot, anchored position, size delta).
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] internal Vector2 m_AnchoredPosition = Vector2.zero;
		[SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		// The parent's rectangle in the parent's local space; a root is laid out on the screen.
		Rect ParentRect()
		{
			RectTransform p = m_Parent as RectTransform;
			if (p != null) return p.rect;
			return new Rect(0f, 0f, 0f, 0f);
		}

		public Rect rect
		{
			get
			{
				Vector2 size;
				// A root that holds a Canvas always takes the screen size in this stub, even a
				// world-space one, unlike Unity, where a world-space canvas keeps the size set by
				// its sizeDelta.
				RectTransform p = m_Parent as RectTransform;
				if (p != null)
				{
					Rect pr = p.rect;
					size = new Vector2(m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y));
				}
				else if (m_GameObject != null && m_GameObject.GetComponent("Canvas") != null)
					size = new Vector2(Screen.width, Screen.height);
				else
					size = m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		// The point in the parent's space that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = AnchorReference();
			return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 v)
		{
			Vector2 a = AnchorReference();
			m_AnchoredPosition = new Vector2(v.x - a.x, v.y - a.y);
			m_LocalPosition = v;
		}
	}
}
