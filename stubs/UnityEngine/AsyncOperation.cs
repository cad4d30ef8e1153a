// Engine stand-in: UnityEngine.AsyncOperation and the requests built on it. An operation finishes at
// the end of a frame (or when a scene load runs); coroutines waiting on it resume then.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

		internal bool m_IsDone;
		internal float m_Progress;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }

		// Finishes at the end of the current (or next) frame.
		internal void CompleteAtEndOfFrame()
		{
			if (!s_Pending.Contains(this)) s_Pending.Add(this);
		}

		internal virtual void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			Coroutines.WakeWaiters(m_Waiters);
		}

		internal static void CompletePending()
		{
			if (s_Pending.Count == 0) return;
			AsyncOperation[] list = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (AsyncOperation op in list) op.Complete();
		}

		internal static void Reset()
		{
			s_Pending.Clear();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		// Reading the asset before the request is done finishes it at once, as the engine does.
		public Object asset { get { Complete(); return m_Asset; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal Object[] m_AllAssets;

		public Object asset { get { Complete(); return m_Asset; } }
	}
}
