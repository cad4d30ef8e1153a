// The host's part: the stand-in scenes. Register() is the one place where the scenes the game loads by name are
// registered with the engine stand-in; First is the scene the Player loads first.
using Jalledex;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		public const string First = "Main";

		public static void Register()
		{
			PlayerHost.RegisterScene(First, BuildMain);
			PlayerHost.RegisterScene("GameStart", BuildGameStart);
			MenuScene.Register();
			RaceScenes.Register();
		}

		// The splash: GameMain fades its CanvasGroup once the plugin is up, then loads GameStart.
		static void BuildMain()
		{
			GameObject main = new GameObject("GameMain");
			main.AddComponent<CanvasGroup>();
			main.AddComponent<GameMain>().group = main.GetComponent<CanvasGroup>();
			main.AddComponent<AccoutHandler>();
			main.AddComponent<NewbieGuideStart>();
		}

		static void BuildGameStart()
		{
			GameObject gameStart = new GameObject("GameStart");
			gameStart.AddComponent<PrefabsUtility>().prefabs = new GameObject[] { Resources.Load<GameObject>("UI/Loading") };
			gameStart.AddComponent<GameStart>();
		}
	}
}
