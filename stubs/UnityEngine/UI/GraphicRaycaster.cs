// Engine stand-in: UnityEngine.UI.GraphicRaycaster. While enabled it finds, on its canvas, the
// raycast-target graphics under a screen point (laid out in screen space from the root canvas),
// topmost first; a disabled one leaves its canvas unclickable.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		/// <summary>
		/// Empty in this stub; Unity's BlockingObjects has None, TwoD, ThreeD and All.
		/// </summary>
		public enum BlockingObjects
		{
		}

		private Canvas canvas
		{
			get { return GetComponent<Canvas>(); }
		}

		public override int sortOrderPriority
		{
			get
			{
				var c = canvas;
				if (c != null && c.renderMode == RenderMode.ScreenSpaceOverlay) return c.EffectiveSortingOrder;
				return base.sortOrderPriority;
			}
		}

		public override int renderOrderPriority
		{
			get
			{
				var c = canvas;
				if (c != null && c.renderMode == RenderMode.ScreenSpaceOverlay) return c.EffectiveSortingOrder;
				return base.renderOrderPriority;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				var c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
					return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var c = canvas;
			if (c == null || !c.isActiveAndEnabled || Canvas.UnderDisabledCanvas(c.transform)) return;
			var graphics = new List<Graphic>();
			Graphic.CollectGraphics(c, graphics);
			Vector2 point = eventData.position;
			var cam = eventCamera;
			var hits = new List<Graphic>();
			for (int i = 0; i < graphics.Count; i++)
			{
				var g = graphics[i];
				if (!g.raycastTarget) continue;
				Rect r;
				if (!RectTransformUtility.TryGetScreenRect(g.transform, out r))
				{
					if (g.rectTransform == null || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, point, cam)) continue;
				}
				else if (!r.Contains(point))
				{
					continue;
				}
				if (g.Raycast(point, cam)) hits.Add(g);
			}
			// Later graphics are drawn on top.
			for (int i = hits.Count - 1; i >= 0; i--)
			{
				var g = hits[i];
				// sortingLayer is fixed at 0 here, while Unity passes the canvas's sortingLayerID,
				// and depth is the index in drawing order rather than Unity's canvasRenderer
				// depth.
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject,
					module = this,
					distance = 0,
					screenPosition = point,
					index = resultAppendList.Count,
					depth = graphics.IndexOf(g),
					sortingLayer = 0,
					sortingOrder = c.EffectiveSortingOrder
				});
			}
		}
	}
}
