using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Jalledex.Tests
{
	/// <summary>
	/// The game's data: the save, the tables and the task counters, as the game uses them.
	/// </summary>
	public class DataTests
	{
		static GameAssetMgr Tables { get { return Singleton<GameAssetMgr>.Instance; } }

		// Every saved field of the parts of the account that a load must give back unchanged.
		static string[] Saved(Account account)
		{
			return new object[] { account.setting, account.level, account.car, account.role, account.item, account.task }
				.Select(JsonSerializer.Serialize).ToArray();
		}

		// Items used in a race, as the race screen tells it.
		static void UseItems(int count)
		{
			for (int i = 0; i < count; i++)
				Singleton<EventDispatcher>.Instance.Dispatch(EventDefine.useItem, ItemType.DaoDan);
		}

		[Fact]
		public void AnAccountComesBackWithItsCarsRolesLevelsItemsSettingsAndTasksAfterAQuit()
		{
			Game.Boot();
			Account account = Account.Instance;
			int car = Tables.carDB.GetKey(1), chipsCar = Tables.carDB.GetKey(2), role = Tables.roleDB.GetKey(1);
			int level = Tables.levelDB.GetKey(1), next = Tables.levelDB.GetKey(2);
			account.car.AddCar(car);
			account.car.GetCarUserInfo(car).Upgrade(2);
			account.car.AddChips(chipsCar, 7);
			account.car.CurCarId = car;
			account.role.AddRole(role);
			account.role.GetRoleUserInfo(role).Upgrade(3);
			account.role.CurRoleId = role;
			account.level.OnMatchResult(level, -1, true, 3, 50, 0);
			account.item.AddItem(ItemType.ShuiDan, 4);
			account.setting.isUseAccel = true;
			UseItems(2);
			int gold = account.currency.gold;
			string[] saved = Saved(account);

			Game.Restart();

			account = Account.Instance;
			Assert.Equal(saved, Saved(account));
			Assert.Equal(car, account.car.CurCarId);
			Assert.Equal(2, account.car.GetCurCarUserInfo().level);
			Assert.True(account.car.GetCarUserInfo(car).isGot);
			Assert.False(account.car.GetCarUserInfo(chipsCar).isGot);
			Assert.Equal(7, account.car.GetCarUserInfo(chipsCar).chipCount);
			Assert.Equal(role, account.role.GetCurRoleUserInfo().id);
			Assert.Equal(3, account.role.GetCurRoleUserInfo().level);
			Assert.Equal(2, account.role.roleInfos.Count);
			Assert.Equal(3, account.level.GetLevelUserInfo(level).star);
			Assert.Equal(1, account.level.GetLevelUserInfo(level).winCount);
			Assert.False(account.level.GetLevelUserInfo(next).isLocked);
			Assert.Equal(3, account.currency.star);
			Assert.Equal(gold, account.currency.gold);
			Assert.Equal(4, account.item.FindUserItem((int)ItemType.ShuiDan).number);
			Assert.True(account.setting.isUseAccel);
			// The loaded tasks go on counting from where they were.
			UseItems(1);
			Assert.Equal(3, account.task.taskDaily_myTasks.Single(t => t.templateId == 2).data);
		}

		[Fact]
		public void ATableRowIsReadByKeyInTableOrderAndAMissingKeyGivesNothing()
		{
			Game.Boot();
			// RoleDB is not in key order: its first row is the first driver of a new account.
			Assert.Equal(new[] { 6009, 6001 }, Tables.roleDB.GetKeys().Take(2));
			RoleTemplate bro = Tables.roleDB.GetRow<RoleTemplate>(6009);
			Assert.Equal("Big Bro", bro.name);
			Assert.Equal(8, bro.audioPaths.Length);
			Assert.Equal("Voice/voice7.wav", bro.audioPaths[7]);
			Assert.Same(bro, Tables.roleDB.GetRow<RoleTemplate>(6009));
			LevelTemplate rival = Tables.levelDB.GetRow<LevelTemplate>(2);
			Assert.Equal(new[] { 9000, 0, 6103, 0, 5001, 1, 6001, 1, 5000, 2, 6002, 1 }, rival.npcIds);
			Assert.Equal(new[] { 1, 2, 3 }, Tables.chapterDB.GetRow<ChapterTemplate>(1).levels.Select(l => l.templateId).Take(3));

			Assert.Null(Tables.roleDB.GetRow<RoleTemplate>(12345));
			Assert.Null(Tables.levelDB.GetRow<LevelTemplate>(-1));
			// A driver with no row is not given, and no task counts it.
			Account.Instance.role.AddRole(12345);
			Assert.Null(Account.Instance.role.GetRoleUserInfo(12345));
			Assert.Single(Account.Instance.role.roleInfos);
			Assert.Equal(0, Account.Instance.task.taskSuccess_mySuccess.Single(t => t.templateId == 108).data);
		}

		[Fact]
		public void TasksCountTheEventsTheGameDispatchesUpToTheirConditionAndDailiesStartAgainNextDay()
		{
			Game.Boot();
			TaskData task = Account.Instance.task;
			Func<int, int> progress = id => id < 100
				? task.taskDaily_myTasks.Single(t => t.templateId == id).data
				: task.taskSuccess_mySuccess.Single(t => t.templateId == id).data;
			int car = Tables.carDB.GetKey(1);

			// The car and driver a new account starts with are not gains; later ones are.
			Assert.Equal(0, progress(107));
			Assert.Equal(0, progress(108));
			Account.Instance.car.AddCar(car);
			Account.Instance.role.AddRole(Tables.roleDB.GetKey(1));
			Assert.Equal(1, progress(107));
			Assert.Equal(1, progress(108));

			// Items used in a race: the daily count stops at its condition.
			UseItems(6);
			Assert.Equal(5, progress(2));
			Assert.Equal(6, progress(104));
			Assert.Equal(0, progress(3));

			// The next day the dailies count from nothing; the achievements go on.
			DateTime yesterday = DateTime.Today.AddDays(-1);
			typeof(TaskData).GetField("dailyDate", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(task, yesterday.Year * 10000 + yesterday.Month * 100 + yesterday.Day);
			UseItems(1);
			Assert.Equal(1, progress(2));
			Assert.Equal(7, progress(104));
		}
	}
}
