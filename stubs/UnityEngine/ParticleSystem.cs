// Engine stand-in: UnityEngine.ParticleSystem. It draws nothing; it keeps the emission clock in
// scaled time: emitting from its creation when it plays on awake for its duration,
// or until stopped when looping, and alive until the last particle's lifetime has passed.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 5f;
		[SerializeField] float m_StartLifetime = 5f;
		[SerializeField] bool m_Looping = true;
		[SerializeField] bool m_PlayOnAwake = true;

		float m_StartTime;
		bool m_Stopped;
		float m_StopTime;

		public ParticleSystem()
		{
			m_StartTime = Time.time;
		}

		float EmissionEnd
		{
			get
			{
				if (!m_PlayOnAwake) return float.NegativeInfinity;
				float end = m_Looping ? float.PositiveInfinity : m_StartTime + m_Duration;
				if (m_Stopped && m_StopTime < end) end = m_StopTime;
				return end;
			}
		}

		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying { get { return Time.time < EmissionEnd; } }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.isPlaying) continue;
				ps.m_Stopped = true;
				ps.m_StopTime = Time.time;
			}
		}

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (Time.time < ps.EmissionEnd + ps.m_StartLifetime) return true;
			return false;
		}

		/// <summary>Like Unity's: a handle on the system's main settings.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public bool loop { get { return m_System.m_Looping; } set { m_System.m_Looping = value; } }
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}
	}
}
