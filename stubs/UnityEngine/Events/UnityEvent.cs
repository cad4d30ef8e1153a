// Engine stand-in: UnityEngine.Events.UnityEvent. Serializable; the runtime listeners live in a
// non-serialized list created on first use, so a clone of a prefab does not carry them over.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		private List<Delegate> m_Calls;

		protected void AddCall(Delegate call)
		{
			if (call == null) return;
			if (m_Calls == null) m_Calls = new List<Delegate>();
			m_Calls.Add(call);
		}

		/// <summary>
		/// Listeners at the time of the call; ones added or removed meanwhile do not change this round.
		/// As in Unity, a listener whose target is a destroyed Object is not called.
		/// </summary>
		protected Delegate[] GetCalls()
		{
			return m_Calls == null || m_Calls.Count == 0 ? Array.Empty<Delegate>() : m_Calls.FindAll(AllowInvoke).ToArray();
		}

		static bool AllowInvoke(Delegate call)
		{
			UnityEngine.Object target = call.Target as UnityEngine.Object;
			return ReferenceEquals(target, null) || target != null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }

		public void Invoke()
		{
			foreach (var call in GetCalls()) ((UnityAction)call)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in GetCalls()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
