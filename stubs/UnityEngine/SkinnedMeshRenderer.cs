// Engine stand-in: UnityEngine.SkinnedMeshRenderer, a Renderer of its own mesh (not deformed).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] Mesh m_Mesh;

		internal override Mesh BoundsMesh { get { return m_Mesh; } }
	}
}
