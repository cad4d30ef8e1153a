// Engine stand-in: UnityEngine.Collider, the base of the stand-in's box and sphere colliders.
// Shapes live in world space; Physics.Simulate and the ray queries use them.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		[SerializeField] PhysicMaterial m_Material;
		PhysicMaterial m_InstanceMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		public PhysicMaterial sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; m_InstanceMaterial = null; }
		}

		/// <summary>Like Unity: the first read makes this collider its own copy of the shared material.</summary>
		public PhysicMaterial material
		{
			get
			{
				if (m_InstanceMaterial != null && m_Material == m_InstanceMaterial) return m_InstanceMaterial;
				PhysicMaterial copy = m_Material != null ? Instantiate(m_Material) : new PhysicMaterial();
				copy.name = (m_Material != null ? m_Material.name : "Default") + " (Instance)";
				m_Material = m_InstanceMaterial = copy;
				return copy;
			}
			set { m_Material = value; m_InstanceMaterial = value; }
		}

		/// <summary>World-space axis-aligned bounds of the shape.</summary>
		public Bounds bounds { get { return ComputeBounds(); } }

		internal bool IsLive
		{
			get { return this && m_Enabled && gameObject.activeInHierarchy; }
		}

		internal virtual Bounds ComputeBounds() { return new Bounds(transform.position, Vector3.zero); }

		/// <summary>Distance and surface normal where a ray from outside enters the shape.</summary>
		internal virtual bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}
	}
}
