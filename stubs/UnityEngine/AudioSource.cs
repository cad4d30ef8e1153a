// Engine stand-in: UnityEngine.AudioSource. It makes no sound; it keeps its settings and plays
// on the unscaled clock: isPlaying stays true until the clip's length (over pitch) has passed,
// or until stopped when it loops.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_audioClip;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;

		bool m_Playing;
		bool m_Paused;
		float m_Played;          // seconds of the clip already played when last paused or started
		float m_ResumedAt;       // unscaled time of the last Play or UnPause

		public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }

		float Position
		{
			get { return m_Played + (m_Paused ? 0f : (Time.unscaledTime - m_ResumedAt) * Math.Abs(m_Pitch)); }
		}

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled) return false;
				if (!m_Playing || m_Paused || m_audioClip == null) return false;
				return m_Loop || Position < m_audioClip.length;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = m_audioClip != null;
			m_Paused = false;
			m_Played = 0f;
			m_ResumedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Played = 0f;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_Played = Position;
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Playing || !m_Paused) return;
			m_Paused = false;
			m_ResumedAt = Time.unscaledTime;
		}
	}
}
