// Engine stand-in: UnityEngine.MonoBehaviour, a script component: receives the engine's messages
// (found by reflection, see EngineLoop and Messages) and runs coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Engine bookkeeping (not serialized).
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_EnableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!CanStartCoroutine()) return null;
			return Coroutines.Start(this, routine, null);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		bool CanStartCoroutine()
		{
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return false;
			}
			return true;
		}
	}
}
