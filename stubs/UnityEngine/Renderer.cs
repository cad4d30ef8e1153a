// Engine stand-in: UnityEngine.Renderer. It draws nothing; it keeps its materials and sorting,
// its bounds come from its mesh, and isVisible is true while some enabled camera's view holds them.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;
		[SerializeField] bool m_ReceiveShadows = true;
		Material m_InstanceMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		/// <summary>Like Unity: the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared == null) return null;
				if (ReferenceEquals(shared, m_InstanceMaterial)) return shared;
				Material copy = Instantiate(shared);
				copy.name = shared.name + " (Instance)";
				m_InstanceMaterial = copy;
				sharedMaterial = copy;
				return copy;
			}
			set
			{
				sharedMaterial = value;
				m_InstanceMaterial = value;
			}
		}

		internal virtual Mesh BoundsMesh { get { return null; } }

		/// <summary>World-space box around the mesh (a point at the transform without one).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				Vector3[] vertices = mesh != null ? mesh.vertices : null;
				if (vertices == null || vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds local = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) local.Encapsulate(v);
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return world;
			}
		}

		public bool isVisible
		{
			get
			{
				if (!this || !m_Enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				int layerBit = 1 << gameObject.layer;
				foreach (Camera cam in FindObjectsOfType<Camera>())
					if (cam.isActiveAndEnabled && (cam.cullingMask & layerBit) != 0 && cam.CanSee(b)) return true;
				return false;
			}
		}
	}
}
