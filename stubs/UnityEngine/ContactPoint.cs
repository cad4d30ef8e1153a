// Engine stand-in: UnityEngine.ContactPoint, one point of a Collision.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal Collider m_OtherCollider;

		/// <summary>The contact point in world space.</summary>
		public Vector3 point { get { return m_Point; } }
		/// <summary>Points from the other collider towards this one.</summary>
		public Vector3 normal { get { return m_Normal; } }
		public Collider otherCollider { get { return m_OtherCollider; } }
	}
}
