// The host's part: the stand-in race scenes the level table names. "Track01_Logic" (the level's scene) holds the
// Scene object as the start grid, the main camera with KartCamera, the waypoint loop and the finish trigger; it
// names "Track01", the track itself (ground on layer 10 and the item pickups), which Scene loads additively.
// The track is a flat ground and a round loop of Radius, starting at the grid heading +z and turning right.
using Jalledex;
using UnityEngine;

namespace Player
{
	public static class RaceScenes
	{
		public const string Logic = "Track01_Logic";
		public const string Track = "Track01";
		public const float Radius = 40f;
		const int Waypoints = 16;

		public static void Register()
		{
			PlayerHost.RegisterScene(Logic, BuildLogic);
			PlayerHost.RegisterScene(Track, BuildTrack);
		}

		// The point of the loop at angle a (radians) from the start.
		static Vector3 OnLoop(float a, float offset = 0f)
		{
			float r = Radius - offset;
			return new Vector3(Radius - r * Mathf.Cos(a), 0f, r * Mathf.Sin(a));
		}

		static void BuildLogic()
		{
			// The project's layer collision matrix: the kart's own wheel spheres (CarVisual) touch nothing, and the
			// wheel clones of the physics body (18) touch only the ground.
			for (int i = 0; i < 32; i++)
			{
				Physics.IgnoreLayerCollision(Layer.CarVisual, i);
				if (i != Layer.Ground)
					Physics.IgnoreLayerCollision(18, i);
			}

			// The grid sits a little before the finish line, so no kart starts inside the trigger.
			GameObject grid = new GameObject("Scene");
			grid.transform.position = new Vector3(0f, 0f, -6f);
			grid.SetActive(false);
			grid.AddComponent<Scene>().artistScenePath = "Scene/" + Track + ".unity";
			grid.SetActive(true);

			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			camera.AddComponent<KartCamera>();

			GameObject circuit = new GameObject("Circuit");
			circuit.AddComponent<WaypointCircuit>();
			for (int i = 0; i < Waypoints; i++)
			{
				GameObject point = new GameObject("Waypoint" + i);
				point.transform.SetParent(circuit.transform, false);
				point.transform.position = OnLoop(2f * Mathf.PI * i / Waypoints);
			}

			GameObject finish = new GameObject("Finish");
			finish.transform.position = new Vector3(0f, 1f, 0f);
			BoxCollider line = finish.AddComponent<BoxCollider>();
			line.size = new Vector3(40f, 4f, 2f);
			line.isTrigger = true;
			finish.AddComponent<TurnNumberMatch>();
		}

		static void BuildTrack()
		{
			GameObject ground = new GameObject("Ground");
			ground.layer = Layer.Ground;
			ground.transform.position = new Vector3(Radius, -0.5f, 0f);
			ground.AddComponent<BoxCollider>().size = new Vector3(8f * Radius, 1f, 8f * Radius);

			// Pickups: a row of random items a quarter lap in, and gold at a half and three quarters.
			AddPickups("Items", true, ItemType.None, 0.5f * Mathf.PI);
			AddPickups("Gold", false, ItemType.Gold, Mathf.PI, 1.5f * Mathf.PI);
		}

		static void AddPickups(string name, bool random, ItemType type, params float[] angles)
		{
			GameObject group = new GameObject(name);
			group.SetActive(false);
			ItemTriggerGroup items = group.AddComponent<ItemTriggerGroup>();
			items.randomItemType = random;
			items.itemType = type;
			foreach (float a in angles)
			{
				for (int i = -2; i <= 2; i++)
				{
					GameObject point = new GameObject("Point");
					point.transform.SetParent(group.transform, false);
					point.transform.position = OnLoop(a, i * 4f) + Vector3.up;
				}
			}
			group.SetActive(true);
		}
	}
}
