// Engine stand-in: UnityEngine.UI.Text. The string lives in the serialized m_Text; the mesh is one
// quad per character (fontSize high, half as wide), lines going down, so mesh effects such as
// TextSpacing see the usual six stream vertices a character.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		[SerializeField]
		private int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text)) return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
			if (string.IsNullOrEmpty(m_Text)) return;
			Rect r = GetPixelAdjustedRect();
			float w = m_FontSize * 0.5f;
			float h = m_FontSize;
			Color32 c = color;
			float x = r.xMin;
			float y = r.yMax;
			foreach (char ch in m_Text)
			{
				if (ch == '\n')
				{
					x = r.xMin;
					y -= h;
					continue;
				}
				int start = toFill.currentVertCount;
				toFill.AddVert(new Vector3(x, y), c, new Vector4(0f, 1f));
				toFill.AddVert(new Vector3(x + w, y), c, new Vector4(1f, 1f));
				toFill.AddVert(new Vector3(x + w, y - h), c, new Vector4(1f, 0f));
				toFill.AddVert(new Vector3(x, y - h), c, new Vector4(0f, 0f));
				toFill.AddTriangle(start, start + 1, start + 2);
				toFill.AddTriangle(start + 2, start + 3, start);
				x += w;
			}
		}
	}
}
