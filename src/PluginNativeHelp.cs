using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// Small calls into the device.
	/// </summary>
	public static class PluginNativeHelp
	{
		/// <summary>
		/// Opens the phone dialler on the number.
		/// </summary>
		public static void Native_PhoneCall(string number)
		{
			Application.OpenURL("tel:" + number);
		}

		/// <summary>
		/// The version of the installed game.
		/// </summary>
		public static string Native_GetVersion()
		{
			return Application.version;
		}
	}
}
