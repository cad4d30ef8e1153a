namespace Jalledex {
	/// <summary>
	/// Orders the timers of a TimerBehaviour: a higher priority runs earlier in the frame. Without
	/// the attribute the priority is 0.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
	public class TimerPriorityAttribute : System.Attribute {
		public int Priority { get; private set; }

		public TimerPriorityAttribute(int priority) {
			Priority = priority;
		}
	}
}
