// Engine stand-in: UnityEngine.Rigidbody. Physics.Simulate integrates it each fixed step
// (forces, gravity, drag, velocity, spin) and writes the result to its transform; position and
// rotation read and write the transform directly.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyInterpolation m_Interpolate;

		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		Vector3 m_CenterOfMass;
		bool m_CenterOfMassSet;

		// Accumulated until the next step, per ForceMode.
		internal Vector3 m_Force;
		internal Vector3 m_Acceleration;
		internal Vector3 m_Impulse;
		internal Vector3 m_VelocityChange;

		public float mass { get { return m_Mass; } set { m_Mass = value < 1E-07f ? 1E-07f : value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyInterpolation interpolation { get { return m_Interpolate; } set { m_Interpolate = value; } }

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

		/// <summary>Local centre of mass; the stand-in keeps it as state (no torque from off-centre forces).</summary>
		public Vector3 centerOfMass
		{
			get { return m_CenterOfMassSet ? m_CenterOfMass : Vector3.zero; }
			set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_Force += force; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_Impulse += force; break;
				case ForceMode.VelocityChange: m_VelocityChange += force; break;
			}
		}

		internal bool IsLive { get { return this && gameObject.activeInHierarchy; } }

		internal void ClearForces()
		{
			m_Force = m_Acceleration = m_Impulse = m_VelocityChange = Vector3.zero;
		}
	}
}
