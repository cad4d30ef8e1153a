// Engine stand-in: UnityEngine.PhysicMaterial, a surface asset; the stand-in's contacts ignore
// friction and bounce, the game compares materials by reference.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public float staticFriction = 0.6f;
		public float bounciness;

		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}
}
