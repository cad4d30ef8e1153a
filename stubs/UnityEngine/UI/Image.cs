// Engine stand-in: UnityEngine.UI.Image, a Graphic showing a Sprite; its settings live in
// serialized fields, so a prefab's values survive Instantiate and the view loader.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Filled
		}

		public enum FillMethod
		{
		}

		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Type m_Type = Type.Simple;
		[SerializeField]
		private float m_FillAmount = 1.0f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value) return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public override Texture mainTexture
		{
			get
			{
				return m_Sprite != null ? m_Sprite.texture : null;
			}
		}

		public Type type { get { return m_Type; } set { if (m_Type != value) { m_Type = value; SetVerticesDirty(); } } }

		/// <summary>How much of a Filled image shows, clamped to 0..1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_FillAmount == v) return;
				m_FillAmount = v;
				SetVerticesDirty();
			}
		}
	}
}
