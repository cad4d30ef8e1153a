/*
 * Singleton front for the scene's WaypointCircuit, which Initiation must find before use. Four
 * queries fall back to up, zero or 0 when there is no circuit; GetWayPoint and
 * CalculateDistanceInterval need one.
 */
using UnityEngine;
using System;
using Jalledex;

namespace Jalledex
{
	public class WaypointPathFinding : Singleton<WaypointPathFinding>
	{


		public WaypointCircuit circuit{ get; private set;}

		public void Initiation()
		{
			circuit = UnityEngine.Object.FindObjectOfType<WaypointCircuit>();
		}
		public Vector3 GetCircuitUp(float distance)
		{
			if (circuit == null)
			{
				return Vector3.up;
			}
			return circuit.GetRouteUp(distance);
		}
		public WaypointCircuit.WayPoint GetWayPoint(float distance)
		{
			return circuit.GetWayPoint(distance);
		}
		public Vector3 GetSmoothPoint(float distance)
		{
			if (circuit == null)
			{
				return Vector3.zero;
			}
			return circuit.GetRoutePosition(distance);
		}

		public float CalculatePointOffsetDistance(float lastDistance, Vector3 position)
		{
			if (circuit == null)
			{
				return 0f;
			}

			return circuit.GetCircuitOffsetDistance(lastDistance, position);
		}

		public float CalculateCircuitDistance(Vector3 position)
		{
            if (circuit == null)
            {
				return 0f;
			}

			return circuit.CalculateCircuitDistance(position);
		}

		public float CalculateDistanceInterval(float sourceDistance, float targetDistance)
		{
			// Forward distance around the loop: with length 100, source 90 and target 110, the
			// values wrap to 90 and 10, target gains 100, and the result is 20.
			float target = targetDistance % circuit.Length;
			float source = sourceDistance % circuit.Length;
			if (target < source)
			{
				target += circuit.Length;
			}
			return target - source;
		}
	}
}
