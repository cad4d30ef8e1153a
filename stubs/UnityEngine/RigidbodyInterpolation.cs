// Engine stand-in: UnityEngine.RigidbodyInterpolation (kept as state; the stand-in does not interpolate).
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
	}
}
