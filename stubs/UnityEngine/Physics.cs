// Engine stand-in: UnityEngine.Physics. Ray queries against the box and sphere colliders, and
// Simulate, which the frame loop calls after each FixedUpdate round: it integrates the
// rigidbodies, pushes dynamic bodies out of the colliders they overlap and sends
// OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// Unity lets scripts change gravity through Physics.gravity; this stub has no such
		/// property, so the shown code only ever sets this back to the default.
		/// </summary>
		static Vector3 s_Gravity = s_DefaultGravity;

		public static bool queriesHitTriggers = true;

		// Bit j of s_IgnoredLayers[i]: layers i and j do not touch (the project's layer collision matrix).
		static int[] s_IgnoredLayers = new int[32];

		/// <summary>Sets whether colliders on the two layers touch; ray queries are not affected.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			// Layer numbers are not checked: below 0 or above 31 the array index throws, where
			// Unity reports an error instead.
			if (ignore)
			{
				s_IgnoredLayers[layer1] |= 1 << layer2;
				s_IgnoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				s_IgnoredLayers[layer1] &= ~(1 << layer2);
				s_IgnoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return (s_IgnoredLayers[layer1] & (1 << layer2)) != 0;
		}

		// ---- ray queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
			{
				if (!found || hit.m_Distance < hitInfo.m_Distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
			// Sorted nearest first in this stub; Unity's RaycastAll returns its hits in no
			// guaranteed order.
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len < 1E-12f) return hits;
			Vector3 dir = direction / len;
			bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.IsLive) continue;
				if (c.isTrigger && !hitTriggers) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				Vector3 n;
				if (!c.RaycastShape(origin, dir, maxDistance, out d, out n)) continue;
				RaycastHit hit = new RaycastHit();
				hit.m_Collider = c;
				hit.m_Distance = d;
				hit.m_Normal = n;
				hit.m_Point = origin + dir * d;
				hits.Add(hit);
			}
			return hits;
		}

		// ---- simulation ----

		struct Pair : IEquatable<Pair>
		{
			public Collider a;
			public Collider b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair other) { return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b); }
			public override bool Equals(object obj) { return obj is Pair && Equals((Pair)obj); }
			public override int GetHashCode() { return a.GetInstanceID() * 397 ^ b.GetInstanceID(); }
		}

		class Contact
		{
			public Collider a;
			public Collider b;
			public Vector3 normal;    // from b towards a
			public Vector3 point;
			public float depth;
		}

		static List<Pair> s_Triggers = new List<Pair>();
		static Dictionary<Pair, Contact> s_Collisions = new Dictionary<Pair, Contact>();

		/// <summary>Forgets the contacts of the last step and restores the default gravity.</summary>
		internal static void ResetState()
		{
			s_Triggers = new List<Pair>();
			s_Collisions = new Dictionary<Pair, Contact>();
			s_Gravity = s_DefaultGravity;
			queriesHitTriggers = true;
			s_IgnoredLayers = new int[32];
		}

		/// <summary>One physics step of <paramref name="step"/> seconds.</summary>
		public static void Simulate(float step)
		{
			if (step <= 0f) return;
			// Bodies in this stub never sleep, so a resting body gets OnCollisionStay on every
			// step; in Unity a resting body can fall asleep and its Stay messages stop.
			Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
			foreach (Rigidbody rb in bodies)
				if (rb.IsLive) Integrate(rb, step);

			List<Collider> colliders = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.IsLive) colliders.Add(c);
			int n = colliders.Count;
			Rigidbody[] owner = new Rigidbody[n];
			Bounds[] boxes = new Bounds[n];
			for (int i = 0; i < n; i++)
			{
				owner[i] = LiveBody(colliders[i]);
				boxes[i] = Grown(colliders[i]);
			}

			List<Pair> triggers = new List<Pair>();
			Dictionary<Pair, Contact> collisions = new Dictionary<Pair, Contact>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = owner[i], rb = owner[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ReferenceEquals(ra, rb)) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (a.isTrigger || b.isTrigger)
					{
						Contact t = Touch(a, b, 0f);
						if (t != null && t.depth > 0f) triggers.Add(new Pair(a, b));
						continue;
					}
					bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
					if (!da && !db) continue;
					// Resolve from the dynamic side: a is always a dynamic body's collider.
					if (!da)
					{
						Collider tc = a; a = b; b = tc;
						Rigidbody tb = ra; ra = rb; rb = tb;
						bool td = da; da = db; db = td;
					}
					Contact c = Touch(a, b, ContactOffset);
					if (c == null) continue;
					Resolve(c, ra, db ? rb : null);
					collisions[new Pair(a, b)] = c;
					// The bodies moved: their colliders' boxes follow.
					for (int k = 0; k < n; k++)
						if (owner[k] != null && (ReferenceEquals(owner[k], ra) || (db && ReferenceEquals(owner[k], rb))))
							boxes[k] = Grown(colliders[k]);
				}
			}

			List<Pair> oldTriggers = s_Triggers;
			Dictionary<Pair, Contact> oldCollisions = s_Collisions;
			s_Triggers = triggers;
			s_Collisions = collisions;

			foreach (Pair p in triggers)
			{
				bool stay = oldTriggers.Contains(p) || oldTriggers.Contains(new Pair(p.b, p.a));
				SendTrigger(p, stay ? "OnTriggerStay" : "OnTriggerEnter");
			}
			foreach (Pair p in oldTriggers)
			{
				if (triggers.Contains(p) || triggers.Contains(new Pair(p.b, p.a))) continue;
				// As in Unity, no exit is sent for a collider that was destroyed or switched off.
				if (!p.a.IsLive || !p.b.IsLive) continue;
				SendTrigger(p, "OnTriggerExit");
			}
			foreach (KeyValuePair<Pair, Contact> kv in collisions)
			{
				Pair p = kv.Key;
				bool stay = oldCollisions.ContainsKey(p) || oldCollisions.ContainsKey(new Pair(p.b, p.a));
				SendCollision(kv.Value, stay ? "OnCollisionStay" : "OnCollisionEnter");
			}
			foreach (KeyValuePair<Pair, Contact> kv in oldCollisions)
			{
				Pair p = kv.Key;
				if (collisions.ContainsKey(p) || collisions.ContainsKey(new Pair(p.b, p.a))) continue;
				if (!p.a.IsLive || !p.b.IsLive) continue;
				SendCollision(kv.Value, "OnCollisionExit");
			}
		}

		static Bounds Grown(Collider c)
		{
			Bounds b = c.bounds;
			b.Expand(ContactOffset * 2f);
			return b;
		}

		static Rigidbody LiveBody(Collider c)
		{
			Rigidbody rb = c.attachedRigidbody;
			return rb != null && rb.IsLive ? rb : null;
		}

		static void Integrate(Rigidbody rb, float dt)
		{
			Transform t = rb.transform;
			if (rb.isKinematic)
			{
				rb.ClearForces();
				return;
			}
			Vector3 v = rb.velocity;
			v += (rb.m_Force / rb.mass + rb.m_Acceleration) * dt + rb.m_Impulse / rb.mass + rb.m_VelocityChange;
			if (rb.useGravity) v += s_Gravity * dt;
			v *= Mathf.Clamp01(1f - rb.drag * dt);
			// No cap is applied to the angular speed here, unlike Unity, which limits it to the
			// body's maxAngularVelocity.
			Vector3 w = rb.angularVelocity * Mathf.Clamp01(1f - rb.angularDrag * dt);
			rb.velocity = v;
			rb.angularVelocity = w;
			rb.ClearForces();

			t.position = t.position + v * dt;
			float speed = w.magnitude;
			if (speed > 1E-07f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
		}

		/// <summary>Pushes a out of b (both bodies half way if b is dynamic) and removes the closing speed.</summary>
		static void Resolve(Contact c, Rigidbody ra, Rigidbody rb)
		{
			// No friction and no bounce are applied here; Unity's contacts use the colliders'
			// physic materials for both.
			Vector3 n = c.normal;
			float depth = c.depth > 0f ? c.depth : 0f;
			if (rb == null)
			{
				ra.transform.position = ra.transform.position + n * depth;
				float vn = Vector3.Dot(ra.velocity, n);
				if (vn < 0f) ra.velocity = ra.velocity - n * vn;
				return;
			}
			ra.transform.position = ra.transform.position + n * (depth * 0.5f);
			rb.transform.position = rb.transform.position - n * (depth * 0.5f);
			float closing = Vector3.Dot(ra.velocity - rb.velocity, n);
			if (closing < 0f)
			{
				// Perfectly inelastic along the normal: both end with the mass-weighted normal speed.
				float total = ra.mass + rb.mass;
				ra.velocity = ra.velocity - n * (closing * rb.mass / total);
				rb.velocity = rb.velocity + n * (closing * ra.mass / total);
			}
		}

		static void SendTrigger(Pair p, string message)
		{
			Deliver(p.a, message, p.b);
			Deliver(p.b, message, p.a);
		}

		static void SendCollision(Contact c, string message)
		{
			Deliver(c.a, message, MakeCollision(c, c.b, c.normal));
			Deliver(c.b, message, MakeCollision(c, c.a, -c.normal));
		}

		static Collision MakeCollision(Contact c, Collider other, Vector3 normal)
		{
			Collision col = new Collision();
			ContactPoint cp = new ContactPoint();
			cp.m_Point = c.point;
			cp.m_Normal = normal;
			cp.m_OtherCollider = other;
			col.m_Contacts = new ContactPoint[] { cp };
			return col;
		}

		/// <summary>To the collider's object and, if it is another one, its rigidbody's object.</summary>
		static void Deliver(Collider self, string message, object arg)
		{
			if (!self) return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			GameObject bodyObject = rb != null ? rb.gameObject : null;
			if (go && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (bodyObject != null && !ReferenceEquals(bodyObject, go) && bodyObject.activeInHierarchy)
				bodyObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// ---- narrow phase: normal points from b towards a ----

		/// <summary>Shapes closer than this stay in contact (as Unity's default contactOffset), so a body
		/// resting on or against a collider keeps its OnCollisionStay.</summary>
		const float ContactOffset = 0.01f;

		static Contact Touch(Collider a, Collider b, float offset)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
			if (sa != null && sb != null) return SphereSphere(a, b, sa.WorldCenter, sa.WorldRadius, sb.WorldCenter, sb.WorldRadius, offset);
			if (sa != null && bb != null) return SphereBox(a, b, sa.WorldCenter, sa.WorldRadius, bb, offset);
			if (ba != null && sb != null)
			{
				Contact c = SphereBox(b, a, sb.WorldCenter, sb.WorldRadius, ba, offset);
				return Flip(c);
			}
			if (ba != null && bb != null) return BoxBox(ba, bb, offset);
			// Only sphere and box colliders collide in this stub: a pair that includes any other
			// collider type never touches and gets no trigger or collision message, unlike in
			// Unity.
			return null;
		}

		static Contact Flip(Contact c)
		{
			if (c == null) return null;
			Collider t = c.a; c.a = c.b; c.b = t;
			c.normal = -c.normal;
			return c;
		}

		static Contact SphereSphere(Collider a, Collider b, Vector3 ca, float ra, Vector3 cb, float rb, float offset)
		{
			Vector3 d = ca - cb;
			float dist = d.magnitude;
			if (dist >= ra + rb + offset) return null;
			Contact c = new Contact();
			c.a = a; c.b = b;
			c.normal = dist > 1E-06f ? d / dist : Vector3.up;
			c.depth = ra + rb - dist;
			c.point = cb + c.normal * (rb - c.depth * 0.5f);
			return c;
		}

		static Contact SphereBox(Collider a, Collider b, Vector3 center, float radius, BoxCollider box, float offset)
		{
			Quaternion r = box.WorldRotation, inv = Quaternion.Inverse(r);
			Vector3 h = box.WorldHalfExtents, bc = box.WorldCenter;
			Vector3 local = inv * (center - bc);
			Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
			Contact c = new Contact();
			c.a = a; c.b = b;
			Vector3 diff = local - clamped;
			float dist = diff.magnitude;
			if (dist > 1E-06f)
			{
				if (dist >= radius + offset) return null;
				c.normal = r * (diff / dist);
				c.depth = radius - dist;
				c.point = bc + r * clamped;
				return c;
			}
			// Centre inside the box: leave through the nearest face.
			int axis = 0;
			float best = float.MaxValue, sign = 1f;
			for (int i = 0; i < 3; i++)
			{
				float toPos = h[i] - local[i], toNeg = local[i] + h[i];
				if (toPos < best) { best = toPos; axis = i; sign = 1f; }
				if (toNeg < best) { best = toNeg; axis = i; sign = -1f; }
			}
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			Vector3 onFace = local;
			onFace[axis] = sign * h[axis];
			c.normal = r * n;
			c.depth = radius + best;
			c.point = bc + r * onFace;
			return c;
		}

		static Contact BoxBox(BoxCollider a, BoxCollider b, float offset)
		{
			Vector3 ca = a.WorldCenter, cb = b.WorldCenter;
			Quaternion qa = a.WorldRotation, qb = b.WorldRotation;
			Vector3 ha = a.WorldHalfExtents, hb = b.WorldHalfExtents;
			Vector3[] ua = { qa * Vector3.right, qa * Vector3.up, qa * Vector3.forward };
			Vector3[] ub = { qb * Vector3.right, qb * Vector3.up, qb * Vector3.forward };
			Vector3 d = ca - cb;
			float bestDepth = float.MaxValue;
			Vector3 bestAxis = Vector3.up;
			List<Vector3> axes = new List<Vector3>(15);
			axes.AddRange(ua);
			axes.AddRange(ub);
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					axes.Add(Vector3.Cross(ua[i], ub[j]));
			foreach (Vector3 raw in axes)
			{
				float len = raw.magnitude;
				if (len < 1E-05f) continue;
				Vector3 L = raw / len;
				float pa = ha.x * Math.Abs(Vector3.Dot(ua[0], L)) + ha.y * Math.Abs(Vector3.Dot(ua[1], L)) + ha.z * Math.Abs(Vector3.Dot(ua[2], L));
				float pb = hb.x * Math.Abs(Vector3.Dot(ub[0], L)) + hb.y * Math.Abs(Vector3.Dot(ub[1], L)) + hb.z * Math.Abs(Vector3.Dot(ub[2], L));
				float dist = Vector3.Dot(d, L);
				float overlap = pa + pb - Math.Abs(dist);
				if (overlap <= -offset) return null;
				if (overlap < bestDepth - 1E-05f)
				{
					bestDepth = overlap;
					bestAxis = dist >= 0f ? L : -L;
				}
			}
			Contact c = new Contact();
			c.a = a; c.b = b;
			c.normal = bestAxis;
			c.depth = bestDepth;
			// The contact point: the corners of either box inside the other, else the middle of
			// the two boxes' closest points to each other's centre.
			Vector3 sum = Vector3.zero;
			int count = 0;
			AddCornersInside(ca, ua, ha, cb, ub, hb, ref sum, ref count);
			AddCornersInside(cb, ub, hb, ca, ua, ha, ref sum, ref count);
			if (count > 0) c.point = sum / count;
			else c.point = (ClosestInBox(cb, ub, hb, ca) + ClosestInBox(ca, ua, ha, cb)) * 0.5f;
			return c;
		}

		static void AddCornersInside(Vector3 c, Vector3[] u, Vector3 h, Vector3 oc, Vector3[] ou, Vector3 oh, ref Vector3 sum, ref int count)
		{
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = c + u[0] * ((i & 1) != 0 ? h.x : -h.x) + u[1] * ((i & 2) != 0 ? h.y : -h.y) + u[2] * ((i & 4) != 0 ? h.z : -h.z);
				Vector3 rel = p - oc;
				if (Math.Abs(Vector3.Dot(rel, ou[0])) <= oh.x + 1E-04f && Math.Abs(Vector3.Dot(rel, ou[1])) <= oh.y + 1E-04f && Math.Abs(Vector3.Dot(rel, ou[2])) <= oh.z + 1E-04f)
				{
					sum += p;
					count++;
				}
			}
		}

		static Vector3 ClosestInBox(Vector3 c, Vector3[] u, Vector3 h, Vector3 p)
		{
			Vector3 rel = p - c;
			return c + u[0] * Mathf.Clamp(Vector3.Dot(rel, u[0]), -h.x, h.x)
				+ u[1] * Mathf.Clamp(Vector3.Dot(rel, u[1]), -h.y, h.y)
				+ u[2] * Mathf.Clamp(Vector3.Dot(rel, u[2]), -h.z, h.z);
		}
	}
}
