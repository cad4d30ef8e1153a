// Engine stand-in: UnityEngine.Application, a desktop player: paths, platform, frame rate, quit.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public class Application
	{
		internal static bool s_QuitRequested;
		static int s_TargetFrameRate = -1;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		static string BaseDir
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/'); }
		}

		// The player's data folder: the folder of the running assemblies.
		public static string dataPath { get { return BaseDir; } }

		public static string streamingAssetsPath { get { return BaseDir + "/StreamingAssets"; } }

		static string s_PersistentEnv;
		static string s_PersistentPath;

		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (s_PersistentPath != null && env == s_PersistentEnv) return s_PersistentPath;
				string path = env;
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jalledex");
				path = path.TrimEnd('/', '\\').Replace('\\', '/');
				try { Directory.CreateDirectory(path); }
				catch (Exception) { }
				s_PersistentEnv = env;
				s_PersistentPath = path;
				return path;
			}
		}

		public static string version { get { return "1.0"; } }

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		// Sends OnApplicationQuit and saves PlayerPrefs; the host ends the program when it sees the request.
		public static void Quit()
		{
			if (s_QuitRequested) return;
			s_QuitRequested = true;
			EngineLoop.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
