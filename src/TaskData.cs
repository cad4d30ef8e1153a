using System;
using System.Collections.Generic;

namespace Jalledex
{
	/// <summary>
	/// Daily tasks and achievements. One entry per row of TaskDailyDB and TaskSuccessDB; the
	/// daily entries start again on each new calendar day. Progress comes from the events the game
	/// dispatches through EventDispatcher.
	/// </summary>
	public class TaskData : LoadfinishedCall
	{
		/// <summary>
		/// The events a task can count.
		/// </summary>
		static readonly string[] CountedEvents = new string[]
		{
			EventDefine.levelWin,
			EventDefine.levelCupWin,
			EventDefine.dailyChallengeWin,
			EventDefine.useItem,
			EventDefine.useSkill,
			EventDefine.destroyCar,
			EventDefine.addCar,
			EventDefine.addRole,
			EventDefine.consumeDiamond,
		};

		public Dictionary<int, TaskDailyTemplate> AllDailyTemplateMap = new Dictionary<int, TaskDailyTemplate>();
		public Dictionary<int, TaskSuccessTemplate> AllSuccessTemplateMap = new Dictionary<int, TaskSuccessTemplate>();

		[Serialize]
		public List<TaskDaily_userInfo> taskDaily_myTasks = new List<TaskDaily_userInfo>();

		[Serialize]
		public List<TaskSuccess_userInfo> taskSuccess_mySuccess = new List<TaskSuccess_userInfo>();

		/// <summary>
		/// The day (yyyymmdd) the daily progress belongs to.
		/// </summary>
		[Serialize]
		protected int dailyDate;

		// Only the loaded account's tasks hear the events.
		static TaskData listening;
		Dictionary<string, EventDispatcher.EventHandler> handlers;

		public void OnLoaded()
		{
			CheckForLoaded();
			InitData();
			CheckDailyReset();
			Listen();
		}

		void CheckForLoaded()
		{
			AllDailyTemplateMap.Clear();
			AllSuccessTemplateMap.Clear();

			ExcelDatabase dailyDB = Singleton<GameAssetMgr>.Instance.taskDailyDB;
			foreach (int id in dailyDB.GetKeys())
			{
				AllDailyTemplateMap[id] = dailyDB.GetRow<TaskDailyTemplate>(id);
			}

			ExcelDatabase successDB = Singleton<GameAssetMgr>.Instance.taskSuccessDB;
			foreach (int id in successDB.GetKeys())
			{
				AllSuccessTemplateMap[id] = successDB.GetRow<TaskSuccessTemplate>(id);
			}
		}

		/// <summary>
		/// Gives every row an entry and drops saved entries whose row is gone.
		/// </summary>
		void InitData()
		{
			InitData(taskDaily_myTasks, AllDailyTemplateMap.Keys);
			InitData(taskSuccess_mySuccess, AllSuccessTemplateMap.Keys);
		}

		static void InitData<T>(List<T> infos, ICollection<int> ids) where T : TaskDaily_userInfo, new()
		{
			foreach (int id in ids)
			{
				if (infos.Find(data => data.templateId == id) == null)
				{
					T info = new T();
					info.templateId = id;
					infos.Add(info);
				}
			}
			infos.RemoveAll(data => !ids.Contains(data.templateId));
		}

		static int Today()
		{
			DateTime today = DateTime.Today;
			return today.Year * 10000 + today.Month * 100 + today.Day;
		}

		/// <summary>
		/// On a new day the daily tasks start from nothing again.
		/// </summary>
		void CheckDailyReset()
		{
			int today = Today();
			if (dailyDate == today)
			{
				return;
			}
			dailyDate = today;
			foreach (TaskDaily_userInfo task in taskDaily_myTasks)
			{
				task.data = 0;
				task.isGetReward = false;
			}
		}

		void Listen()
		{
			if (listening != null && listening != this)
			{
				listening.StopListening();
			}
			listening = this;

			if (handlers == null)
			{
				handlers = new Dictionary<string, EventDispatcher.EventHandler>();
				foreach (string evt in CountedEvents)
				{
					string eventName = evt;
					handlers[eventName] = delegate (object[] p)
					{
						OnGameEvent(eventName, p);
					};
				}
			}
			foreach (KeyValuePair<string, EventDispatcher.EventHandler> pair in handlers)
			{
				Singleton<EventDispatcher>.Instance.Add(pair.Key, pair.Value);
			}
		}

		void StopListening()
		{
			if (handlers != null)
			{
				foreach (KeyValuePair<string, EventDispatcher.EventHandler> pair in handlers)
				{
					Singleton<EventDispatcher>.Instance.Remove(pair.Key, pair.Value);
				}
			}
			if (listening == this)
			{
				listening = null;
			}
		}

		void OnGameEvent(string eventName, object[] p)
		{
			int amount = 1;
			// consumeDiamond carries the diamonds spent.
			if (eventName == EventDefine.consumeDiamond && p != null && p.Length > 0)
			{
				amount = Convert.ToInt32(p[0]);
			}
			AddProgress(eventName, amount);
		}

		/// <summary>
		/// Advances every task that counts this event and has not been paid, up to its condition.
		/// </summary>
		void AddProgress(string eventName, int amount)
		{
			CheckDailyReset();

			bool changed = false;
			foreach (TaskDaily_userInfo task in taskDaily_myTasks)
			{
				TaskDailyTemplate template;
				if (AllDailyTemplateMap.TryGetValue(task.templateId, out template))
				{
					changed |= AddProgress(task, template, eventName, amount);
				}
			}
			foreach (TaskSuccess_userInfo task in taskSuccess_mySuccess)
			{
				TaskSuccessTemplate template;
				if (AllSuccessTemplateMap.TryGetValue(task.templateId, out template))
				{
					changed |= AddProgress(task, template, eventName, amount);
				}
			}

			if (changed)
			{
				UITask.RefreshUI();
			}
		}

		static bool AddProgress(TaskDaily_userInfo task, TaskTemplate template, string eventName, int amount)
		{
			if (template == null || template.eventName != eventName || task.isGetReward || task.data >= template.condition)
			{
				return false;
			}
			task.data = Math.Min(task.data + amount, template.condition);
			return true;
		}
	}
}
