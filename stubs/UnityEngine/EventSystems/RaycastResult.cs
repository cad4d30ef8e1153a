// Engine stand-in: UnityEngine.EventSystems.RaycastResult, one hit of a raycaster.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Unity's RaycastResult also has worldPosition, worldNormal, isValid and Clear.
	/// </summary>
	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector2 screenPosition;
	}
}
