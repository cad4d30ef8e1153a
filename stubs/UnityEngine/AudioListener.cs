// Engine stand-in: UnityEngine.AudioListener; its global volume is kept as state.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume { get { return s_Volume; } set { s_Volume = value; } }

		internal static void ResetState() { s_Volume = 1f; }
	}
}
