using System;

namespace Jalledex
{
	/// <summary>
	/// Progress of one daily task. Sorting puts rewards ready to take first, then tasks under
	/// way, then tasks already paid, each by templateId.
	/// </summary>
	public class TaskDaily_userInfo : IComparable
	{
		[Serialize]
		public int templateId;

		[Serialize]
		public int data;

		[Serialize]
		protected bool isGetReward_;

		public bool isGetReward
		{
			get { return isGetReward_; }
			set { isGetReward_ = value; }
		}

		protected virtual TaskTemplate template
		{
			get { return GameAssetMgr.Instance.taskDailyDB.GetRow<TaskDailyTemplate>(templateId); }
		}

		bool IsCompleted
		{
			get
			{
				TaskTemplate t = template;
				return t != null && data >= t.condition;
			}
		}

		int SortState
		{
			get
			{
				if (isGetReward)
					return 2;
				return IsCompleted ? 0 : 1;
			}
		}

		public int CompareTo(object obj)
		{
			TaskDaily_userInfo other = obj as TaskDaily_userInfo;
			if (other == null)
				return -1;
			int result = SortState.CompareTo(other.SortState);
			return result != 0 ? result : templateId.CompareTo(other.templateId);
		}
	}
}
