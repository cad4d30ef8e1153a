// Engine stand-in: UnityEngine.SceneManagement. Scene files are not read: a scene is built by the
// builder the host registered for its name (PlayerHost.RegisterScene); an unknown name is an empty
// scene. A load asked for during a frame happens at the start of the next frame, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		SceneManager.SceneData Data { get { return SceneManager.DataOf(m_Handle); } }

		public string name { get { SceneManager.SceneData d = Data; return d == null ? null : d.name; } }
		public bool IsValid() { return Data != null; }

		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public class SceneManager
	{
		internal class SceneData
		{
			public int handle;
			public string name;
			public string path;
			public bool loaded;
		}

		class PendingLoad
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
		}

		internal const int DontDestroyOnLoadHandle = -1;

		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static readonly SceneData s_DontDestroy = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", path = "", loaded = true };
		static int s_NextHandle = 1;
		static SceneData s_Active;
		static SceneData s_Building;

		internal static void RegisterBuilder(string name, Action builder)
		{
			s_Builders[SceneName(name)] = builder;
		}

		static string SceneName(string nameOrPath)
		{
			string n = nameOrPath ?? "";
			int slash = n.LastIndexOfAny(new char[] { '/', '\\' });
			if (slash >= 0) n = n.Substring(slash + 1);
			if (n.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) n = n.Substring(0, n.Length - 6);
			return n;
		}

		internal static SceneData DataOf(int handle)
		{
			if (handle == DontDestroyOnLoadHandle) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
				if (d.handle == handle) return d;
			return null;
		}

		// The scene a new GameObject goes to: the one being built, else the active one.
		internal static int TargetSceneHandle
		{
			get
			{
				if (s_Building != null) return s_Building.handle;
				if (s_Active == null)
				{
					s_Active = new SceneData { handle = s_NextHandle++, name = "Untitled", path = "", loaded = true };
					s_Scenes.Add(s_Active);
				}
				return s_Active.handle;
			}
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = DataOf(scene.m_Handle);
			if (d == null || !d.loaded || d == s_DontDestroy)
				throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
			s_Active = d;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_Scenes)
				if (d.loaded && (string.Equals(d.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(d.path, name, StringComparison.OrdinalIgnoreCase)))
					return new Scene(d.handle);
			return new Scene(0);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_Pending.Add(new PendingLoad { name = sceneName, mode = mode });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Progress = 0f;
			// The whole load runs at the start of the next frame, so progress goes from 0 straight
			// to done; Unity spreads an async load over frames.
			s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op });
			return op;
		}

		// Called by the frame loop before anything else in a frame.
		internal static void ProcessPendingLoads()
		{
			for (int i = 0; i < s_Pending.Count; i++)
			{
				PendingLoad p = s_Pending[i];
				s_Pending.RemoveAt(i);
				i--;
				LoadNow(p.name, p.mode);
				if (p.op != null) p.op.Complete();
			}
		}

		internal static void LoadNow(string nameOrPath, LoadSceneMode mode)
		{
			string name = SceneName(nameOrPath);
			if (mode == LoadSceneMode.Single)
			{
				EngineLoop.DestroyAllExcept(go => go.m_SceneHandle == DontDestroyOnLoadHandle);
				s_Scenes.Clear();
				s_Active = null;
			}
			SceneData d = new SceneData { handle = s_NextHandle++, name = name, path = nameOrPath.IndexOf('/') >= 0 ? nameOrPath : "Assets/" + name + ".unity", loaded = true };
			if (!d.path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) d.path += ".unity";
			s_Scenes.Add(d);
			if (mode == LoadSceneMode.Single || s_Active == null) s_Active = d;
			Action builder;
			// Without a registered builder the new scene stays empty, whereas Unity logs an error
			// for a scene not in the build and loads nothing.
			if (s_Builders.TryGetValue(name, out builder) && builder != null)
			{
				SceneData previous = s_Building;
				s_Building = d;
				EngineLoop.BeginDefer();
				try
				{
					builder();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					s_Building = previous;
					EngineLoop.EndDefer();
				}
			}
		}

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
			s_Active = null;
			s_Building = null;
		}
	}
}
