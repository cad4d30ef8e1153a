// Engine stand-in: the host API (core part). The Player and the tests drive the engine through it:
// scene builders, frames, input, application events, reset, and a lookup of active objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class PlayerHost
	{
		public const float FrameTime = 1f / 60f;

		static readonly Queue<Vector2> s_Swipes = new Queue<Vector2>();
		static readonly List<string> s_Log = new List<string>();
		static readonly List<Exception> s_Exceptions = new List<Exception>();

		/// <summary>Registers the builder that creates the objects of the scene with that name.</summary>
		public static void RegisterScene(string name, Action builder)
		{
			SceneManager.RegisterBuilder(name, builder);
		}

		/// <summary>Loads a scene at once (single mode), as the player does with its first scene.</summary>
		public static void LoadFirstScene(string name)
		{
			SceneManager.LoadNow(name, LoadSceneMode.Single);
		}

		/// <summary>One frame of deltaTime seconds.</summary>
		public static void Step(float deltaTime)
		{
			EngineLoop.Step(deltaTime);
		}

		/// <summary>Frames of 1/60 s for that many seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) EngineLoop.Step(FrameTime);
		}

		public static void PressKey(KeyCode key) { Input.QueueKey(key, true); }
		public static void ReleaseKey(KeyCode key) { Input.QueueKey(key, false); }
		public static void SetAxis(string axis, float value) { Input.SetAxis(axis, value); }

		public static void Swipe(Vector2 direction) { s_Swipes.Enqueue(direction); }

		public static bool TakeSwipe(out Vector2 direction)
		{
			if (s_Swipes.Count > 0)
			{
				direction = s_Swipes.Dequeue();
				return true;
			}
			direction = Vector2.zero;
			return false;
		}

		/// <summary>OnApplicationPause(paused) to every behaviour of an active object.</summary>
		public static void SendPause(bool paused)
		{
			EngineLoop.SendToAll("OnApplicationPause", paused);
		}

		/// <summary>OnApplicationQuit to every behaviour of an active object; PlayerPrefs are saved.</summary>
		public static void SendQuit()
		{
			Application.Quit();
		}

		/// <summary>True once Application.Quit was called (by the game or SendQuit).</summary>
		public static bool QuitRequested { get { return Application.s_QuitRequested; } }

		/// <summary>Everything logged through Debug since the last Reset ("Error: ...", "Exception: ...").</summary>
		public static IList<string> Log { get { return s_Log.AsReadOnly(); } }

		/// <summary>Exceptions the engine caught in messages and coroutines (and logged) since the last Reset.</summary>
		public static IList<Exception> Exceptions { get { return s_Exceptions.AsReadOnly(); } }

		internal static void RecordLog(LogType type, string message)
		{
			s_Log.Add(type == LogType.Log ? message : type + ": " + message);
		}

		internal static void RecordException(Exception e)
		{
			s_Exceptions.Add(e);
		}

		// The world part resets its static state by implementing this (PlayerHost.UI.cs has ResetUI).
		static partial void ResetWorld();

		/// <summary>
		/// Destroys every object and resets time, input, scenes, Resources' cache, PlayerPrefs in
		/// memory and the rest of the stand-in's static state. Registered scene builders stay.
		/// </summary>
		public static void Reset()
		{
			EngineLoop.Reset();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			AsyncOperation.Reset();
			Application.s_QuitRequested = false;
			Application.targetFrameRate = -1;
			s_Swipes.Clear();
			ResetUI();
			ResetWorld();
			s_Log.Clear();
			s_Exceptions.Clear();
		}

		/// <summary>
		/// An active object by name, or by path "Root/Child/Leaf" where the path may start at any
		/// object (not only at a root); one under a disabled canvas is not shown, so not found.
		/// </summary>
		public static GameObject Find(string nameOrPath)
		{
			foreach (GameObject go in FindAll(nameOrPath)) return go;
			return null;
		}

		/// <summary>Every shown object with that name or path, in creation order.</summary>
		internal static IEnumerable<GameObject> FindAll(string nameOrPath)
		{
			if (string.IsNullOrEmpty(nameOrPath)) yield break;
			string[] parts = nameOrPath.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy || Canvas.UnderDisabledCanvas(go.transform)) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.gameObject.m_Name != parts[i]) { match = false; break; }
				}
				if (match) yield return go;
			}
		}
	}
}
