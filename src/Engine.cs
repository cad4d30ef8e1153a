using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// The runtime host. It owns one persistent object (kept across scene loads) whose
	/// MainBehaviour runs the coroutines that must outlive scenes and ticks the timers, holds the
	/// localisation, and reads the engine settings. The object is made again if it has been
	/// destroyed.
	/// </summary>
	public class Engine : Singleton<Engine> {
		private static Dictionary<string, string> settings;

		private GameObject gameObject;
		private MainBehaviour mainBehaviour;
		private Localization localization;

		public GameObject GameObject {
			get {
				if (gameObject == null) {
					gameObject = new GameObject("Engine");
					Object.DontDestroyOnLoad(gameObject);
					mainBehaviour = gameObject.AddComponent<MainBehaviour>();
				}
				return gameObject;
			}
		}

		public MainBehaviour MainBehaviour {
			get {
				if (GameObject != null && mainBehaviour == null) {
					mainBehaviour = gameObject.AddComponent<MainBehaviour>();
				}
				return mainBehaviour;
			}
		}

		/// <summary>
		/// Texts from Resources/Localization.txt.
		/// </summary>
		public Localization Localization {
			get {
				if (localization == null) {
					localization = new Localization("Localization");
				}
				return localization;
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return MainBehaviour.StartCoroutine(routine);
		}

		/// <summary>
		/// Settings come from the TextAsset "EngineSettings" in Resources, key=value lines as in
		/// Localization; a missing file or key gives def.
		/// </summary>
		public static string GetString(string key, string def) {
			if (settings == null) {
				TextAsset asset = Resources.Load("EngineSettings", typeof(TextAsset)) as TextAsset;
				settings = Localization.Parse(asset != null ? asset.text : null);
			}

			string value;
			return settings.TryGetValue(key, out value) ? value : def;
		}

		public static bool GetBool(string key, bool def) {
			bool value;
			return bool.TryParse(GetString(key, null), out value) ? value : def;
		}
	}
}
