// Engine stand-in: UnityEngine.RenderTexture, a render target that keeps its settings (nothing is drawn).
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1
	}

	public class RenderTexture : Texture
	{
		static RenderTexture s_Active;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
			useMipMap = false;
			autoGenerateMips = true;
		}

		/// <summary>The render target that reads (Texture2D.ReadPixels) use; null is the screen.</summary>
		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public bool autoGenerateMips { get; set; }
		public bool generateMips { get { return autoGenerateMips; } set { autoGenerateMips = value; } }

		public bool Create() { return true; }

		internal static void ResetState() { s_Active = null; }
	}
}
