using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// A closed loop through the child waypoints, in child order, smoothed with Catmull-Rom curves.
	/// Distances are measured along the smoothed route from the first waypoint and wrap around at
	/// Length. The route is built on first use, and again when the number of waypoints changes.
	/// </summary>
	public class WaypointCircuit : MonoBehaviour
	{
		/// <summary>
		/// A waypoint of the loop: its child index, its transform and its distance along the route.
		/// </summary>
		public class WayPoint
		{
			public int index;
			public Transform transform;
			public float distance;
		}

		/// <summary>
		/// Route points computed on the curve between two waypoints.
		/// </summary>
		public int smoothSteps = 10;

		private WayPoint[] wayPoints;
		private int steps;
		// The smoothed route as a polyline; the last point repeats the first one.
		private Vector3[] points;
		private Vector3[] ups;
		// Distance of each route point from the first waypoint.
		private float[] distances;
		private float length;

		public float Length
		{
			get
			{
				Cache();
				return length;
			}
		}

		public Vector3 GetRoutePosition(float distance)
		{
			int i;
			float t = Locate(distance, out i);
			return Vector3.Lerp(points[i], points[i + 1], t);
		}

		public Vector3 GetRouteUp(float distance)
		{
			int i;
			float t = Locate(distance, out i);
			return Vector3.Lerp(ups[i], ups[i + 1], t).normalized;
		}

		/// <summary>
		/// The waypoint last passed at this distance, or null when the circuit has no waypoints.
		/// </summary>
		public WayPoint GetWayPoint(float distance)
		{
			int i;
			Locate(distance, out i);
			return wayPoints.Length == 0 ? null : wayPoints[i / steps];
		}

		/// <summary>
		/// How far the point of the route nearest to position lies ahead of lastDistance (negative
		/// when behind). lastDistance may count several laps; only the part of the route within a
		/// quarter lap of it is searched, so a track passing near itself is not mistaken for the
		/// road under the kart.
		/// </summary>
		public float GetCircuitOffsetDistance(float lastDistance, Vector3 position)
		{
			Cache();
			if (length <= 0f)
			{
				return 0f;
			}
			float last = Mathf.Repeat(lastDistance, length);
			float route = Project(position, last, length * 0.25f);
			if (route < 0f)
			{
				route = Project(position, 0f, -1f);
			}
			return Wrap(route - last);
		}

		/// <summary>
		/// The distance along the route, in [0, Length), of the route point nearest to position.
		/// </summary>
		public float CalculateCircuitDistance(Vector3 position)
		{
			Cache();
			if (length <= 0f)
			{
				return 0f;
			}
			return Mathf.Repeat(Project(position, 0f, -1f), length);
		}

		/// <summary>
		/// Searches the route segments for the point nearest to position and returns its distance
		/// along the route. With a window of 0 or more only points within window of center count,
		/// and -1 is returned when there is none.
		/// </summary>
		private float Project(Vector3 position, float center, float window)
		{
			float best = -1f;
			float bestSqr = float.MaxValue;
			for (int k = 0; k < points.Length - 1; k++)
			{
				Vector3 a = points[k];
				Vector3 ab = points[k + 1] - a;
				float sqr = ab.sqrMagnitude;
				float s = sqr > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / sqr) : 0f;
				float route = distances[k] + (distances[k + 1] - distances[k]) * s;
				if (window >= 0f && Mathf.Abs(Wrap(route - center)) > window)
				{
					continue;
				}
				float d = (position - (a + ab * s)).sqrMagnitude;
				if (d < bestSqr)
				{
					bestSqr = d;
					best = route;
				}
			}
			return best;
		}

		// A distance difference brought into [-Length/2, Length/2).
		private float Wrap(float delta)
		{
			return Mathf.Repeat(delta + length * 0.5f, length) - length * 0.5f;
		}

		// Finds the route segment holding distance (taken modulo Length); returns the fraction
		// along it.
		private float Locate(float distance, out int index)
		{
			Cache();
			index = 0;
			if (length <= 0f)
			{
				return 0f;
			}
			float d = Mathf.Repeat(distance, length);
			int lo = 0;
			int hi = distances.Length - 2;
			while (lo < hi)
			{
				int mid = (lo + hi + 1) / 2;
				if (distances[mid] <= d)
				{
					lo = mid;
				}
				else
				{
					hi = mid - 1;
				}
			}
			index = lo;
			float segment = distances[lo + 1] - distances[lo];
			return segment > 0f ? (d - distances[lo]) / segment : 0f;
		}

		private void Cache()
		{
			int n = transform.childCount;
			if (wayPoints != null && wayPoints.Length == n)
			{
				return;
			}
			wayPoints = new WayPoint[n];
			Vector3[] p = new Vector3[Mathf.Max(n, 1)];
			Vector3[] u = new Vector3[Mathf.Max(n, 1)];
			p[0] = transform.position;
			u[0] = transform.up;
			for (int i = 0; i < n; i++)
			{
				Transform child = transform.GetChild(i);
				wayPoints[i] = new WayPoint { index = i, transform = child };
				p[i] = child.position;
				u[i] = child.up;
			}

			steps = n < 2 ? 1 : Mathf.Max(1, smoothSteps);
			int count = n < 2 ? 1 : n * steps;
			points = new Vector3[count + 1];
			ups = new Vector3[count + 1];
			distances = new float[count + 1];
			for (int k = 0; k < count; k++)
			{
				int seg = k / steps;
				float t = (float)(k % steps) / steps;
				if (n < 2)
				{
					points[k] = p[0];
					ups[k] = u[0];
					continue;
				}
				points[k] = CatmullRom(p[(seg + n - 1) % n], p[seg], p[(seg + 1) % n], p[(seg + 2) % n], t);
				ups[k] = Vector3.Lerp(u[seg], u[(seg + 1) % n], t).normalized;
			}
			points[count] = points[0];
			ups[count] = ups[0];
			for (int k = 1; k <= count; k++)
			{
				distances[k] = distances[k - 1] + Vector3.Distance(points[k - 1], points[k]);
			}
			length = distances[count];
			for (int i = 0; i < n; i++)
			{
				wayPoints[i].distance = distances[i * steps];
			}
		}

		private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}
	}
}
