using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalledex.Tests
{
	/// <summary>
	/// The level map, the race on the stand-in track (Track01_Logic: a round loop of radius 40 that a
	/// steer of about 0.5 follows) and its settlement.
	/// </summary>
	public class RaceTests
	{
		static Scene Race { get { return MonoSingleton<Scene>.Instance; } }
		static SettlementManager Settlement { get { return SettlementManager.Instance; } }

		// From the title to the main menu (a gift offer declined), then the level map.
		static void ToLevelMap()
		{
			Game.ToMenu();
			UILevel.Open();
			Game.Run(1);
			Game.DeclineGifts();
		}

		// A tap (on the n-th of that name) after the gift offers that came up are declined.
		static void Tap(string path, int n = 1)
		{
			Game.DeclineGifts();
			Game.Click(path, n);
			Game.Run(0.5f);
		}

		// Taps the n-th level tile on the map (1: 01-01, 2: 01-02, 5: 02-01), then Yes on its confirm panel.
		static void Enter(int tile, float steer = 0.5f)
		{
			Game.Click("Level(Clone)", tile);
			Game.Run(0.5f);
			PlayerHost.SetAxis("Horizontal", steer);
			Game.Click("LevelConfirm/Button_Yes");
		}

		// Runs the race, declining the gift offers (a shield when hit) that pause it.
		static void RunUntil(Func<bool> done, float seconds)
		{
			for (float t = 0; t < seconds && !done(); t += 0.5f)
			{
				Game.DeclineGifts();
				Game.Run(0.5f);
			}
			Assert.True(done(), "not reached in " + seconds + " s; karts: " + (Race == null || Race.kartRoleList == null ? "" : string.Join(" | ", Race.kartRoleList.Select(k => k.name + " d=" + k.racingDistance.ToString("0") + " lap=" + k.turnNumber + " p=" + k.transform.position + " v=" + k.carController.CurrentSpeed.ToString("0") + " " + k.deathType)))
				+ "\nUI:\n" + Game.UI + "\nexceptions:\n" + string.Join("\n", PlayerHost.Exceptions));
		}

		static LevelTemplate Row(int id) { return GameAssetMgr.Instance.levelDB.GetRow<LevelTemplate>(id); }

		// Into a race of that tile, up to the start (the countdown over). The computer karts keep the
		// items they pick up, so no hit decides the race the tests mean the player to win.
		static void StartRace(int tile, float steer = 0.5f)
		{
			Enter(tile, steer);
			RunUntil(() => Race != null && Race.startGame, 10);
			foreach (NpcController npc in UnityEngine.Object.FindObjectsOfType<NpcController>())
				npc.autoUseItem = false;
		}

		// To the end of the race and the ranking list the settlement queues.
		static void RunToTheRanking()
		{
			RunUntil(() => Settlement.isFinish && UnityEngine.Object.FindObjectOfType<UIRankingList>() != null, 60);
		}

		// From the ranking list through the reward, star reward and card flip back to the main menu.
		static void ThroughTheResults()
		{
			Tap("RankingList/Next");
			Game.Run(3);
			Tap("StarReward/Button_Yes");
			Tap("Reward/Bg");
			Tap("CardContent/Card2");
			Game.Run(2);
			Tap("TurnOverACard/Next");
			Game.Run(3);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIMain>());
		}

		static bool Shown(GameObject tile, string child) { return tile.transform.Find(child).gameObject.activeSelf; }
		static GameObject Tile(string name) { return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "Text_Name" && t.text == name).transform.parent.gameObject; }

		static void ReopenMap()
		{
			UIPanelManager.Instance.Clear();
			UILevel.Open();
			Game.Run(1);
			Game.DeclineGifts();
		}

		[Fact]
		public void TheLevelMapPagesChaptersLocksLevelsByStarsAndOpensChestsAndCups()
		{
			ToLevelMap();
			LevelData levels = Account.Instance.level;
			Assert.True(Shown(Tile("01-02"), "LockGroup"));
			Tap("Level(Clone)", 2);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UILevelConfirm>());

			PageArrowControl arrows = UnityEngine.Object.FindObjectOfType<PageArrowControl>();
			Tap("Page/Button_Right");
			Assert.Equal(1, arrows.page.CurrentPageIndex);

			// The second chapter for diamonds: its first level opens with it.
			CurrencyTool.AddMoney(CurrencyType.Diamond, 80);
			Tap("Button_Unlock");
			Assert.Equal(30, Account.Instance.currency.diamond);
			Assert.False(levels.GetChapterUserInfo(2).isLocked);
			Assert.True(Shown(Tile("02-01"), "UnlockGroup"));

			// Every star of the first chapter: its chest gives its reward once.
			foreach (LevelTemplate level in levels.GetChapterUserInfo(1).template.levels)
			{
				levels.GetLevelUserInfo(level.templateId).star = 3;
				levels.GetLevelUserInfo(level.templateId).isLocked = false;
			}
			ReopenMap();
			Tap("Image_Reward_Close");
			Tap("GetReward/Button_OK");
			Assert.Equal(30 + 20, Account.Instance.currency.diamond);
			Assert.True(levels.GetChapterUserInfo(1).isGotReward);
			Assert.NotNull(PlayerHost.Find("Image_Reward_Open"));

			// A cup level races its current round as part of the cup.
			Tap("Level(Clone)", 4);
			Assert.Equal("Spring Cup", PlayerHost.Find("LevelCup/Text_Title").GetComponent<Text>().text);
			PlayerHost.SetAxis("Horizontal", 0.5f);
			Tap("LevelCup/Button_Yes");
			RunUntil(() => Race != null && Race.startGame, 10);
			Assert.Equal(101, Race.levelId);
			Assert.Equal(4, Race.cupId);
			RunUntil(() => Settlement.isFinish, 40);
			Assert.Equal(1, levels.GetLevelUserInfo(4).cupRound);

			ReopenMap();
			foreach (string gift in new[] { "Button_Gift1", "Button_Gift2" })
			{
				Tap(gift);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIBuyGift>());
				Game.DeclineGifts();
			}
		}

		[Fact]
		public void ALevelFromTheMapRunsToTheCardFlipAndTheResultIsKept()
		{
			ToLevelMap();
			int hearts = Account.Instance.currency.heart, gold = Account.Instance.currency.gold;
			StartRace(1);
			Assert.Equal(hearts - 1, Account.Instance.currency.heart);
			RunToTheRanking();
			Assert.Equal(1, Race.player.ranking);
			Assert.True(Settlement.IsVictory());
			int stars = Settlement.CalculateStarNumber();
			gold += Race.GetGoldCount(stars);
			ThroughTheResults();
			Assert.True(Account.Instance.currency.gold >= gold);

			Game.Restart();
			Assert.Equal(stars, Account.Instance.level.GetLevelUserInfo(1).star);
			Assert.Equal(stars, Account.Instance.currency.star);
			Assert.True(Account.Instance.currency.gold > 0);
			Assert.False(Account.Instance.level.GetLevelUserInfo(2).isLocked);
		}

		[Fact]
		public void AFlippedCardIsCreditedAndGetAllIsPaidThroughThePlugin()
		{
			ToLevelMap();
			Row(1).rewards = Enumerable.Repeat(new[] { 100003, 100, 1 }, 6).SelectMany(r => r).ToArray();
			GameAssetMgr.Instance.gameConfig.giftMode = UIBuyGift.GiftMode.PuTong;
			StartRace(1);
			RunToTheRanking();
			Tap("RankingList/Next");
			Game.Run(3);
			Tap("StarReward/Button_Yes");
			Tap("Reward/Bg");
			int gold = Account.Instance.currency.gold;
			Tap("CardContent/Card4");
			Assert.Equal(gold + 100, Account.Instance.currency.gold);
			Game.Run(2);
			Tap("Mode/PuTong/GetAll");
			Assert.Equal(gold + 100, Account.Instance.currency.gold);
			Account.plugin.OnPay(new AccoutPlugin.Result { success = true });
			Assert.Equal(gold + 600, Account.Instance.currency.gold);
		}

		[Fact]
		public void AnItemPickedUpOnTheTrackIsUsedFromTheBag()
		{
			ToLevelMap();
			StartRace(1);
			RunUntil(() => Race.player.obtainedItem != null && Race.player.obtainedItem.type != ItemType.Random, 20);
			ItemType type = Race.player.obtainedItem.type;
			Game.Click("BagItems/ObtainedItem");
			Game.Run(0.2f);
			Assert.Null(Race.player.obtainedItem);
			if (type == ItemType.DanQi)
				Assert.NotNull(Race.player.GetComponent<AccelerationEffect>());
			else if (type == ItemType.HuZhao)
				Assert.True(Race.player.shieldStatus > 0);
			else if (type == ItemType.TuoLuo)
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<SpinningTopTrigger>());
			else
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<MissileTracking>());
		}

		// Into a race with a driver of level 10 and one skill book.
		static void StartRaceWithASkillBook()
		{
			ToLevelMap();
			Account.Instance.role.GetCurRoleUserInfo().Upgrade(10);
			Account.Instance.item.AddItem(ItemType.SkillBook, 1);
			StartRace(1);
		}

		[Fact]
		public void ASkillIsCastWithASkillBookOnceItHasCooledDown()
		{
			StartRaceWithASkillBook();
			Tap("SkillItem");
			Assert.False(Race.player.skill.isExecuting);
			Game.DeclineGifts();
			Assert.Equal(1, Account.Instance.item.FindUserItem(6).number);
			RunUntil(() => Race.player.skill.isCooldown, 15);
			int shield = Race.player.shieldStatus;
			Game.Click("SkillItem");
			Assert.True(Race.player.skill.isExecuting);
			Assert.True(Race.player.shieldStatus > shield);
			Assert.Equal(0, Account.Instance.item.FindUserItem(6).number);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<VertigoTrigger>());
			RunUntil(() => !Race.player.skill.isExecuting, 10);
			Assert.Equal(shield, Race.player.shieldStatus);
		}

		[Fact]
		public void ASkillCastWhileAHitHoldsTheKartComesAliveWithIt()
		{
			StartRaceWithASkillBook();
			Game.DeclineGifts();
			RunUntil(() => Race.player.skill.isCooldown, 15);
			Race.player.carController.Enable = false;
			Game.Click("SkillItem");
			Assert.Empty(PlayerHost.Exceptions);
			Race.player.carController.Enable = true;
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<VertigoTrigger>());
			RunUntil(() => !Race.player.skill.isExecuting, 10);
		}

		// Into the knockout level 01-03, its first kart put out at 3 s and one more every 2 s.
		static void StartEliminationRace(float steer)
		{
			ToLevelMap();
			Row(3).eliminationStartTime = 3;
			Row(3).eliminationIntervalTime = 2;
			Account.Instance.level.GetLevelUserInfo(3).isLocked = false;
			ReopenMap();
			StartRace(3, steer);
		}

		[Fact]
		public void TheSnakesMissileJumpsOnToTheNextRacerWithinItsRange()
		{
			ToLevelMap();
			Account.Instance.role.AddRole(6104);
			Account.Instance.role.CurRoleId = 6104;
			Account.Instance.item.AddItem(ItemType.SkillBook, 1);
			ReopenMap();
			StartRace(1);
			// At the start the others stand a few metres apart on the grid ahead, well within 30.
			KartRole[] others = Race.kartRoleList.Where(k => k != Race.player).ToArray();
			int[] health = others.Select(k => k.health).ToArray();
			Race.player.skill.ClearCooldown();
			Game.Click("SkillItem");
			RunUntil(() => !Race.player.skill.isExecuting, 10);
			Assert.True(others.Where((k, i) => k.health < health[i]).Count() > 1);
		}

		[Fact]
		public void AnEliminationLevelPutsOutTheLastKartUntilOneIsLeft()
		{
			StartEliminationRace(0.5f);
			Assert.False(PlayerHost.Find("Finish") != null, "no finish line in an elimination race");
			var order = new System.Collections.Generic.List<KartRole>();
			RunUntil(() =>
			{
				foreach (KartRole k in Race.kartRoleList.Where(k => k.deathType == DeathType.Elimination && !order.Contains(k)))
					order.Add(k);
				return Settlement.isFinish;
			}, 20);
			Assert.Equal(3, order.Count);
			Assert.DoesNotContain(Race.player, order);
			Assert.Equal(1, Race.player.ranking);
			// The ranking puts the ones put out later before the earlier ones.
			Assert.Equal(order.AsEnumerable().Reverse().ToArray(), Race.kartRoleList.Where(k => k != Race.player).OrderBy(k => k.ranking).ToArray());
		}

		[Fact]
		public void AnEliminationLevelEndsWithThePlayerPutOutAndPutsOutNoMore()
		{
			// Straight on off the round track: the player is last when the first kart goes.
			StartEliminationRace(0f);
			RunUntil(() => Settlement.isFinish, 20);
			Assert.Equal(DeathType.Elimination, Race.player.deathType);
			Game.Run(5);
			Assert.Single(Race.kartRoleList, k => k.deathType == DeathType.Elimination);
		}

		[Fact]
		public void LapsAreCountedAtTheLineAndKartsRankInFinishOrder()
		{
			ToLevelMap();
			StartRace(1);
			RunUntil(() => Race.kartRoleList.All(k => k.completed), 90);
			KartRole[] ranked = Race.kartRoleList.OrderBy(k => k.ranking).ToArray();
			Assert.All(ranked, k => Assert.Equal(Row(1).turnNumber, k.turnNumber));
			Assert.Equal(ranked.OrderBy(k => k.finishedTime).ToArray(), ranked);
			Assert.Equal(new[] { 1, 2, 3, 4 }, ranked.Select(k => k.ranking).ToArray());
		}

		[Fact]
		public void StarsCountTheConditionsMetInARowAndALossRecordsNothing()
		{
			ToLevelMap();
			// Rank 3 or better, within 5 s (missed), at least 0 gold (met, but after a miss).
			Row(1).starsCondition = new[] { 0, 3, 1, 5, 5, 0 };
			StartRace(1);
			RunToTheRanking();
			Assert.True(Settlement.IsVictory());
			Assert.Equal(1, Settlement.CalculateStarNumber());
			Assert.Equal(1, Account.Instance.level.GetLevelUserInfo(1).star);

			// Rank 0 cannot be met: a loss, nothing recorded; Next goes back through the car select.
			ThroughTheResults();
			Row(1).starsCondition = new[] { 0, 0, 1, 500, 5, 0 };
			int gold = Account.Instance.currency.gold, wins = Account.Instance.level.GetLevelUserInfo(1).winCount;
			ReopenMap();
			StartRace(1);
			RunToTheRanking();
			Assert.False(Settlement.IsVictory());
			Assert.Equal(gold, Account.Instance.currency.gold);
			Assert.Equal(wins, Account.Instance.level.GetLevelUserInfo(1).winCount);
			Assert.Equal(1, Account.Instance.level.GetLevelUserInfo(1).star);
			Tap("RankingList/Next");
			Game.Run(3);
			Assert.NotNull(PlayerHost.Find("Reward/Defeated"));
			Tap("Reward/Bg");
			Game.Run(3);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UICarSelect>());
		}

		[Fact]
		public void SettlementGrantsGoldAndStarsOnce()
		{
			ToLevelMap();
			StartRace(1);
			RunToTheRanking();
			int gold = Account.Instance.currency.gold, stars = Account.Instance.currency.star;
			Settlement.Settlement();
			SettlementManager.Instance.UpdateRankingList();
			Game.Run(1);
			Assert.Equal(gold, Account.Instance.currency.gold);
			Assert.Equal(stars, Account.Instance.currency.star);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<UIRankingList>());
		}

		[Fact]
		public void LeavingARaceAsksAndRecordsNothing()
		{
			ToLevelMap();
			int hearts = Account.Instance.currency.heart;
			StartRace(1);
			int gold = Account.Instance.currency.gold;
			PlayerHost.PressKey(KeyCode.Escape);
			Game.Run(0.1f);
			PlayerHost.ReleaseKey(KeyCode.Escape);
			Game.Run(0.1f);
			Assert.Equal(0f, Time.timeScale);
			Tap("ConfirmDialog/Button_No");
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIMain>());

			Tap("Match/Button_Open_Setting");
			Tap("Setting/Buttons/Button_Exit");
			Tap("ConfirmDialog/Button_Yes");
			Game.Run(3);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIMain>());
			Assert.Null(Race);
			Assert.Equal(gold, Account.Instance.currency.gold);
			Assert.Equal(hearts - 1, Account.Instance.currency.heart);
			Assert.Equal(0, Account.Instance.level.GetLevelUserInfo(1).winCount);
		}

		[Fact]
		public void AStoryLevelTellsItsStoryBeforeTheCountdown()
		{
			ToLevelMap();
			Account.Instance.level.GetLevelUserInfo(2).isLocked = false;
			ReopenMap();
			Enter(2);
			Game.Run(6);
			Assert.False(Race.startGame);
			Assert.Equal("Who blocks the road?", PlayerHost.Find("DialogueDown/Text").GetComponent<Text>().text);
			// Each tap shows the next line; after the last one the countdown starts.
			for (int i = 0; i < 3; i++)
				Tap("StoryDialogue(Clone)/Bg");
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIStoryDialogue>());
			RunUntil(() => Race.startGame, 10);
		}
	}
}
