// Engine stand-in: UnityEngine.PhysicMaterial, a surface asset; the stand-in's contacts ignore
// friction and bounce, the game compares materials by reference.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
	}
}
