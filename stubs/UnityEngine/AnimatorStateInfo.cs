// Engine stand-in: UnityEngine.AnimatorStateInfo, the state an Animator layer was last told to play.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		internal AnimatorStateInfo(string name) { m_Name = name; }

		string ShortName
		{
			get
			{
				if (m_Name == null) return "";
				int dot = m_Name.LastIndexOf('.');
				return dot < 0 ? m_Name : m_Name.Substring(dot + 1);
			}
		}

		string FullPath
		{
			get
			{
				if (m_Name == null) return "";
				return m_Name.IndexOf('.') < 0 ? "Base Layer." + m_Name : m_Name;
			}
		}

		/// <summary>Matches the state's name or its "Layer.State" path.</summary>
		public bool IsName(string name) { return m_Name != null && (name == ShortName || name == FullPath); }
		public int shortNameHash { get { return Animator.StringToHash(ShortName); } }
		public int fullPathHash { get { return Animator.StringToHash(FullPath); } }
	}
}
