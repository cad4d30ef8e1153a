// Engine stand-in: UnityEngine.Animator. It plays no clips; it keeps its parameters (floats, ints,
// bools, triggers, by name hash).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, float> m_FloatVelocities = new Dictionary<int, float>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

		/// <summary>CRC-32 of the UTF-8 name, as Unity hashes state and parameter names.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		/// <summary>Moves the parameter towards value, smoothed over dampTime.</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			int id = StringToHash(name);
			float current = GetFloat(id), velocity;
			m_FloatVelocities.TryGetValue(id, out velocity);
			m_Floats[id] = dampTime > 0f && deltaTime > 0f ? Mathf.SmoothDamp(current, value, ref velocity, dampTime, Mathf.Infinity, deltaTime) : value;
			m_FloatVelocities[id] = velocity;
		}
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }

		/// <summary>A trigger is a bool that stays set until reset (no controller here consumes it).</summary>
		public void SetTrigger(string name) { m_Bools[StringToHash(name)] = true; }

		public void Play(string stateName) { }
		public void Play(string stateName, int layer) { }
	}
}
