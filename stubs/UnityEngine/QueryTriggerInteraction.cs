// Engine stand-in: UnityEngine.QueryTriggerInteraction, whether queries hit trigger colliders.
namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Collide = 2
	}
}
