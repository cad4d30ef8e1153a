// Engine stand-in: the player loop. Keeps the live objects, sends the lifecycle messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), runs one frame and
// destroys what was marked for destruction at its end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
		static bool s_Compact;
		// While a scene is being built, Awake/OnEnable wait until all its objects exist.
		static int s_Defer;

		internal static void BeginDefer() { s_Defer++; }

		internal static void EndDefer()
		{
			if (--s_Defer > 0) return;
			foreach (GameObject go in new List<GameObject>(LiveGameObjects()))
				if (go.m_Transform.m_Parent == null && go.activeInHierarchy) Activate(go);
		}

		// ---- registry ----

		internal static void RegisterGameObject(GameObject go, int sceneHandle)
		{
			go.m_SceneHandle = sceneHandle;
			s_GameObjects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			for (int i = 0; i < s_GameObjects.Count; i++)
			{
				GameObject go = s_GameObjects[i];
				if (!go.m_Destroyed) yield return go;
			}
		}

		internal static IEnumerable<Object> LiveObjectsOfType(Type type)
		{
			// Callers collect the results before any game code runs, so the lists are not copied.
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			for (int i = 0; i < s_GameObjects.Count; i++)
			{
				GameObject go = s_GameObjects[i];
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (wantGo) yield return go;
				List<Component> comps = go.m_Components;
				for (int j = 0; j < comps.Count; j++)
					if (!comps[j].m_Destroyed && type.IsInstanceOfType(comps[j])) yield return comps[j];
			}
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			if (s_Defer == 0 && c.m_GameObject.activeInHierarchy)
			{
				EnsureAwake(mb);
				if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) SendEnable(mb);
			}
		}

		// A cloned or loaded hierarchy goes live: registered, then its messages sent if it is active.
		internal static void GoLive(GameObject root, int sceneHandle)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject go in all)
			{
				go.m_IsAsset = false;
				RegisterGameObject(go, sceneHandle);
				foreach (Component c in go.m_Components)
				{
					c.m_IsAsset = false;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) s_Behaviours.Add(mb);
				}
			}
			if (root.activeInHierarchy) Activate(root);
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children)
				Collect(c.m_GameObject, into);
		}

		// ---- activation ----

		static void EnsureAwake(MonoBehaviour mb)
		{
			if (mb.m_Awoken) return;
			mb.m_Awoken = true;
			Messages.Call(mb, "Awake");
		}

		static void SendEnable(MonoBehaviour mb)
		{
			if (mb.m_EnableSent) return;
			mb.m_EnableSent = true;
			Messages.Call(mb, "OnEnable");
		}

		static void SendDisable(MonoBehaviour mb)
		{
			if (!mb.m_EnableSent) return;
			mb.m_EnableSent = false;
			Messages.Call(mb, "OnDisable");
		}

		// The object became active in the hierarchy: Awake and OnEnable down its active subtree.
		internal static void Activate(GameObject go)
		{
			if (s_Defer > 0 || go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || !go.activeInHierarchy) continue;
				EnsureAwake(mb);
				if (mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy) SendEnable(mb);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_Active) Activate(t.m_GameObject);
		}

		// The object stopped being active in the hierarchy: OnDisable down the subtree that was active,
		// and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			if (go.m_IsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				Coroutines.StopAll(mb);
				SendDisable(mb);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_Active) Deactivate(t.m_GameObject);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || s_Defer > 0 || mb.m_IsAsset || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled)
			{
				EnsureAwake(mb);
				SendEnable(mb);
			}
			else SendDisable(mb);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
				return;
			}
			if (obj.m_PendingDestroy) return;
			obj.m_PendingDestroy = true;
			s_PendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			ScriptableObject so = obj as ScriptableObject;
			if (so != null && !so.m_IsAsset)
			{
				Messages.Call(so, "OnDisable");
				Messages.Call(so, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy) Deactivate(go);
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					Coroutines.StopAll(mb);
					if (mb.m_Awoken && !mb.m_IsAsset) Messages.Call(mb, "OnDestroy");
				}
			}
			if (go.m_Transform.m_Parent != null)
			{
				go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Coroutines.StopAll(mb);
				}
			}
			s_Compact = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Coroutines.StopAll(mb);
				if (!mb.m_IsAsset)
				{
					SendDisable(mb);
					if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				}
				Coroutines.StopAll(mb);
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			s_Compact = true;
		}

		static void ProcessDestroys()
		{
			float now = Time.time;
			for (int i = 0; i < s_TimedDestroy.Count; i++)
			{
				if (s_TimedDestroy[i].Key <= now)
				{
					ScheduleDestroy(s_TimedDestroy[i].Value, 0f);
					s_TimedDestroy.RemoveAt(i);
					i--;
				}
			}
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
				{
					o.m_PendingDestroy = false;
					DestroyNow(o);
				}
			}
			Compact();
		}

		static void Compact()
		{
			if (!s_Compact) return;
			s_Compact = false;
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		// Destroys every object outside the scenes that stay (DontDestroyOnLoad and additive keepers).
		internal static void DestroyAllExcept(Predicate<GameObject> keep)
		{
			foreach (GameObject go in new List<GameObject>(LiveGameObjects()))
			{
				if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
				if (keep != null && keep(go)) continue;
				DestroyGameObject(go);
			}
			Compact();
		}

		// ---- the frame ----

		static void RunStarts()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started || mb.m_Destroyed || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
				if (routine != null && mb.isActiveAndEnabled) Coroutines.Start(mb, routine, null);
			}
		}

		static void CallAll(string message)
		{
			// Behaviours get each message in the order they were added to s_Behaviours, which
			// RemoveAll in Compact keeps; unlike Unity, no script execution order settings are
			// applied.
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
				if (Messages.Has(mb, message)) Messages.Call(mb, message);
			}
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) continue;
				Messages.Call(mb, message, arg);
			}
		}

		static void SimulatePhysics(float step)
		{
			try
			{
				Physics.Simulate(step);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// One frame of deltaTime seconds of real time.
		internal static void Step(float deltaTime)
		{
			// What a host call between frames (a Click) destroyed goes first, as at the end of the
			// frame it was called in.
			ProcessDestroys();
			Time.BeginFrame(deltaTime);
			SceneManagement.SceneManager.ProcessPendingLoads();
			Input.BeginFrame();
			RunStarts();

			float fixedStep = Time.fixedDeltaTime;
			if (fixedStep > 0f)
			{
				while (Time.m_FixedTime + fixedStep <= Time.m_Time + 1e-6f)
				{
					Time.m_FixedTime += fixedStep;
					Time.m_InFixedStep = true;
					CallAll("FixedUpdate");
					SimulatePhysics(fixedStep);
					// Coroutines.Resume matches none of its wait kinds to the FixedUpdate stage,
					// so this call resumes no routine, unlike Unity, where a routine waiting on
					// WaitForFixedUpdate resumes after the physics step.
					Coroutines.Resume(Coroutines.Stage.FixedUpdate);
					Time.m_InFixedStep = false;
				}
			}

			RunStarts();
			CallAll("Update");
			Coroutines.Resume(Coroutines.Stage.Update);
			CallAll("LateUpdate");
			Canvas.SendWillRenderCanvases();
			Coroutines.Resume(Coroutines.Stage.EndOfFrame);
			// Objects passed to Destroy during the frame are removed only here, after
			// willRenderCanvases and the end-of-frame coroutines, unlike Unity, which destroys
			// them before rendering, so they are still present for both of those stages.
			ProcessDestroys();
			AsyncOperation.CompletePending();
		}

		internal static void Reset()
		{
			s_PendingDestroy.Clear();
			s_TimedDestroy.Clear();
			DestroyAllExcept(null);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Defer = 0;
			Coroutines.Reset();
			AsyncOperation.Reset();
		}
	}
}
