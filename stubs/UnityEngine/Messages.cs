// Engine stand-in: finds and calls the engine's messages (Awake, Update, OnDestroy, SendMessage...) by
// reflection on the most derived type, public or not. An exception in a message is logged, as the
// engine does, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// Every method of that name, most derived first (overloads differ by their parameters).
		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Cache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					bool overridden = false;
					foreach (MethodInfo prev in list)
						if (SameSignature(prev, m)) { overridden = true; break; }
					if (!overridden) list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++)
				if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		internal static bool Has(Object target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		// Calls a message with no argument; returns what it returned (an IEnumerator for a coroutine Start).
		internal static object Call(Object target, string name)
		{
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				if (m.GetParameters().Length == 0)
					return Invoke(m, target, null);
			}
			return null;
		}

		// Calls a message with one argument (or, when it takes none, without it).
		internal static bool Call(Object target, string name, object arg)
		{
			MethodInfo m = Pick(Find(target.GetType(), name), arg);
			if (m == null) return false;
			object result = Invoke(m, target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null && mb.gameObject != null && mb.gameObject.activeInHierarchy)
				Coroutines.Start(mb, routine, null);
			return true;
		}

		static MethodInfo Pick(MethodInfo[] methods, object arg)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return m;
				}
				else if (ps.Length == 0 && none == null) none = m;
			}
			return none;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// SendMessage: every MonoBehaviour of an active object that has the method receives it.
		internal static bool SendToObject(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (Call(mb, name, value)) any = true;
			}
			return any;
		}

		internal static void AwakeScriptableObject(ScriptableObject so)
		{
			Call(so, "Awake");
			Call(so, "OnEnable");
		}
	}
}
