namespace Jalledex.NewbieGuide
{
	/// <summary>
	/// A tutorial target waiting for its input. selectedEvent fires once, with true when the
	/// target was disabled before it was pressed and false when it was pressed; onUpdateEvent
	/// fires every frame while it waits.
	/// </summary>
	public interface ISelectedEvent
	{
		event System.Action<bool> selectedEvent;
		event System.Action onUpdateEvent;
	}
}
