namespace Jalledex.NewbieGuide
{
	/// <summary>
	/// The input a tutorial step waits for on its target. Automatic waits for a click when the
	/// target handles clicks, and for a press otherwise.
	/// </summary>
	public enum SelectedType
	{
		PointerDown,
		PointerUp,
		PointerClick,
		Automatic,
	}
}
