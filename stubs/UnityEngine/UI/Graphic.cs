// Engine stand-in: UnityEngine.UI.Graphic, the base of every drawn UI element. It keeps colour,
// material and raycastTarget in serialized fields; when dirty, its mesh is rebuilt (OnPopulateMesh,
// then every IMeshModifier beside it) on Canvas.ForceUpdateCanvases. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		protected Material m_Material;
		[SerializeField]
		private Color m_Color = Color.white;
		[SerializeField]
		private bool m_RaycastTarget = true;

		[NonSerialized]
		private bool m_VertsDirty;
		[NonSerialized]
		private bool m_MaterialDirty;

		private static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
		private static readonly VertexHelper s_VertexHelper = new VertexHelper();

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value) return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var cr = GetComponent<CanvasRenderer>();
				if (cr == null) cr = gameObject.AddComponent<CanvasRenderer>();
				return cr;
			}
		}

		private static Material s_DefaultUI;

		/// <summary>The material a graphic draws with when none is set.</summary>
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		/// <summary>The material set on the graphic, else the default UI material (setting null goes back to it).</summary>
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value) return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		protected override void Awake()
		{
			base.Awake();
			// A Graphic requires a CanvasRenderer beside it.
			if (GetComponent<CanvasRenderer>() == null) gameObject.AddComponent<CanvasRenderer>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			s_Dirty.Remove(this);
			var cr = GetComponent<CanvasRenderer>();
			if (cr != null) cr.Clear();
			base.OnDisable();
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
			// Templates (assets) are not drawn.
			if (!IsActive() || m_IsAsset) return;
			m_VertsDirty = true;
			s_Dirty.Add(this);
		}

		public virtual void SetMaterialDirty()
		{
			if (!IsActive() || m_IsAsset) return;
			m_MaterialDirty = true;
			s_Dirty.Add(this);
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
			if (update != CanvasUpdate.PreRender) return;
			if (m_VertsDirty)
			{
				UpdateGeometry();
				m_VertsDirty = false;
			}
			if (m_MaterialDirty)
			{
				UpdateMaterial();
				m_MaterialDirty = false;
			}
		}

		protected virtual void UpdateMaterial()
		{
			canvasRenderer.SetMaterial(materialForRendering, mainTexture);
		}

		/// <summary>Builds the mesh: OnPopulateMesh, then each IMeshModifier on this object in order.</summary>
		protected virtual void UpdateGeometry()
		{
			var vh = s_VertexHelper;
			vh.Clear();
			var r = rectTransform;
			if (r != null && r.rect.width >= 0 && r.rect.height >= 0) OnPopulateMesh(vh);
			foreach (var component in GetComponents<Component>())
			{
				var modifier = component as IMeshModifier;
				if (modifier != null) modifier.ModifyMesh(vh);
			}
			var stream = new List<UIVertex>();
			vh.GetUIVertexStream(stream);
			canvasRenderer.SetVertices(stream, stream.Count);
		}

		/// <summary>A quad over the rect in the graphic's colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = GetPixelAdjustedRect();
			var v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(v.x, v.y), color32, new Vector4(0f, 0f));
			vh.AddVert(new Vector3(v.x, v.w), color32, new Vector4(0f, 1f));
			vh.AddVert(new Vector3(v.z, v.w), color32, new Vector4(1f, 1f));
			vh.AddVert(new Vector3(v.z, v.y), color32, new Vector4(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		public Rect GetPixelAdjustedRect()
		{
			var r = rectTransform;
			return r != null ? r.rect : Rect.zero;
		}

		/// <summary>
		/// Whether a raycast at sp reaches this graphic: every ICanvasRaycastFilter (CanvasGroup
		/// included) from here up to the nearest overriding canvas must accept the point.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			return RaycastFilters(transform, sp, eventCamera);
		}

		/// <summary>The filters (CanvasGroup included) from t up to the nearest overriding canvas accept the point.</summary>
		internal static bool RaycastFilters(Transform t, Vector2 sp, Camera eventCamera)
		{
			bool ignoreParentGroups = false;
			bool continueTraversal = true;
			while (t != null)
			{
				foreach (var component in t.GetComponents<Component>())
				{
					var c = component as Canvas;
					if (c != null && c.overrideSorting) continueTraversal = false;
					var filter = component as ICanvasRaycastFilter;
					if (filter == null) continue;
					var behaviour = component as Behaviour;
					if (behaviour != null && !behaviour.isActiveAndEnabled) continue;
					bool raycastValid = true;
					var group = component as CanvasGroup;
					if (group != null)
					{
						if (!ignoreParentGroups)
						{
							raycastValid = filter.IsRaycastLocationValid(sp, eventCamera);
							if (group.ignoreParentGroups) ignoreParentGroups = true;
						}
					}
					else
					{
						raycastValid = filter.IsRaycastLocationValid(sp, eventCamera);
					}
					if (!raycastValid) return false;
				}
				t = continueTraversal ? t.parent : null;
			}
			return true;
		}

		/// <summary>Graphics drawn by canvas c (those whose nearest canvas it is), in drawing order.</summary>
		internal static void CollectGraphics(Canvas c, List<Graphic> list)
		{
			Collect(c.transform, c, list);
		}

		private static void Collect(Transform t, Canvas c, List<Graphic> list)
		{
			if (!t.gameObject.activeInHierarchy) return;
			if (t != c.transform)
			{
				// An enabled nested canvas holds its own graphics; a disabled one shows none.
				if (t.GetComponent<Canvas>() != null) return;
			}
			foreach (var g in t.GetComponents<Graphic>())
			{
				if (g.isActiveAndEnabled) list.Add(g);
			}
			for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), c, list);
		}

		internal static void RebuildDirty()
		{
			if (s_Dirty.Count == 0) return;
			var dirty = new List<Graphic>(s_Dirty);
			s_Dirty.Clear();
			foreach (var g in dirty)
			{
				if (g == null || !g.IsActive()) continue;
				try
				{
					g.Rebuild(CanvasUpdate.PreRender);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void ResetStatic()
		{
			s_Dirty.Clear();
		}
	}
}
