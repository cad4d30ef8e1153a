// Engine stand-in: UnityEngine.Canvas and RenderMode. A canvas keeps its render settings (a root
// Screen Space - Camera canvas stands planeDistance in front of its camera); nested
// canvases sort with their root canvas unless overrideSorting is on. Nothing is drawn: dirty
// graphics rebuild their mesh in ForceUpdateCanvases.
using UnityEngine.UI;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField]
		private Camera m_Camera;
		[SerializeField]
		private bool m_OverrideSorting;
		[SerializeField]
		private int m_SortingOrder;
		[SerializeField]
		private float m_PlaneDistance = 100f;

		public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; PlaceOnCamera(); } }
		public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		/// <summary>No active and enabled canvas above this one.</summary>
		public bool isRootCanvas
		{
			get { return FindParentCanvas(transform.parent) == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (var c = FindParentCanvas(transform.parent); c != null; c = FindParentCanvas(c.transform.parent)) root = c;
				return root;
			}
		}

		/// <summary>The order the canvas draws with: its own when root or overriding, else its parent canvas's.</summary>
		internal int EffectiveSortingOrder
		{
			get
			{
				Canvas c = this;
				while (!c.overrideSorting)
				{
					var parent = FindParentCanvas(c.transform.parent);
					if (parent == null) break;
					c = parent;
				}
				return c.sortingOrder;
			}
		}

		/// <summary>The first active and enabled canvas from t up its parents.</summary>
		internal static Canvas FindParentCanvas(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var canvas = t.GetComponent<Canvas>();
				if (canvas != null && canvas.isActiveAndEnabled) return canvas;
			}
			return null;
		}

		/// <summary>A disabled canvas on t or above it: Unity neither draws nor raycasts what it holds.</summary>
		internal static bool UnderDisabledCanvas(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var canvas = t.GetComponent<Canvas>();
				if (canvas != null && !canvas.enabled) return true;
			}
			return false;
		}

		/// <summary>
		/// A root Screen Space - Camera canvas stands planeDistance in front of its camera, facing it,
		/// scaled so that one canvas unit is one pixel of the camera's view.
		/// </summary>
		internal void PlaceOnCamera()
		{
			if (m_RenderMode != RenderMode.ScreenSpaceCamera || m_Camera == null || !isRootCanvas) return;
			Transform cam = m_Camera.transform;
			float viewHeight = m_Camera.orthographic ? 2f * m_Camera.orthographicSize : 2f * m_PlaneDistance * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float scale = viewHeight / m_Camera.pixelHeight;
			transform.rotation = cam.rotation;
			transform.position = cam.position + cam.forward * m_PlaneDistance;
			transform.localScale = new Vector3(scale, scale, scale);
		}

		internal static void SendWillRenderCanvases()
		{
			foreach (Canvas canvas in FindObjectsOfType<Canvas>()) canvas.PlaceOnCamera();
			Graphic.RebuildDirty();
		}
	}
}
