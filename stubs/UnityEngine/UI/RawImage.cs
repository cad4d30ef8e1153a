// Engine stand-in: UnityEngine.UI.RawImage, a Graphic showing a Texture.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		public override Texture mainTexture
		{
			// Null without a texture; Unity falls back to white.
			get { return m_Texture; }
		}

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value) return;
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}
	}
}
