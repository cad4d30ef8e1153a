// Engine stand-in: asset classes (TextAsset, Texture, Texture2D, Sprite, AudioClip, Material, Shader,
// Mesh, CombineInstance). Art and sound are blank placeholders that keep their state and draw or
// play nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		/// <summary>
		/// An empty TextAsset holds no bytes, so its text is empty rather than null.
		/// </summary>
		[SerializeField] internal byte[] m_Bytes = new byte[0];

		public TextAsset() { }

		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		public string text
		{
			get
			{
				// A UTF-8 byte order mark is not part of the text.
				if (m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF)
					return Encoding.UTF8.GetString(m_Bytes, 3, m_Bytes.Length - 3);
				return Encoding.UTF8.GetString(m_Bytes);
			}
		}

		public override string ToString() { return text; }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	public enum TextureWrapMode
	{
		Clamp = 1,
	}

	public class Texture : Object
	{
		[SerializeField] internal int m_Width;
		[SerializeField] internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		[SerializeField] internal TextureFormat m_Format = TextureFormat.RGBA32;
		[SerializeField] internal bool m_MipChain = true;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_MipChain = mipChain;
		}

		internal Texture2D() { }

		// Reads from the active render target; nothing is drawn here, so the texture stays blank.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>
		/// Apply does nothing in this stub; in Unity it uploads the texture's pixel changes to the
		/// GPU.
		/// </summary>
		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		[SerializeField] internal Texture2D m_Texture;
		[SerializeField] internal Vector2 m_Pivot;
		[SerializeField] internal float m_PixelsPerUnit = 100f;

		internal Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>
		/// Here the rect only scales the pivot into pixels and is not kept, unlike Unity, whose
		/// sprite keeps it as its rect.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			s.m_Name = texture != null ? texture.name : "";
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		// A blank placeholder: no sound, so no length.
		public float length { get { return 0f; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		internal Shader() { }

		/// <summary>
		/// Any non-empty name gives a shader in this stub, created and cached on first use, unlike
		/// Unity, where a name with no such shader gives null.
		/// </summary>
		internal static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.m_Name = name;
				s.m_IsAsset = true;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		[SerializeField] internal Color m_Color = Color.white;
		[SerializeField] internal Texture m_MainTexture;

		/// <summary>
		/// The shader argument is ignored in this stub; Unity's Material keeps it as its shader.
		/// </summary>
		public Material(Shader shader)
		{
			m_Name = "";
		}

		internal Material() { }

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
	}

	public sealed class Mesh : Object
	{
		[SerializeField] internal Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] internal Color[] m_Colors = new Color[0];
		[SerializeField] internal int[] m_Triangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		// Merges the meshes' vertices (moved by each instance's matrix when useMatrices) and triangles.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes is ignored and all triangles land in one list, unlike Unity, which
			// with mergeSubMeshes false keeps one submesh per instance.
			List<Vector3> verts = new List<Vector3>();
			List<Color> cols = new List<Color>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh.m_Vertices)
					verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				cols.AddRange(ci.mesh.m_Colors);
				foreach (int t in ci.mesh.m_Triangles)
					tris.Add(t + offset);
			}
			m_Vertices = verts.ToArray();
			m_Colors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
			m_Triangles = tris.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
