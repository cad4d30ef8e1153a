// Engine stand-in: UnityEngine.Keyframe, one key of an AnimationCurve.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Keyframe, this stub has no constructors and no tangent weights.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] float m_InTangent;
		[SerializeField] float m_OutTangent;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}
}
