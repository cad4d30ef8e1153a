namespace Jalledex {
	/// <summary>
	/// Bridge to the native player.
	/// </summary>
	public static class Native {
		/// <summary>
		/// The path of the running package: the APK on a device, whose "assets/" entries hold the
		/// streaming assets, and the executable on a desktop.
		/// </summary>
		public static string GetExePath() {
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
				return UnityEngine.Application.dataPath;
			}
			return System.Environment.ProcessPath;
		}
	}
}
