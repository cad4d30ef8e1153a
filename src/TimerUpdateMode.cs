namespace Jalledex {
	public enum TimerUpdateMode {
		/// <summary>
		/// Every frame, with the scaled frame time.
		/// </summary>
		GameSpeed,
		/// <summary>
		/// Every physics step, with the fixed time step.
		/// </summary>
		FixedUpdate,
	}
}
