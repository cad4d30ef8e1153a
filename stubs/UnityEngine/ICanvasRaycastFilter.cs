// Engine stand-in: UnityEngine.ICanvasRaycastFilter; a component with it can refuse a UI raycast at a point.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
