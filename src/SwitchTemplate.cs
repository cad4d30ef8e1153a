namespace Jalledex
{
	/// <summary>
	/// A switch, a row of SwitchDB: its key and value (text). See SwitchDefine.
	/// </summary>
	public class SwitchTemplate
	{
		public int templateId;
		public string key;
		public string value;
	}
}
