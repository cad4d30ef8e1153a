// Engine stand-in: UnityEngine.UI.VertexHelper, the vertices and triangle indices a Graphic builds
// before the mesh modifiers (BaseMeshEffect, IMeshModifier) change them.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's VertexHelper, this one takes no Mesh and has no FillMesh, Dispose,
	/// AddUIVertexQuad or AddUIVertexStream. It only keeps the lists.
	/// </summary>
	public class VertexHelper
	{
		private readonly List<Vector3> m_Positions = new List<Vector3>();
		private readonly List<Color32> m_Colors = new List<Color32>();
		private readonly List<Vector4> m_Uv0S = new List<Vector4>();
		private readonly List<Vector4> m_Uv1S = new List<Vector4>();
		private readonly List<Vector4> m_Uv2S = new List<Vector4>();
		private readonly List<Vector4> m_Uv3S = new List<Vector4>();
		private readonly List<Vector3> m_Normals = new List<Vector3>();
		private readonly List<Vector4> m_Tangents = new List<Vector4>();
		private readonly List<int> m_Indices = new List<int>();

		private static readonly Vector4 s_DefaultTangent = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
		private static readonly Vector3 s_DefaultNormal = Vector3.back;

		public VertexHelper()
		{
		}

		public void Clear()
		{
			m_Positions.Clear();
			m_Colors.Clear();
			m_Uv0S.Clear();
			m_Uv1S.Clear();
			m_Uv2S.Clear();
			m_Uv3S.Clear();
			m_Normals.Clear();
			m_Tangents.Clear();
			m_Indices.Clear();
		}

		public int currentVertCount { get { return m_Positions.Count; } }
		public int currentIndexCount { get { return m_Indices.Count; } }

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex.position = m_Positions[i];
			vertex.color = m_Colors[i];
			vertex.uv0 = m_Uv0S[i];
			vertex.uv1 = m_Uv1S[i];
			vertex.uv2 = m_Uv2S[i];
			vertex.uv3 = m_Uv3S[i];
			vertex.normal = m_Normals[i];
			vertex.tangent = m_Tangents[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			m_Positions[i] = vertex.position;
			m_Colors[i] = vertex.color;
			m_Uv0S[i] = vertex.uv0;
			m_Uv1S[i] = vertex.uv1;
			m_Uv2S[i] = vertex.uv2;
			m_Uv3S[i] = vertex.uv3;
			m_Normals[i] = vertex.normal;
			m_Tangents[i] = vertex.tangent;
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
		{
			m_Positions.Add(position);
			m_Colors.Add(color);
			m_Uv0S.Add(uv0);
			m_Uv1S.Add(uv1);
			m_Uv2S.Add(uv2);
			m_Uv3S.Add(uv3);
			m_Normals.Add(normal);
			m_Tangents.Add(tangent);
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
		{
			AddVert(position, color, uv0, Vector4.zero, Vector4.zero, Vector4.zero, s_DefaultNormal, s_DefaultTangent);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		/// <summary>One vertex per index, in index order (six for each quad).</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null) return;
			stream.Clear();
			for (int i = 0; i < m_Indices.Count; i++)
			{
				var v = new UIVertex();
				PopulateUIVertex(ref v, m_Indices[i]);
				stream.Add(v);
			}
		}
	}
}
