namespace Jalledex
{
	/// <summary>
	/// An achievement, a row of TaskSuccessDB; its progress is never reset.
	/// </summary>
	public class TaskSuccessTemplate : TaskTemplate
	{
	}
}
