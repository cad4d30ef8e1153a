// Engine stand-in: UnityEngine.RectTransformUtility (screen point to rect-local point), plus the
// stand-in's screen layout of a RectTransform under a screen-space canvas, which the UI raycasts use.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>The ray through a screen point: the camera's, or for an overlay canvas (no camera) straight into the screen.</summary>
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			Vector3 pos = screenPos;
			pos.z -= 100f;
			return new Ray(pos, Vector3.forward);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			// The plane of the rect: through its position, facing back along its rotation.
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Mathf.Approximately(denom, 0f)) return false;
			float enter = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			if (enter < 0f) return false;
			worldPoint = ray.GetPoint(enter);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
			{
				localPoint = rect.InverseTransformPoint(worldPoint);
				return true;
			}
			return false;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
			return rect.rect.Contains(local);
		}

		/// <summary>
		/// Screen rectangle of t laid out from its root canvas, which covers the screen: each
		/// RectTransform down the chain places itself in its parent's rect by its anchors,
		/// anchoredPosition, sizeDelta and pivot (scale and rotation ignored). False when t is not
		/// under a screen-space canvas.
		/// </summary>
		internal static bool TryGetScreenRect(Transform t, out Rect screenRect)
		{
			screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
			var canvas = Canvas.FindParentCanvas(t);
			if (canvas == null) return false;
			canvas = canvas.rootCanvas;
			if (canvas.renderMode == RenderMode.WorldSpace) return false;
			var chain = new List<RectTransform>();
			for (var c = t; c != null && c != canvas.transform; c = c.parent)
			{
				var rt = c as RectTransform;
				if (rt != null) chain.Add(rt);
			}
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				var rt = chain[i];
				Vector2 parentMin = screenRect.min;
				Vector2 parentSize = screenRect.size;
				Vector2 min = parentMin + Vector2.Scale(parentSize, rt.anchorMin) + rt.anchoredPosition - Vector2.Scale(rt.sizeDelta, rt.pivot);
				Vector2 max = parentMin + Vector2.Scale(parentSize, rt.anchorMax) + rt.anchoredPosition + Vector2.Scale(rt.sizeDelta, Vector2.one - rt.pivot);
				screenRect = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
			}
			return true;
		}
	}
}
