// Engine stand-in: coroutines. A routine runs at once up to its first yield, then resumes at the
// stage its yield instruction names: null and WaitForSeconds after Update, WaitForFixedUpdate after
// the physics step, WaitForEndOfFrame after LateUpdate; a nested IEnumerator, a Coroutine or an
// AsyncOperation resumes it as soon as it is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Stage { Update, FixedUpdate, EndOfFrame }

		static readonly List<Coroutine> s_Waiting = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_Waiting.Add(co);
			Advance(co);
			return co;
		}

		// Runs the routine until it yields something to wait for, or ends.
		internal static void Advance(Coroutine co)
		{
			if (co.m_Done) return;
			if (co.m_Owner == null || co.m_Owner.m_Destroyed) { Finish(co); return; }
			co.m_Wait = Coroutine.WaitKind.None;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.m_Done) return;
			if (!more) { Finish(co); return; }

			object current = co.m_Routine.Current;
			co.m_SuspendFrame = Time.frameCount;
			if (current == null)
			{
				co.m_Wait = Coroutine.WaitKind.NextFrame;
				return;
			}
			WaitForSeconds wfs = current as WaitForSeconds;
			if (wfs != null)
			{
				co.m_Wait = Coroutine.WaitKind.Seconds;
				co.m_ResumeTime = Time.time + wfs.m_Seconds;
				return;
			}
			if (current is WaitForEndOfFrame) { co.m_Wait = Coroutine.WaitKind.EndOfFrame; return; }
			Coroutine other = current as Coroutine;
			if (other != null)
			{
				// Something already finished lets the routine go on at the next frame.
				if (other.m_Done) { co.m_Wait = Coroutine.WaitKind.NextFrame; return; }
				co.m_Wait = Coroutine.WaitKind.Other;
				other.m_Waiters.Add(co);
				return;
			}
			AsyncOperation op = current as AsyncOperation;
			if (op != null)
			{
				if (op.isDone) { co.m_Wait = Coroutine.WaitKind.NextFrame; return; }
				co.m_Wait = Coroutine.WaitKind.Other;
				op.m_Waiters.Add(co);
				return;
			}
			IEnumerator nested = current as IEnumerator;
			if (nested != null)
			{
				Coroutine inner = Start(co.m_Owner, nested, null);
				if (inner.m_Done) { co.m_Wait = Coroutine.WaitKind.NextFrame; return; }
				co.m_Wait = Coroutine.WaitKind.Other;
				inner.m_Waiters.Add(co);
				return;
			}
			// Anything else waits one frame, as null does.
			co.m_Wait = Coroutine.WaitKind.NextFrame;
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Wait = Coroutine.WaitKind.None;
			s_Waiting.Remove(co);
			WakeWaiters(co.m_Waiters);
		}

		internal static void WakeWaiters(List<Coroutine> waiters)
		{
			if (waiters.Count == 0) return;
			Coroutine[] list = waiters.ToArray();
			waiters.Clear();
			foreach (Coroutine w in list)
			{
				if (w.m_Done || w.m_Wait != Coroutine.WaitKind.Other) continue;
				Advance(w);
			}
		}

		internal static void Resume(Stage stage)
		{
			int frame = Time.frameCount;
			float now = Time.time;
			foreach (Coroutine co in s_Waiting.ToArray())
			{
				if (co.m_Done) continue;
				bool go = false;
				switch (co.m_Wait)
				{
					case Coroutine.WaitKind.NextFrame:
						go = stage == Stage.Update && co.m_SuspendFrame < frame;
						break;
					case Coroutine.WaitKind.Seconds:
						go = stage == Stage.Update && co.m_SuspendFrame < frame && now >= co.m_ResumeTime;
						break;
					case Coroutine.WaitKind.EndOfFrame:
						go = stage == Stage.EndOfFrame;
						break;
				}
				if (go) Advance(co);
			}
		}

		static void Stop(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			co.m_Wait = Coroutine.WaitKind.None;
			s_Waiting.Remove(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Waiting.ToArray())
				if (co.m_Owner == owner) Stop(co);
		}

		internal static void Reset()
		{
			foreach (Coroutine co in s_Waiting.ToArray()) Stop(co);
			s_Waiting.Clear();
		}
	}
}
