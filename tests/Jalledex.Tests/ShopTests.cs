/*
 * Exercises the shop end to end through the running game: buying and equipping items, exchanging
 * diamonds for gold, real-money diamond packs and gifts paid through the account plugin, and gift
 * codes. Each test starts at the menu, drives the UI with clicks and timed runs, then checks
 * Account state and the visible UI text. Most tests finish with Game.Restart to prove the result
 * was saved. A purchase is completed by passing a Paid() result into the plugin by hand.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Jalledex.Tests.MenuTests;

namespace Jalledex.Tests
{
	public class ShopTests
	{
		/// <summary>
		/// Scroll content that holds the item rows; callers append "/Item(Clone)" to reach a row.
		/// </summary>
		const string Rows = "ItemGroup/Scroll View/Viewport/Content";

		/// <summary>
		/// Reads Account.Instance on every access, so after Game.Restart it returns the reloaded
		/// currency rather than an object captured before.
		/// </summary>
		static CurrencyData Money
		{
			get { return Account.Instance.currency; }
		}

		/// <summary>
		/// A successful plugin answer with an empty ext dictionary; callers can add reward entries
		/// to ext before passing it on.
		/// </summary>
		static AccoutPlugin.Result Paid()
		{
			return new AccoutPlugin.Result { success = true, ext = new Dictionary<string, string>() };
		}

		[Fact]
		public void ItemShopSellsAtThePriceEquipsIntoTheSlotsAndKeepsBoth()
		{
			Game.ToMenu();
			CurrencyTool.AddMoney(CurrencyType.Gold, 1000);
			Game.Open("System/Button_s3");

			Game.Click("PreviewGroup/Button_Buy");
			// The 1000 gold added above minus a price of 50 leaves 950.
			Assert.Equal(950, Money.gold);
			Assert.Equal(1, Account.Instance.item.FindUserItem(1).number);
			Assert.Equal("1", Text(Rows + "/Item(Clone)/Text_Number"));

			Game.Click(Rows + "/Item(Clone)", 2);
			Game.Run(0.2f);
			Game.Click("PreviewGroup/Button_Equip");
			Game.Run(0.2f);
			Assert.Equal(new List<int> { 2, 1, 4 }, Account.Instance.item.useItems);
			Assert.Equal(4, PlayerHost.Find("EquipGroup/Items").transform.childCount);

			// A second equip attempt must be refused with a message and leave the slot list
			// exactly as before.
			Game.Click(Rows + "/Item(Clone)", 1);
			Game.Run(0.2f);
			Game.Click("PreviewGroup/Button_Equip");
			Game.Run(0.5f);
			Assert.Contains("This item cannot be equipped here.", Game.UI);
			Assert.Equal(new List<int> { 2, 1, 4 }, Account.Instance.item.useItems);

			// After the reload, gold, the item count and the equipped slots must all match what
			// was there before.
			Game.Restart();
			Assert.Equal(950, Money.gold);
			Assert.Equal(1, Account.Instance.item.FindUserItem(1).number);
			Assert.Equal(new List<int> { 2, 1, 4 }, Account.Instance.item.useItems);
		}

		[Fact]
		public void AnItemWithoutTheMoneyOpensTheCurrencyShop()
		{
			Game.ToMenu();
			Game.Open("System/Button_s3");
			// No gold was added, so Buy opens the currency shop on its gold tab and grants
			// nothing.
			Game.Open("PreviewGroup/Button_Buy");
			Assert.True(IsOpen("Shop"));
			Assert.Contains("Toggle_Gold [on]", Game.UI);
			Assert.Equal(0, Account.Instance.item.FindUserItem(1).number);
		}

		[Fact]
		public void CurrencyShopExchangesInGameMoneyAndKeepsIt()
		{
			Game.ToMenu();
			// The first exchange uses all 10 diamonds, leaving 0 and adding 1000 gold.
			CurrencyTool.AddMoney(CurrencyType.Diamond, 10);
			Game.Open("Button_Shop");

			Game.Click("Toggle_Gold");
			Assert.DoesNotContain("Page_Diamond", Game.UI);
			Game.Click("Page_Gold/Scroll View/Viewport/Content/Item(Clone)");
			Game.Run(0.5f);
			Assert.Contains("You got 1000 Gold!", Game.UI);
			Assert.Equal(1000, Money.gold);
			Assert.Equal(0, Money.diamond);
			Game.Click("Button_Yes");
			Game.Run(0.5f);

			// With 0 diamonds left, the same exchange is refused, and answering Yes switches to
			// the diamond tab.
			Game.Click("Page_Gold/Scroll View/Viewport/Content/Item(Clone)");
			Game.Run(0.5f);
			Assert.Contains("Not enough money. Go to the diamond page?", Game.UI);
			Assert.Equal(1000, Money.gold);
			Game.Click("Button_Yes");
			Game.Run(0.5f);
			Assert.Contains("Toggle_Diamond [on]", Game.UI);
			Assert.Equal(2, Singleton<UIPanelManager>.Instance.panelStack.GetCount());

			Game.Restart();
			Assert.Equal(1000, Money.gold);
		}

		[Fact]
		public void RealMoneyGoesToThePluginWhichAnswersUnpaidUnlessTheTestPays()
		{
			Game.ToMenu();
			Game.Open("Button_Shop");

			Game.Click("Page_Diamond/Scroll View/Viewport/Content/Item(Clone)");
			Game.Run(0.5f);
			// The plugin request is logged, but the plugin answers unpaid by default, so no
			// diamonds are credited.
			Assert.Contains("Pay 60 Diamonds (diamond_60) x-1: 6", PlayerHost.Log);
			Assert.Contains("Payment is not available in this version.", Game.UI);
			Assert.Equal(0, Money.diamond);
			Game.Click("Button_Yes");

			// Passing a successful answer to OnPay credits the 60 diamonds and shows the reward.
			Account.plugin.OnPay(Paid());
			Game.Run(0.5f);
			Assert.Equal(60, Money.diamond);
			Assert.Contains("You got 60 Diamond!", Game.UI);

			Game.Restart();
			Assert.Equal(60, Money.diamond);
		}

		[Fact]
		public void AGiftListsItsContentsPaysThroughThePluginAndTellsTheCaller()
		{
			Game.ToMenu();
			// A positive remaining time is set before running; Button_Gift1 is clicked after that.
			Money.leftTimeGiftSeconds = 100;
			Game.Run(0.5f);
			Game.Click("Button_Gift1");
			Game.Run(0.5f);
			Assert.Contains("Text_Number \"Diamond x60\"", Game.UI);
			Assert.Contains("Text_Number \"Gold x3000\"", Game.UI);

			Game.Click("Mode/" + UIBuyGift.mode + "/Button_OK");
			Game.Run(0.5f);
			Assert.Contains("Payment is not available in this version.", Game.UI);
			Assert.False(IsOpen("BuyGift"));
			// A failed payment closes the gift panel but keeps the timer running.
			Assert.True(Money.leftTimeGiftSeconds > 0);
			Game.Click("Button_Yes");
			Game.Run(0.5f);

			Game.Click("Button_Gift1");
			Game.Run(0.5f);
			// A paid answer zeroes the timer, removes the gift button and shows GetReward; after
			// the restart, shop entry 18 records one purchase.
			Account.plugin.OnPay(Paid());
			Game.Run(0.5f);
			Assert.False(IsOpen("BuyGift"));
			Assert.True(IsOpen("GetReward"));
			Assert.Equal(0, Money.leftTimeGiftSeconds);
			Assert.Null(PlayerHost.Find("Button_Gift1"));
			Game.Click("GetReward/Button_OK");
			Game.Run(0.5f);
			Assert.False(IsOpen("GetReward"));

			Game.Restart();
			Assert.Equal(60, Money.diamond);
			Assert.Equal(3000, Money.gold);
			Assert.Equal(1, Account.Instance.shop.GetShopUserInfo(18).buyCount);
		}

		[Fact]
		public void AGiftKeyShowsItsOfferUntilBoughtUpToTheLimit()
		{
			Game.ToMenu();
			bool? told = null;
			// ShowGift returns true when it shows the offer, and the callback receives whether the
			// gift was bought, so declining passes false.
			Assert.True(SwitchDefine.ShowGift("3", bought => told = bought));
			Game.Run(0.5f);
			Assert.Contains("Text_Number \"Lightspeed x1\"", Game.UI);
			Game.DeclineGifts();
			Assert.False(told);

			// Once shop entry 14 has one purchase, key "3" no longer shows an offer.
			Account.Instance.shop.GetShopUserInfo(14).buyCount = 1;
			Assert.False(SwitchDefine.ShowGift("3"));
		}

		[Fact]
		public void AGiftCodeIsSentOnlyWhenTypedAndAnAnsweredRewardIsCredited()
		{
			Game.ToMenu();
			UICDKey.Open();
			Game.Run(0.5f);
			Game.Click("CDKey/Button");
			// With the input field empty, no CDKey call is sent.
			Assert.DoesNotContain(PlayerHost.Log, line => line.StartsWith("CallMethod CDKey"));

			Object.FindObjectOfType<UnityEngine.UI.InputField>().text = "ABC";
			Game.Click("CDKey/Button");
			Game.Run(0.5f);
			Assert.Contains("CallMethod CDKey { cdkey=ABC }", PlayerHost.Log);
			Assert.Contains("This gift code is not valid.", Game.UI);
			Game.Click("Button_Yes");
			Game.Run(0.5f);

			AccoutPlugin.Result reply = Paid();
			// The checks below expect these entries to be credited as 500 gold and two of user
			// item 4.
			reply.ext["100003"] = "500";
			reply.ext["200004"] = "2";
			// NotifyMethod is non-public, so it is called through reflection to deliver the
			// plugin's answer to the CDKey call.
			typeof(AccoutPlugin).GetMethod("NotifyMethod", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Account.plugin, new object[] { "CDKey", reply });
			Game.Run(0.5f);
			Assert.False(IsOpen("CDKey"));
			Assert.Contains("Text_Number \"500\"", Game.UI);
			Assert.Equal(500, Money.gold);

			Game.Restart();
			Assert.Equal(500, Money.gold);
			Assert.Equal(2, Account.Instance.item.FindUserItem(4).number);
		}
	}
}
