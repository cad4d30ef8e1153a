// The host's part: the stand-in scenes. Register() is the one place where the scenes the game loads by name are
// registered with the engine stand-in; First is the scene the Player loads first.
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		public const string First = "Main";

		public static void Register()
		{
			PlayerHost.RegisterScene(First, () => { });
		}
	}
}
