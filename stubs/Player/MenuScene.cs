// The host's part: the stand-in main-menu scene "zhuchangjing" (UIMain loads "Scene/zhuchangjing.unity"): the
// camera that UIMain glides (in a rig) and the Platform on which it shows the current car and driver.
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
			// UIMain glides the camera's local x to 58 for the garage and the drivers: in this rig,
			// scaled 1/20, that leaves the model on the left of the view.
			GameObject rig = new GameObject("CameraRig");
			rig.transform.localScale = Vector3.one * 0.05f;
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.SetParent(rig.transform, false);
			camera.transform.localPosition = new Vector3(0f, 30f, -120f);
			camera.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();

			new GameObject("Platform");
		}
	}
}
