// Engine stand-in: UnityEngine.CanvasRenderer, which keeps the colour/alpha and the mesh a Graphic
// hands to the canvas. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;
		private Material m_Material;
		private Texture m_Texture;
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

		public void SetAlpha(float alpha) { m_Color.a = alpha; }

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}

		/// <summary>The triangle list to draw, three vertices a triangle.</summary>
		public void SetVertices(List<UIVertex> vertices, int size)
		{
			m_Vertices.Clear();
			for (int i = 0; i < size && i < vertices.Count; i++) m_Vertices.Add(vertices[i]);
		}

		public void Clear() { m_Vertices.Clear(); }
	}
}
