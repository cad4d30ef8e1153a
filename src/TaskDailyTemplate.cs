namespace Jalledex
{
	/// <summary>
	/// A daily task, a row of TaskDailyDB; its progress starts again every day.
	/// </summary>
	public class TaskDailyTemplate : TaskTemplate
	{
	}
}
