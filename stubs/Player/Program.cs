// The host's part (stand-in for the engine's player): loads the first scene, ticks the engine, takes typed commands.
namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			return 0;
		}
	}
}
