// Engine stand-in: UnityEngine.Time. The host steps frames; time advances by each frame's delta
// (capped at maximumDeltaTime) times timeScale, real time by the delta itself.
namespace UnityEngine
{
	public class Time
	{
		internal static float m_Time;
		internal static float m_FixedTime;
		internal static float m_DeltaTime;
		internal static float m_UnscaledDeltaTime;
		internal static float m_UnscaledTime;
		internal static float m_TimeScale = 1f;
		internal static float m_FixedDeltaTime = 0.02f;
		internal static float m_MaximumDeltaTime = 1f / 3f;
		internal static int m_FrameCount;
		internal static bool m_InFixedStep;

		public static float time { get { return m_InFixedStep ? m_FixedTime : m_Time; } }
		public static float deltaTime { get { return m_InFixedStep ? m_FixedDeltaTime : m_DeltaTime; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDeltaTime; } }
		public static float unscaledTime { get { return m_UnscaledTime; } }
		/// <summary>
		/// Moves only once per frame here, whereas Unity's keeps advancing within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return m_UnscaledTime; } }
		public static int frameCount { get { return m_FrameCount; } }

		public static float timeScale
		{
			get { return m_TimeScale; }
			set
			{
				// Only negative values are refused here; Unity also rejects values above 100, as
				// its message says.
				if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
				m_TimeScale = value;
			}
		}

		public static float fixedDeltaTime
		{
			get { return m_FixedDeltaTime; }
			set { m_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
		}

		internal static void BeginFrame(float realDelta)
		{
			if (realDelta < 0f) realDelta = 0f;
			m_FrameCount++;
			m_UnscaledDeltaTime = realDelta;
			m_UnscaledTime += realDelta;
			m_DeltaTime = (realDelta > m_MaximumDeltaTime ? m_MaximumDeltaTime : realDelta) * m_TimeScale;
			m_Time += m_DeltaTime;
		}

		internal static void Reset()
		{
			m_Time = m_FixedTime = m_DeltaTime = m_UnscaledDeltaTime = m_UnscaledTime = 0f;
			m_TimeScale = 1f;
			m_FixedDeltaTime = 0.02f;
			m_MaximumDeltaTime = 1f / 3f;
			m_FrameCount = 0;
			m_InFixedStep = false;
		}
	}
}
