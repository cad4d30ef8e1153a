// Engine stand-in: UnityEngine.SystemInfo, what the desktop player reports about the machine.
namespace UnityEngine
{
	public enum NPOTSupport
	{
		None = 0,
		Full = 2
	}

	public sealed class SystemInfo
	{
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
	}
}
