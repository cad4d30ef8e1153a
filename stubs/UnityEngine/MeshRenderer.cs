// Engine stand-in: UnityEngine.MeshRenderer, a Renderer of the mesh in its object's MeshFilter.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}
	}
}
