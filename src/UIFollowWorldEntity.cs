using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// Keeps a UI element over a world object: after the cameras have moved each frame, the
	/// element is placed, in its parent's space, at the screen projection of WorldEntity's
	/// position plus Offset (a world-space offset, e.g. 2.5 up for a head-up display).
	/// </summary>
	public class UIFollowWorldEntity : MonoBehaviour
	{
		public GameObject WorldEntity { get; set; }

		public Vector3 Offset { get; set; }

		void LateUpdate()
		{
			Camera worldCamera = Camera.main;
			RectTransform parent = transform.parent as RectTransform;
			// Nothing to follow, or nothing to project with: the element stays where it is.
			if (WorldEntity == null || worldCamera == null || parent == null)
			{
				return;
			}

			Vector3 screenPoint = worldCamera.WorldToScreenPoint(WorldEntity.transform.position + Offset);
			Vector2 localPoint;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPoint, Singleton<UIPanelManager>.Instance.RenderCamera, out localPoint))
			{
				transform.localPosition = new Vector3(localPoint.x, localPoint.y, 0);
			}
		}
	}
}
