/*
 * Drives the main menu's daily and reward screens the way a player would: clicks paths through
 * Game.Click, advances the game with Game.Run, then checks account state on Account.Instance,
 * objects found with PlayerHost.Find, and the text of Game.UI, in which a named element is
 * followed by its quoted text. Prize reduces a reward template to a (kind, id, count) triple, and
 * Held reads the account's current balance for the same kind and id. Holdings and AssertPaid build
 * on these two to compare every balance a lucky-box deal could touch. Most tests end by calling
 * Game.Restart and Game.ToMenu(false), then checking that the balances and claimed flags from
 * before the restart are still there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalledex.Tests
{
	/// <summary>
	/// The daily and reward screens of the main menu: sign-in, daily challenge, lucky box,
	/// roulette, tasks and activities.
	/// </summary>
	public class DailyTests
	{
		/// <summary>
		/// This is a property rather than a stored field, so each use reads
		/// Account.Instance.currency as it is at that moment, including after Game.Restart.
		/// </summary>
		static CurrencyData Money { get { return Account.Instance.currency; } }

		/// <summary>
		/// Open runs the game for 1.5 after the click, longer than the 0.5 used after most plain
		/// clicks.
		/// </summary>
		static void Open(string button)
		{
			Game.Click(button);
			Game.Run(1.5f);
		}

		/// <summary>
		/// This counts a path as shown only when PlayerHost.Find returns an object for it; a null
		/// result means not shown.
		/// </summary>
		static bool Active(string path)
		{
			return PlayerHost.Find(path) != null;
		}

		/// <summary>
		/// A path that PlayerHost.Find cannot resolve gives a NullReferenceException here, not
		/// false, so call this only on buttons that are present.
		/// </summary>
		static bool Pressable(string path)
		{
			return PlayerHost.Find(path).GetComponent<Button>().IsInteractable();
		}

		/// <summary>
		/// The assert comes before the click, so every caller also proves that a UIGetReward dialog
		/// was open.
		/// </summary>
		static void CloseReward()
		{
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIGetReward>());
			Game.Click("GetReward/Button_OK");
			Game.Run(0.5f);
		}

		// What a prize is (currency, item or car chips, by its id) and how much of it the account holds.
		static (string kind, int id, int count) Prize(CurrencyStruct money, ItemStruct item, IdCountStruct chips)
		{
			// The checks run in a fixed order: currency wins over item, and item wins over chips.
			// When both money and item are null, chips is used and must not be null. The count is
			// the amount the prize gives, not what the account holds.
			if (money != null) return ("money", (int)money.typeEnum, money.count);
			if (item != null) return ("item", (int)item.typeEnum, item.count);
			return ("chips", chips.templateId, chips.number);
		}

		/// <summary>
		/// A lucky-box card carries all three prize slots, so it goes through the same order of
		/// checks.
		/// </summary>
		static (string kind, int id, int count) Prize(LuckyTemplate t) { return Prize(t.currencyData, t.itemData, t.chipsData); }

		/// <summary>
		/// This turns a (kind, id) pair from Prize back into the account's present balance, for
		/// before-and-after comparisons.
		/// </summary>
		static int Held(string kind, int id)
		{
			switch (kind)
			{
				case "money":
					switch ((CurrencyType)id)
					{
						case CurrencyType.Star: return Money.star;
						case CurrencyType.Heart: return Money.heart;
						case CurrencyType.Gold: return Money.gold;
						// Any currency other than Star, Heart or Gold is read as diamonds.
						default: return Money.diamond;
					}
				case "item":
					// An item the account has never held has no user record, and it counts as 0.
					Item_userInfo info = Account.Instance.item.FindUserItem(id);
					return info == null ? 0 : info.number;
				default:
					// Any kind other than money or item is read as chips of the car whose template
					// id is id.
					return Account.Instance.car.GetCarUserInfo(id).chipCount;
			}
		}

		// ---- daily sign-in ----

		[Fact]
		public void SignInPaysTheDayAndKeepsItAcrossARestart()
		{
			Game.ToMenu();
			DailySignedTemplate day1 = GameAssetMgr.Instance.dailySignedDB.GetRow<DailySignedTemplate>(1);
			// Day 1 must pay gold, because its adapter type is CurrencyAdapter offset by the Gold
			// enum value; only then is the gold balance the one to watch.
			Assert.Equal(ItemAdapterManager.CurrencyAdapter + (int)CurrencyType.Gold, day1.itemAdapterType);
			int gold = Money.gold;
			Open("activityIcon/Button_a1");
			Assert.False(Active("Content/Day1/Signed"));

			Game.Click("ControllPanel/SignIn");
			Game.Run(1);
			Assert.Equal(gold + day1.number, Money.gold);
			Assert.True(Active("Content/Day1/Signed"));
			// A signed day's icon is drawn with the config's gray UI material, and the same
			// material instance is expected.
			Assert.Same(GameAssetMgr.Instance.gameConfig.uiGray, PlayerHost.Find("Content/Day1/Icon").GetComponent<Image>().material);
			Assert.False(Active("Content/Day2/Signed"));
			// After a sign-in, the button stays disabled for the rest of that day.
			Assert.False(Pressable("ControllPanel/SignIn"));
			CloseReward();

			Game.Restart();
			Game.ToMenu(false);
			// The gold balance and the Day1 mark are read again after the restart, so both must
			// have been kept.
			Assert.Equal(gold + day1.number, Money.gold);
			Open("activityIcon/Button_a1");
			Assert.True(Active("Content/Day1/Signed"));
			Assert.False(Pressable("ControllPanel/SignIn"));
		}

		[Fact]
		public void SignInIsOnceACalendarDayAndTheCalendarStartsAgainAfterDayFifteen()
		{
			Game.ToMenu();
			Open("activityIcon/Button_a1");
			Game.Click("ControllPanel/SignIn");
			Game.Run(1);
			CloseReward();
			int gold = Money.gold;
			// The second click on the same day pays nothing, leaves signedAmount at 1, and opens
			// no reward dialog.
			Game.Click("ControllPanel/SignIn");
			Game.Run(1);
			Assert.Equal(gold, Money.gold);
			Assert.Equal(1, Account.Instance.dailySigned.signedAmount);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIGetReward>());

			// A day later the next day pays its row; after day 15 the calendar starts again at day 1.
			DailySignedData signed = Account.Instance.dailySigned;
			DateTime yesterday = DateTime.Today.AddDays(-1);
			// The last-signed date is stored as year*10000 + month*100 + day, which gives month
			// and day two decimal digits each. Setting it to yesterday makes today a new sign-in
			// day.
			signed.lastSignedDate = yesterday.Year * 10000 + yesterday.Month * 100 + yesterday.Day;
			SignInAgain();
			Assert.Equal(2, signed.signedAmount);
			// Day 2's row is compared with the whole balance of item 1, so this expects day 2 to
			// pay item id 1 and the account to hold none of it beforehand.
			Assert.Equal(GameAssetMgr.Instance.dailySignedDB.GetRow<DailySignedTemplate>(2).number, Held("item", 1));

			// When signedAmount is at MaxSignedAmount and the last date is yesterday, the next
			// sign-in wraps signedAmount back to 1 and pays day 1's gold again.
			signed.signedAmount = DailySignedData.MaxSignedAmount;
			signed.lastSignedDate = yesterday.Year * 10000 + yesterday.Month * 100 + yesterday.Day;
			gold = Money.gold;
			SignInAgain();
			Assert.Equal(1, signed.signedAmount);
			Assert.Equal(gold + GameAssetMgr.Instance.dailySignedDB.GetRow<DailySignedTemplate>(1).number, Money.gold);
		}

		/// <summary>
		/// This leaves the sign-in screen and opens it again before clicking, so the click lands on
		/// a screen opened after the test edited dailySigned directly.
		/// </summary>
		static void SignInAgain()
		{
			Game.Click("DailySigned/ButtonBack");
			Game.Run(0.5f);
			Open("activityIcon/Button_a1");
			Game.Click("ControllPanel/SignIn");
			Game.Run(1);
			CloseReward();
		}

		// ---- daily challenge ----

		[Fact]
		public void ChallengeStarTiersAreClaimedOnceAndChallengeGoesToTheDaysLevel()
		{
			Game.ToMenu();
			EveryDayChallengeUserData today = Account.Instance.everyDayChallenge.CurrentChallengeUserData;
			Open("activityIcon/Button_a2");
			// The challenge screen must list seven Tab clones.
			Assert.Equal(7, Regex(Game.UI, "Tab\\(Clone\\)"));
			Assert.Contains("Text_Star \"" + today.template.gold + "\"", Game.UI);

			// A won challenge race with two stars.
			Account.Instance.everyDayChallenge.OnMatchResult(today.template.levelId, -1, true, 2, 0, 0);
			// After a two-star win, leaving and reopening the screen shows tiers 1 and 2 as
			// claimable.
			Game.Click("EveryDayChallenge/Button_Back");
			Game.Run(0.5f);
			Open("activityIcon/Button_a2");
			Assert.True(Pressable("Items/Item1/Button_Get"));
			Assert.True(Pressable("Items/Item2/Button_Get"));
			int gold = Money.gold;
			// Claiming tier 1 pays GetGold(1) and disables that tier's button, while tier 2 stays
			// open.
			Game.Click("Items/Item1/Button_Get");
			Game.Run(0.5f);
			Assert.Equal(gold + today.template.GetGold(1), Money.gold);
			Assert.False(Pressable("Items/Item1/Button_Get"));
			CloseReward();

			// After the restart, tier 1 is still claimed and tier 2 is still claimable, so each
			// tier's claim is kept separately.
			Game.Restart();
			Game.ToMenu(false);
			Open("activityIcon/Button_a2");
			Assert.Equal(gold + today.template.GetGold(1), Money.gold);
			Assert.False(Pressable("Items/Item1/Button_Get"));
			Assert.True(Pressable("Items/Item2/Button_Get"));

			Open("Button_Challenge");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UICarSelect>());
			// The car pick may open on a car not owned yet: browse back to an owned one.
			for (int i = 0; i < 10 && !PlayerHost.Find("Car/Button_Next").GetComponent<EventTrigger>().GetUserData<CarUserInfo>("car").isGot; i++)
				Open(Active("Car/Button_Left") ? "Car/Button_Left" : "Car/Button_Right");
			// The loop above stops after ten presses even if no owned car came up, and Button_Next
			// is pressed either way.
			Open("Button_Next");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<UILevelConfirm>());
			// UILevelConfirm.level is read as a static, and it must be the day's challenge level.
			Assert.Equal(today.template.levelId, UILevelConfirm.level.templateId);
		}

		[Fact]
		public void AStarTierIsNotPaidBeforeItsStarsAreWon()
		{
			Game.ToMenu();
			EveryDayChallengeUserData today = Account.Instance.everyDayChallenge.CurrentChallengeUserData;
			// With a single star, tiers 2 and 3 are not earned. Their buttons are disabled, and
			// clicking them anyway must pay nothing.
			Account.Instance.everyDayChallenge.OnMatchResult(today.template.levelId, -1, true, 1, 0, 0);
			Open("activityIcon/Button_a2");
			int gold = Money.gold;
			Assert.False(Pressable("Items/Item2/Button_Get"));
			Game.Click("Items/Item2/Button_Get");
			Game.Click("Items/Item3/Button_Get");
			Game.Run(0.5f);
			Assert.Equal(gold, Money.gold);
			// starGots has one flag per tier, three in all. Tier 1 also stays false because its
			// button was never clicked.
			Assert.Equal(new[] { false, false, false }, today.starGots);
		}

		/// <summary>
		/// Callers escape the parentheses, so "Tab\\(Clone\\)" counts the literal text Tab(Clone).
		/// </summary>
		static int Regex(string text, string pattern)
		{
			return System.Text.RegularExpressions.Regex.Matches(text, pattern).Count;
		}

		// ---- lucky box ----

		static LuckyBoxData Box { get { return Account.Instance.luckyBox; } }

		/// <summary>
		/// This snapshots every balance a card of the current deal could change, keyed the same way
		/// as Prize. Cards that share a key just write the same value again.
		/// </summary>
		static Dictionary<(string, int), int> Holdings()
		{
			Dictionary<(string, int), int> held = new Dictionary<(string, int), int>();
			foreach (LuckyTemplate t in Box.randomTemps)
			{
				var p = Prize(t);
				held[(p.kind, p.id)] = Held(p.kind, p.id);
			}
			// Diamonds are always included, even when no card pays them, so AssertPaid can
			// subtract the price.
			held[("money", (int)CurrencyType.Diamond)] = Money.diamond;
			return held;
		}

		// Every prize drawn since `before` was taken, and the diamonds paid, are in the account.
		static void AssertPaid(Dictionary<(string, int), int> before, IEnumerable<LuckyTemplate> drawn, int diamondsPaid)
		{
			// The snapshot is copied so the caller's dictionary is left unchanged. A drawn card
			// whose key was not in the snapshot would throw KeyNotFoundException, so drawn must
			// come from the deal that Holdings read.
			Dictionary<(string, int), int> expected = new Dictionary<(string, int), int>(before);
			expected[("money", (int)CurrencyType.Diamond)] -= diamondsPaid;
			foreach (LuckyTemplate t in drawn)
			{
				var p = Prize(t);
				expected[(p.kind, p.id)] += p.count;
			}
			// Every tracked balance is compared, not just the drawn ones, so a card paid twice or
			// an unrelated balance that moved also fails.
			foreach (var pair in expected)
				Assert.Equal(pair.Value, Held(pair.Key.Item1, pair.Key.Item2));
		}

		static int SelectedCards()
		{
			GameObject content = PlayerHost.Find("CardGroup/Scroll View/Viewport/Content");
			// The number of active Image_Select marks is the number of cards shown as drawn.
			return content.GetComponentsInChildren<Transform>().Count(t => t.name == "Image_Select" && t.gameObject.activeSelf);
		}

		[Fact]
		public void LuckyBoxDrawsOneThenAllThenDealsAgain()
		{
			Game.ToMenu();
			CurrencyTool.AddMoney(CurrencyType.Diamond, 100);
			Open("System/Button_s2");
			// The deal lays out LUCKY_NUM Card clones.
			Assert.Equal(LuckyTemplate.LUCKY_NUM, Regex(Game.UI, "Card\\(Clone\\)"));

			var before = Holdings();
			Game.Click("Button_One");
			Game.Run(8);
			// One draw gives exactly one bingo, costs PAY_ONE_MONEY diamonds, pays that card's
			// prize, and marks one card.
			Assert.Single(Box.bingoTemps);
			LuckyTemplate won = Box.AllTemplateMap[Box.bingoTemps.First()];
			AssertPaid(before, new[] { won }, LuckyTemplate.PAY_ONE_MONEY);
			Assert.Equal(1, SelectedCards());
			CloseReward();

			before = Holdings();
			// The cards left in the deal, compared by reference to the won one, are what
			// Button_All must pay, for PAY_ALL_MONEY diamonds.
			List<LuckyTemplate> left = Box.randomTemps.Where(t => t != won).ToList();
			Game.Click("Button_All");
			Game.Run(3);
			AssertPaid(before, left, LuckyTemplate.PAY_ALL_MONEY);
			Assert.Equal(LuckyTemplate.LUCKY_NUM, SelectedCards());
			CloseReward();

			// Refreshing deals again, which clears every bingo and every mark.
			Game.Click("Button_Refresh");
			Game.Run(2);
			Assert.Empty(Box.bingoTemps);
			Assert.Equal(0, SelectedCards());

			var kept = Holdings();
			Game.Restart();
			Game.ToMenu(false);
			// Only the money balances are checked after the restart.
			foreach (var pair in kept.Where(p => p.Key.Item1 == "money"))
				Assert.Equal(pair.Value, Held(pair.Key.Item1, pair.Key.Item2));
		}

		// ---- roulette ----

		[Fact]
		public void RouletteSpinsOnceADayStopsOnTheDrawnSlotAndPaysIt()
		{
			Game.ToMenu();
			LunpanData wheel = Account.Instance.lunpan;
			// A draw of the last entry of the list: the last slot.
			int seed = Enumerable.Range(0, 1000).First(s => { UnityEngine.Random.InitState(s); return UnityEngine.Random.Range(0, wheel.AllIndexList.Count) == wheel.AllIndexList.Count - 1; });
			// The last template is the expected prize, and its slot is looked up below by the
			// template count, as "Slot" + Count.
			LunpanTemplate last = wheel.AllTemplateList[wheel.AllTemplateList.Count - 1];
			var prize = Prize(last.currencyData, last.itemData, last.chipsData);
			int held = Held(prize.kind, prize.id);
			Open("Menu/Button_m4");
			Assert.Contains("Times \"1\"", Game.UI);

			// Reseeding right before Start replays the draw found above. Any other Random call
			// before the wheel draws would change the result. First() throws if none of the first
			// 1000 seeds draws the last index.
			UnityEngine.Random.InitState(seed);
			Game.Click("Lunpan/Start");
			Game.Run(8);
			float arrow = PlayerHost.Find("Lunpan/Arrow").transform.localEulerAngles.z;
			float slot = PlayerHost.Find("LunPanPanel/Slot" + wheel.AllTemplateList.Count).transform.localEulerAngles.z;
			// DeltaAngle takes the shortest signed difference, so an arrow at 359.5 and a slot at
			// 0.2 are 0.7 apart and pass the 1-degree check.
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(arrow, slot)) < 1f, "arrow at " + arrow + ", slot at " + slot);
			Assert.Equal(held + prize.count, Held(prize.kind, prize.id));
			// The Times text drops from 1 to 0 after the day's spin.
			Assert.Contains("Times \"0\"", Game.UI);
			CloseReward();

			Game.Restart();
			Game.ToMenu(false);
			Assert.Equal(held + prize.count, Held(prize.kind, prize.id));
			Open("Menu/Button_m4");
			Assert.Contains("Times \"0\"", Game.UI);
			Game.Click("Lunpan/Start");
			Game.Run(1);
			// With no spins left, pressing Start leaves the LunPanRoller on the arrow disabled.
			Assert.False(PlayerHost.Find("Lunpan/Arrow").GetComponent<LunPanRoller>().enabled);
		}

		// ---- tasks ----

		const string FirstDailyTask = "Page_Task/Scroll View/Container/Item(Clone)";
		/// <summary>
		/// Like FirstDailyTask, this picks the first Item(Clone) under the page's container, so the
		/// tests rely on that entry being the task they name.
		/// </summary>
		const string FirstAchievement = "Page_Reward/Scroll View/Container/Item(Clone)";

		[Fact]
		public void TasksCountTheGamesEventsAndPayOnce()
		{
			Game.ToMenu();
			// A level won and 100 diamonds spent, through the game's own code.
			LevelTemplate level = GameAssetMgr.Instance.levelDB.GetRow<LevelTemplate>(GameAssetMgr.Instance.levelDB.GetKey(1));
			Account.Instance.level.OnMatchResult(level.templateId, -1, true, 1, 0, 0);
			// Adding and then consuming 100 diamonds leaves the balance unchanged but records 100
			// diamonds spent.
			CurrencyTool.AddMoney(CurrencyType.Diamond, 100);
			CurrencyTool.ConsumeMoney(CurrencyType.Diamond, 100);

			Open("Menu/Button_m3");
			// The first daily task must be "Winner of the Day", at 1/1 after the won level, and it
			// pays 200 gold.
			Assert.Contains("Text_Name \"Winner of the Day\"", Game.UI);
			Assert.Contains("Text_Progress \"1/1\"", Game.UI);
			int gold = Money.gold;
			Game.Click(FirstDailyTask + "/Button_Get");
			Game.Run(0.5f);
			Assert.Equal(gold + 200, Money.gold);
			CloseReward();

			// On the achievement page, the first entry must be "Big Spender", and it pays 3000
			// gold.
			Game.Click("Toggle_Reward");
			Game.Run(0.5f);
			Assert.Contains("Text_Name \"Big Spender\"", Game.UI);
			Game.Click(FirstAchievement + "/Button_Get");
			Game.Run(0.5f);
			Assert.Equal(gold + 200 + 3000, Money.gold);
			CloseReward();

			Game.Restart();
			Game.ToMenu(false);
			Assert.Equal(gold + 3200, Money.gold);
			Open("Menu/Button_m3");
			Game.Click("Toggle_Reward");
			Game.Run(0.5f);
			// The claimed flags, daily task 1 and achievement 109, are both still set after the
			// restart.
			Assert.True(Account.Instance.task.taskDaily_myTasks.Find(t => t.templateId == 1).isGetReward);
			Assert.True(Account.Instance.task.taskSuccess_mySuccess.Find(t => t.templateId == 109).isGetReward);
			Assert.Contains("Text_Progress \"100/100\"", Game.UI);
		}

		[Fact]
		public void AnUnfinishedTaskPaysNothing()
		{
			Game.ToMenu();
			Open("Menu/Button_m3");
			int gold = Money.gold;
			// Before anything is done, the first task's button is disabled. A click anyway must
			// leave gold unchanged and mark no task as rewarded.
			Assert.False(Pressable(FirstDailyTask + "/Button_Get"));
			Game.Click(FirstDailyTask + "/Button_Get");
			Game.Run(0.5f);
			Assert.Equal(gold, Money.gold);
			Assert.DoesNotContain(Account.Instance.task.taskDaily_myTasks, t => t.isGetReward);
		}

		// ---- activities ----

		[Fact]
		public void AnActivityBoughtOnceIsNoLongerOffered()
		{
			Game.ToMenu();
			WonderfulActivityData activities = Account.Instance.wonderful;
			ActivityTemplate first = activities.AllTemplateList[0];
			// The first offer must be a one-time purchase for it to disappear once bought.
			Assert.False(first.canBuyRepeatedly);
			Open("System/Button_s1");
			// Before buying, there is one Offer clone per template.
			Assert.Equal(activities.AllTemplateList.Count, Regex(Game.UI, "Offer\\(Clone\\)"));
			Assert.Contains("Text_Price2 \"" + first.price + "\"", Game.UI);

			// Buying goes through a confirm dialog, and only its Yes button completes the
			// purchase.
			Open("Button_Buy");
			Game.Click("ConfirmDialog/Button_Yes");
			Game.Run(1);
			Assert.True(activities.isBuyed(first.templateId));
			// After the purchase, one offer fewer is shown, the bought offer's name is gone, and
			// the second template's price appears.
			Assert.Equal(activities.AllTemplateList.Count - 1, Regex(Game.UI, "Offer\\(Clone\\)"));
			Assert.DoesNotContain("Text_Name \"" + first.name + "\"", Game.UI);
			Assert.Contains("Text_Price2 \"" + activities.AllTemplateList[1].price + "\"", Game.UI);

			Game.Restart();
			Game.ToMenu(false);
			// Account.Instance is read again after the restart instead of reusing the activities
			// object from before it.
			activities = Account.Instance.wonderful;
			Open("System/Button_s1");
			Assert.Equal(activities.AllTemplateList.Count - 1, Regex(Game.UI, "Offer\\(Clone\\)"));
			Assert.DoesNotContain("Text_Name \"" + first.name + "\"", Game.UI);
			Assert.Contains("Text_Price2 \"" + activities.AllTemplateList[1].price + "\"", Game.UI);
		}
	}
}
