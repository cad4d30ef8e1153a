// Engine stand-in: the world part of PlayerHost; Reset clears the static state of physics,
// rendering and audio.
namespace UnityEngine
{
	public static partial class PlayerHost
	{
		static partial void ResetWorld()
		{
			Physics.ResetState();
			RenderTexture.ResetState();
			AudioListener.ResetState();
			Gizmos.color = Color.white;
		}
	}
}
