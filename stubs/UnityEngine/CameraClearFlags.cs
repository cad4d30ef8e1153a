// Engine stand-in: UnityEngine.CameraClearFlags (kept as camera state).
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
	}
}
