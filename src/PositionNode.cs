using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// A racer as a missile skill sees it when choosing a target: its KartRole and where it was
	/// when the node was made.
	/// </summary>
	public class PositionNode
	{
		public KartRole kartRole { get; private set; }

		public Vector3 position { get; private set; }

		public PositionNode(GameObject kartGO)
		{
			kartRole = kartGO.GetComponent<KartRole>();
			position = kartGO.transform.position;
		}
	}
}
