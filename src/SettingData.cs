namespace Jalledex
{
	/// <summary>
	/// Player settings kept in the save.
	/// </summary>
	public class SettingData
	{
		/// <summary>
		/// Steer by tilting the device instead of the on-screen buttons.
		/// </summary>
		[Serialize]
		public bool isUseAccel = false;

		[Serialize]
		public bool isMusicOn = true;

		[Serialize]
		public bool isAudioOn = true;

		/// <summary>
		/// Power saving runs at 30 frames a second instead of 55.
		/// </summary>
		[Serialize]
		public bool isPowerSave = false;
	}
}
