// Engine stand-in: UnityEngine.UI.IMeshModifier, a component that changes the mesh of the Graphic beside it.
namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}
}
