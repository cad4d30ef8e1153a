// Engine stand-in: UnityEngine.MeshFilter, holds the mesh a MeshRenderer shows.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		Mesh m_InstanceMesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_InstanceMesh = null; } }

		/// <summary>Like Unity: the first read gives this filter its own copy of the shared mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) return null;
				if (ReferenceEquals(m_Mesh, m_InstanceMesh)) return m_Mesh;
				Mesh copy = Instantiate(m_Mesh);
				copy.name = m_Mesh.name + " Instance";
				m_Mesh = m_InstanceMesh = copy;
				return copy;
			}
			set { m_Mesh = value; m_InstanceMesh = value; }
		}
	}
}
