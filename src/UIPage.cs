using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalledex
{
	/// <summary>
	/// Pager over the children of its "Content": the pages sit side by side, one page width
	/// (the width of this object) apart, and Content slides so that the current page fills the
	/// view. A drag of more than a fifth of a page turns one page that way; a shorter drag
	/// springs back.
	/// </summary>
	public class UIPage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// How fast Content slides to a page that was set without immediate.
		/// </summary>
		public float speed = 10f;

		/// <summary>
		/// Raised by SetPage with (TotalPageCount, CurrentPageIndex).
		/// </summary>
		public event Action<int, int> OnPageChanged;

		RectTransform content;
		int currentPageIndex;
		float targetX;
		bool moving;
		float dragStartX;

		RectTransform Content
		{
			get
			{
				if (content == null)
				{
					GameObject go = Util.GetChildRecursion(gameObject, "Content");
					content = go != null ? go.transform as RectTransform : null;
				}
				return content;
			}
		}

		float PageWidth
		{
			get
			{
				RectTransform rectTransform = transform as RectTransform;
				return rectTransform != null ? rectTransform.rect.width : 0f;
			}
		}

		public int TotalPageCount
		{
			get { return Content != null ? Content.childCount : 0; }
		}

		public int CurrentPageIndex
		{
			get { return currentPageIndex; }
		}

		/// <summary>
		/// Shows the page at index, clamped to the pages there are: at once when immediate is set,
		/// otherwise by sliding over the next frames. With no page nothing happens.
		/// </summary>
		public void SetPage(int index, bool immediate)
		{
			int count = TotalPageCount;
			if (count < 1)
			{
				return;
			}
			index = Mathf.Clamp(index, 0, count - 1);
			LayoutPages();

			currentPageIndex = index;
			targetX = -index * PageWidth;
			moving = !immediate;
			if (immediate)
			{
				Content.anchoredPosition = new Vector2(targetX, Content.anchoredPosition.y);
			}

			if (OnPageChanged != null)
			{
				OnPageChanged(count, index);
			}
		}

		void LayoutPages()
		{
			float width = PageWidth;
			for (int i = 0; i < Content.childCount; ++i)
			{
				RectTransform page = Content.GetChild(i) as RectTransform;
				if (page != null)
				{
					page.anchoredPosition = new Vector2(i * width, page.anchoredPosition.y);
				}
			}
		}

		void Update()
		{
			if (!moving)
			{
				return;
			}
			// Unscaled time, so pages still turn while a panel has paused the game.
			Vector2 pos = Content.anchoredPosition;
			pos.x = Mathf.Lerp(pos.x, targetX, Mathf.Clamp01(Time.unscaledDeltaTime * speed));
			if (Mathf.Abs(pos.x - targetX) < 1f)
			{
				pos.x = targetX;
				moving = false;
			}
			Content.anchoredPosition = pos;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (Content == null)
			{
				return;
			}
			moving = false;
			dragStartX = Content.anchoredPosition.x;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (Content == null)
			{
				return;
			}
			Vector2 pos = Content.anchoredPosition;
			pos.x += eventData.delta.x;
			Content.anchoredPosition = pos;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (Content == null)
			{
				return;
			}
			float moved = Content.anchoredPosition.x - dragStartX;
			int index = currentPageIndex;
			// Dragging left shows the next page, dragging right the previous one.
			if (moved < -PageWidth * 0.2f)
			{
				index++;
			}
			else if (moved > PageWidth * 0.2f)
			{
				index--;
			}
			SetPage(index, false);
		}
	}
}
