// Engine stand-in: UnityEngine.Random (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static void InitState(int seed) { s_Random = new System.Random(seed); }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
			// Reversed bounds: Unity returns a value in (max, min].
			return minInclusive - s_Random.Next(0, minInclusive - maxExclusive);
		}
	}
}
