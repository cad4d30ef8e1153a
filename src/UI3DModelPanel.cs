using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalledex
{
	/// <summary>
	/// Panel that shows a 3D model; dragging across it turns RotateTarget around the world up
	/// axis. Dragging left turns it by positive degrees, rotateSpeed degrees per pixel.
	/// </summary>
	public class UI3DModelPanel : MonoBehaviour, IDragHandler
	{
		public float rotateSpeed = 0.5f;

		public GameObject RotateTarget { get; set; }

		public void OnDrag(PointerEventData eventData)
		{
			if (RotateTarget == null)
			{
				return;
			}
			RotateTarget.transform.Rotate(Vector3.up, -eventData.delta.x * rotateSpeed, Space.World);
		}
	}
}
