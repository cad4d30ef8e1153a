using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// Logging through UnityEngine.Debug. A message with arguments is a format string; a message
	/// without arguments is written as it is, so text holding braces is safe.
	/// </summary>
	public static class Debugger {
		/// <summary>
		/// True on a phone or tablet player.
		/// </summary>
		public static bool IsMoible {
			get {
				return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			}
		}

		public static void Log(string fmt, params object[] args) {
			Debug.Log(Format(fmt, args));
		}

		public static void Warning(string fmt, params object[] args) {
			Debug.LogWarning(Format(fmt, args));
		}

		public static void Error(string fmt, params object[] args) {
			Debug.LogError(Format(fmt, args));
		}

		static string Format(string fmt, object[] args) {
			if (args == null || args.Length == 0) {
				return fmt;
			}
			return string.Format(fmt, args);
		}
	}
}
