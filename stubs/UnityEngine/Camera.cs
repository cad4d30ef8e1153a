// Engine stand-in: UnityEngine.Camera. It renders nothing; it keeps its settings and does the
// projection maths (perspective or orthographic, over Screen or its target texture) that the game's
// screen/world conversions use.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_NearClipPlane = 0.3f;
		[SerializeField] float m_FarClipPlane = 1000f;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] float m_Depth;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		[SerializeField] RenderTexture m_TargetTexture;
		float m_Aspect;
		bool m_AspectSet;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
					if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
				return null;
			}
		}

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
		public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

		/// <summary>Width over height of the target, unless set.</summary>
		public float aspect
		{
			get { return m_AspectSet ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; m_AspectSet = true; }
		}

		/// <summary>The stand-in draws nothing.</summary>
		public void Render() { }

		// Camera space: x right, y up, z forward, from the camera's position and rotation.
		Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

		// Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCameraSpace(position);
			float hh = HalfHeight, hw = hh * aspect;
			float div = m_Orthographic ? 1f : c.z;
			if (!m_Orthographic && Math.Abs(div) < 1E-07f) div = 1E-07f;
			return new Vector3(0.5f + c.x / (div * hw) * 0.5f, 0.5f + c.y / (div * hh) * 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight, hw = hh * aspect;
			float scale = m_Orthographic ? 1f : position.z;
			Vector3 c = new Vector3((position.x - 0.5f) * 2f * hw * scale, (position.y - 0.5f) * 2f * hh * scale, position.z);
			return FromCameraSpace(c);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		/// <summary>From the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, m_NearClipPlane));
			if (m_Orthographic) return new Ray(near, transform.rotation * Vector3.forward);
			return new Ray(near, near - transform.position);
		}

		/// <summary>False when the world-space box lies wholly outside one of the view's six planes.</summary>
		internal bool CanSee(Bounds bounds)
		{
			Vector3 lo = bounds.min, hi = bounds.max;
			float hh = HalfHeight, hw = hh * aspect;
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
				corners[i] = ToCameraSpace(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z));
			for (int plane = 0; plane < 6; plane++)
			{
				bool allOut = true;
				foreach (Vector3 c in corners)
				{
					float sx = m_Orthographic ? hw : c.z * hw, sy = m_Orthographic ? hh : c.z * hh;
					float f;
					switch (plane)
					{
						case 0: f = m_NearClipPlane - c.z; break;
						case 1: f = c.z - m_FarClipPlane; break;
						case 2: f = c.x - sx; break;
						case 3: f = -c.x - sx; break;
						case 4: f = c.y - sy; break;
						default: f = -c.y - sy; break;
					}
					if (f <= 0f) { allOut = false; break; }
				}
				if (allOut) return false;
			}
			return true;
		}
	}
}
