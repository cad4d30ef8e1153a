// The host's part: the stand-in main-menu scene "zhuchangjing" (UIMain loads "Scene/zhuchangjing.unity"): the
// camera that UIMain glides and the Platform on which it shows the current car and driver.
using UnityEngine;

namespace Player
{
	public static class MenuScene
	{
		public const string Name = "zhuchangjing";

		public static void Register()
		{
			PlayerHost.RegisterScene(Name, Build);
		}

		static void Build()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 1.5f, -6f);
			camera.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();

			new GameObject("Platform");
		}
	}
}
