// Engine stand-in: UnityEngine.Screen, the size of the (invisible) player window.
namespace UnityEngine
{
	public sealed class Screen
	{
		internal static int s_Width = 1280;
		internal static int s_Height = 720;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
	}
}
