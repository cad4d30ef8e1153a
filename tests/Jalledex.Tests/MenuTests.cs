/*
 * UI tests of the main menu, garage, driver and help screens, driven through Game and PlayerHost.
 * Each test boots to the main menu, changes the account through CurrencyTool or Account.Instance,
 * taps buttons by name or path, and runs frames so the screens refresh. It then reads label text,
 * the shown car and driver models, or the account, sometimes after Game.Restart so the checks go
 * through the save.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalledex.Tests
{
	public class MenuTests
	{
		internal static string Text(string path)
		{
			return PlayerHost.Find(path).GetComponent<Text>().text;
		}

		/// <summary>
		/// A panel counts as open while an object of its name sits under UIStack, so IsOpen("Car")
		/// looks for "UIStack/Car".
		/// </summary>
		internal static bool IsOpen(string panel)
		{
			return PlayerHost.Find("UIStack/" + panel) != null;
		}

		/// <summary>
		/// The key is held down across a 0.1 s run, then released, and half a second more is run
		/// before callers check the panel.
		/// </summary>
		internal static void Escape()
		{
			PlayerHost.PressKey(KeyCode.Escape);
			Game.Run(0.1f);
			PlayerHost.ReleaseKey(KeyCode.Escape);
			Game.Run(0.5f);
		}

		/// <summary>
		/// The shown car is the first child of Platform; tests compare its clone name, such as
		/// "Car5000Show(Clone)".
		/// </summary>
		static Transform Model
		{
			get { return PlayerHost.Find("Platform").transform.GetChild(0); }
		}

		/// <summary>
		/// The driver sits as the first child of the model's Body/Seat.
		/// </summary>
		static string Driver
		{
			get { return Model.Find("Body/Seat").GetChild(0).name; }
		}

		static CurrencyData Money
		{
			get { return Account.Instance.currency; }
		}

		// Browses the garage or the drivers with the arrows until that name is shown.
		static void Browse(string name)
		{
			// Left is tapped for as long as the tap lands, which brings the list to its first
			// entry; Right then steps on until the name label matches. If the name never shows,
			// Game.Click fails once Right stops landing.
			while (PlayerHost.Click("Button_Left"))
				Game.Run(0.2f);
			while (Text("Text_Car_Name") != name)
			{
				Game.Click("Button_Right");
				Game.Run(0.2f);
			}
		}

		[Fact]
		public void MainMenuShowsTheAccountAndEveryButtonOpensItsScreen()
		{
			Game.ToMenu();
			// A new account shows no gold, full hearts with no countdown, no timed gift button,
			// and the starting car 5000 with driver 6009.
			Assert.Equal("0", Text("Text_Gold"));
			Assert.Equal("10/10", Text("Text_Heart"));
			Assert.Equal("", Text("Text_HeartTime"));
			Assert.Null(PlayerHost.Find("Button_Gift1"));
			Assert.Equal("Car5000Show(Clone)", Model.name);
			Assert.Equal("Role6009(Clone)", Driver);

			CurrencyTool.AddMoney(CurrencyType.Gold, 250);
			CurrencyTool.AddMoney(CurrencyType.Diamond, 7);
			CurrencyTool.ConsumeMoney(CurrencyType.Heart, 3);
			// 3725 s is 1 h 2 min 5 s; after the 2.1 s run it reads 01:02:03, hence the "01:02:0"
			// prefix.
			Money.leftTimeGiftSeconds = 3725;
			Game.Run(2.1f);
			Assert.Equal("250", Text("Text_Gold"));
			Assert.Equal("7", Text("Text_Diamond"));
			Assert.Equal("7/10", Text("Text_Heart"));
			Assert.StartsWith("09:5", Text("Text_HeartTime"));
			Assert.StartsWith("01:02:0", Text("Button_Gift1/Time_Gift1"));

			var screens = new[] {
				("Menu/Button_m1", "Car"), ("Menu/Button_m2", "Role"), ("Menu/Button_m3", "Task"), ("Menu/Button_m4", "Lunpan"),
				("System/Button_s1", "Activity"), ("System/Button_s2", "LuckBox"), ("System/Button_s3", "ItemShop"),
				("System/Button_Setting", "Setting"), ("activityIcon/Button_a1", "DailySigned"), ("activityIcon/Button_a2", "EveryDayChallenge"),
				("Button_Level", "Car"), ("Button_Shop", "Shop"), ("Button_AddHeart", "Shop"), ("Button_AddGold", "Shop"),
				("Button_AddDiamond", "Shop"), ("Button_Help", "Help"), ("Button_Gift1", "BuyGift") };
			// Every button must open its panel and Escape must close it again, except the gift
			// offer, which DeclineGifts already closes.
			foreach (var (button, panel) in screens)
			{
				Game.Click(button);
				Game.Run(1f);
				Assert.True(IsOpen(panel), button + " did not open " + panel + ":\n" + Game.UI);
				Game.DeclineGifts();
				if (panel != "BuyGift")
					Escape();
				Assert.False(IsOpen(panel), panel + " did not close:\n" + Game.UI);
			}
			Assert.Empty(PlayerHost.Exceptions);

			Game.Click("Main/Button_Back");
			Game.Run(1f);
			Assert.NotNull(Object.FindObjectOfType<UIStart>());
			Assert.False(IsOpen("Main"));
		}

		[Fact]
		public void TheHeartThatFillsUpToTenLeavesNoCountdown()
		{
			Game.ToMenu();
			CurrencyTool.ConsumeMoney(CurrencyType.Heart, 1);
			Game.Run(1.1f);
			Assert.StartsWith("09:5", Text("Text_HeartTime"));
			// One frame of ten minutes' real time: the refill timer adds the heart in it.
			PlayerHost.Step(CurrencyData.DefaultAddHeartInterval);
			Game.Run(1.1f);
			Assert.Equal("10/10", Text("Text_Heart"));
			Assert.Equal("", Text("Text_HeartTime"));
		}

		[Fact]
		public void GarageBuysUpgradesTradesChipsAndEquipsAddOnsAndKeepsThem()
		{
			Game.ToMenu();
			CurrencyTool.AddMoney(CurrencyType.Gold, 20000);
			CurrencyTool.AddMoney(CurrencyType.Diamond, 600);
			// Car 7000 gets 50 chips so that Button_Chip can trade them for it; after the restart
			// it is owned and its chip count is 0.
			Account.Instance.car.GetCarUserInfo(7000).chipCount = 50;
			Game.Open("Menu/Button_m1");

			Browse("Comet");
			Game.Click("Button_Buy_Car");
			Game.Run(0.5f);
			Game.Click("Toggle_Prop");
			for (int level = 1; level <= 10; level++)
			{
				Game.Click("Button_Upgrade_Car");
				Game.Run(0.2f);
			}
			// 3000 gold for Comet and 5500 for the ten upgrade taps leave the 11500 that is
			// checked again after the restart.
			Assert.Equal(20000 - 3000 - 5500, Money.gold);
			Assert.Equal("LV MAX", Text("Text_Lv"));
			Assert.Null(PlayerHost.Find("Button_Upgrade_Car"));
			Assert.Equal("Car5001Show(Clone)", Model.name);

			Browse("Lightspeed");
			Game.Click("Button_Chip");
			Browse("Road Guard");
			Game.Click("Button_Buy_Car");
			Game.Click("Toggle_Item");
			Game.Click("ItemGroup/Scroll View/Viewport/Content/2/Buy/Button_Buy");
			Game.Run(0.5f);
			// Gold does not change here, so Road Guard and add-on 2 together take 550 of the 600
			// diamonds.
			Assert.Equal(50, Money.diamond);
			Assert.True(Account.Instance.car.GetCarStrengthUserInfo(2).isEquip);
			// Tapping an add-on's tile toggles whether it is equipped; once it is equipped again,
			// the model shows StrengthEffect.
			Game.Click("ItemGroup/Scroll View/Viewport/Content/2");
			Game.Run(0.5f);
			Assert.False(Account.Instance.car.GetCarStrengthUserInfo(2).isEquip);
			Game.Click("ItemGroup/Scroll View/Viewport/Content/2");
			Game.Run(0.5f);
			Assert.NotNull(Model.Find("Body/StrengthEffect"));

			Game.Click("Car/Button_Back");
			Game.Run(1f);
			// Leaving the garage keeps the last car viewed, 8000, as the current car.
			Assert.Equal("Car8000Show(Clone)", Model.name);

			Game.Restart();
			CarData cars = Account.Instance.car;
			Assert.Equal(8000, cars.CurCarId);
			Assert.True(cars.GetCarUserInfo(8000).isGot);
			Assert.Equal(10, cars.GetCarUserInfo(5001).level);
			Assert.True(cars.GetCarUserInfo(7000).isGot);
			Assert.Equal(0, cars.GetCarUserInfo(7000).chipCount);
			Assert.True(cars.GetCarStrengthUserInfo(2).isEquip);
			Assert.Equal(11500, Account.Instance.currency.gold);
			Assert.Equal(50, Account.Instance.currency.diamond);
		}

		[Fact]
		public void GarageWithTooLittleMoneyOffersAGiftAndSaysWhy()
		{
			Game.ToMenu();
			Game.Open("Menu/Button_m1");
			Browse("Comet");

			Game.Click("Button_Buy_Car");
			Game.Run(0.5f);
			// With no gold, the buy tap opens a gift offer of 5000 gold together with the reason;
			// OK only reports that payment is unavailable, and the car is not bought.
			Assert.Contains("Text_Number \"Gold x5000\"", Game.UI);
			Assert.Contains("Not enough Gold: this costs 3000.", Game.UI);
			Game.Click("Mode/" + UIBuyGift.mode + "/Button_OK");
			Game.Run(2.5f);
			Assert.Contains("Payment is not available in this version.", Game.UI);
			Assert.DoesNotContain("Not enough Gold", Game.UI);
			Assert.False(Account.Instance.car.GetCarUserInfo(5001).isGot);
		}

		[Fact]
		public void DriversBuyUpgradeAndTheLastOwnedOneViewedDrivesOn()
		{
			Game.ToMenu();
			CurrencyTool.AddMoney(CurrencyType.Gold, 10000);
			Game.Open("Menu/Button_m2");

			Browse("Bomber");
			Game.Click("Button_Buy_Car");
			Game.Run(0.2f);
			Game.Click("Button_Upgrade_Car");
			Game.Run(0.2f);
			Assert.Equal("LV 2", Text("Text_Lv"));
			Browse("Firefly");
			Game.Click("Role/Button_Back");
			Game.Run(1f);
			Assert.Equal(6001, Account.Instance.role.CurRoleId);
			Assert.Equal("Role6001(Clone)", Driver);

			Game.Restart();
			Assert.Equal(6001, Account.Instance.role.CurRoleId);
			Assert.Equal(1, Account.Instance.role.GetRoleUserInfo(6001).level);
			Assert.Null(Account.Instance.role.GetRoleUserInfo(6002));
			// The 2000 gold for Bomber and the 100 for its single upgrade are both still spent
			// after the restart.
			Assert.Equal(10000 - 2000 - 100, Account.Instance.currency.gold);
		}

		[Fact]
		public void TheModelOpensThePlayerInfoAndHelpCallsThePhone()
		{
			Game.ToMenu();
			// The model's click callback is called directly rather than reached by a tap.
			UIMain.onModelClicked();
			Game.Run(0.5f);
			Assert.StartsWith("0/", Text("PlayerInfo/Text_Star"));
			Assert.Single(PlayerHost.Find("CarGroup/Scroll View/Viewport/Content").GetComponentsInChildren<Image>());
			Game.Click("PlayerInfo/Button_Back");
			Game.Run(0.5f);
			Assert.False(IsOpen("PlayerInfo"));

			Game.Click("Button_Help");
			Game.Run(0.5f);
			Game.Click("Button_Call");
			Game.Run(0.5f);
			// Call goes out through Application.OpenURL with a tel: link, which the host logs, and
			// the Help panel closes.
			Assert.Contains("Application.OpenURL: tel:0000-00000000", PlayerHost.Log);
			Assert.False(IsOpen("Help"));
		}
	}
}
