namespace Jalledex
{
	/// <summary>
	/// Progress of one achievement.
	/// </summary>
	public class TaskSuccess_userInfo : TaskDaily_userInfo
	{
		protected override TaskTemplate template
		{
			get { return GameAssetMgr.Instance.taskSuccessDB.GetRow<TaskSuccessTemplate>(templateId); }
		}
	}
}
