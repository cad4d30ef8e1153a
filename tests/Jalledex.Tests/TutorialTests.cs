using System;
using UnityEngine;
using Xunit;

namespace Jalledex.Tests
{
	public class TutorialTests
	{
		const string Mask = "GuideRectMask(Clone)/Mask";

		// Runs until the guide shows the text of that key (at most a minute).
		static void RunUntilGuide(string key)
		{
			string text = "\"" + Utility.GetTxt(key) + "\"";
			for (int i = 0; i < 600 && !Game.UI.Contains(text); i++)
				Game.Run(0.1f);
			Assert.True(Game.UI.Contains(text), "the guide did not show " + key + "; UI:\n" + Game.UI);
		}

		static void RunUntil(string nameOrPath)
		{
			for (int i = 0; i < 600 && PlayerHost.Find(nameOrPath) == null; i++)
				Game.Run(0.1f);
			Assert.NotNull(PlayerHost.Find(nameOrPath));
		}

		[Fact]
		public void ANewPlayerIsLedFromTheTitleThroughTheGuidedRaceToTheFirstLevel()
		{
			Game.Boot(tutorialDone: false);
			Game.Click("Button_Start");

			// The guided race: level 0 with car 5000 and role 6009, frozen while the guide talks.
			RunUntilGuide("guide/startGuide");
			Assert.Equal(0, Scene.Instance.levelId);
			Assert.Equal(5000, Scene.Instance.player.carUserInfo.id);
			Assert.Equal(6009, Scene.Instance.player.roleUserInfo.id);
			Assert.Equal(0f, Time.timeScale);
			Game.Click(Mask);
			RunUntilGuide("guide/leftController");
			Game.Click(Mask);
			RunUntilGuide("guide/rightController");
			Game.Click(Mask);
			RunUntilGuide("guide/shopItemDescText");
			Assert.False(PlayerHost.Click("ShopItems/ShopItem"));
			Game.Click(Mask);
			Assert.Equal(1f, Time.timeScale);

			// Each item in turn, then the skill, each raised above the mask while the race waits.
			RunUntilGuide("guide/useDaoDanItemText");
			Assert.Equal(0f, Time.timeScale);
			Assert.False(PlayerHost.Click("SkillItem"));
			Game.Click("ShopItems/ShopItem");
			RunUntilGuide("guide/useHuZhaoItemText");
			Game.Click("ShopItems/ShopItem(Clone)");
			RunUntilGuide("guide/useDanQiItemText");
			Game.Click("ShopItems/ShopItem(Clone)");
			RunUntilGuide("guide/useSkill");
			Game.Click("SkillItem");
			Assert.True(Scene.Instance.player.skill.isExecuting);
			RunUntilGuide("guide/battleCompletedText");
			Game.Click(Mask);
			Assert.Equal(1, PlayerPrefs.GetInt("NewbieGuide"));

			// Results, then the card flip with its Next button pointed at.
			RunUntil("RankingList/Next");
			Game.Click("RankingList/Next");
			RunUntil("StarReward/Button_Yes");
			Game.Click("StarReward/Button_Yes");
			Game.Run(1);
			Game.Click("Reward/Bg");
			RunUntilGuide("guide/takeReward");
			Game.Click("Card1");
			RunUntil("TurnOverACard/Next");
			Game.Run(0.5f);
			Assert.Contains("CenterEffect", Game.UI);
			Game.Click("TurnOverACard/Next");

			// The gift offer, then the car upgrade, the level list and the first level.
			RunUntilGuide("guide/buyGiftText");
			Game.Click(Mask);
			RunUntil("BuyGift");
			Game.Click("BuyGift/Mode/ShenHe/Button_Back");
			RunUntilGuide("guide/startUpgradeCard");
			Game.Click(Mask);
			Game.Run(0.5f);
			Assert.False(PlayerHost.Click("Button_Shop"));
			Game.Click("Button_Level");
			RunUntilGuide("guide/upgradeCard");
			Game.Click(Mask);
			Game.Run(0.5f);
			Game.Click("Toggle_Prop");
			Game.Run(0.5f);
			Game.Click("Button_Upgrade_Car");
			Assert.Equal(1, Account.Instance.car.GetCurCarUserInfo().level);
			Game.Run(0.5f);
			Game.Click("Button_Next");
			RunUntil("LevelContent/Level(Clone)");
			Game.Run(0.5f);
			Game.Click("LevelContent/Level(Clone)");
			RunUntil("Button_Yes/Text");
			Game.Run(1);
			Game.Click("Button_Yes/Text");
			Assert.Equal(2, PlayerPrefs.GetInt("NewbieGuide"));
		}

		[Fact]
		public void AFinishedGuideStaysFinishedAfterARestart()
		{
			// A player who left after confirming the first level: the guide saved stage 2.
			Game.Boot(tutorialDone: false);
			PlayerPrefs.SetInt("NewbieGuide", 2);
			PlayerPrefs.Save();
			Game.Restart();
			CurrencyTool.AddMoney(CurrencyType.Gold, 1000);
			Game.Click("Button_Start");
			Game.Run(2);

			// The mask covers the menu; only the driver button is raised above it.
			Assert.False(PlayerHost.Click("Button_Level"));
			Game.Click("Button_m2");
			Game.Run(2);
			Game.Click("Role/Button_Upgrade_Car");
			Game.Run(1);
			Game.Click("Role/Button_Back");
			Game.Run(1);
			Assert.Equal(999, PlayerPrefs.GetInt("NewbieGuide"));
			Assert.Equal(1, Account.Instance.role.GetCurRoleUserInfo().level);

			Game.Restart();
			Game.Click("Button_Start");
			Game.Run(2);
			Assert.Contains("Button_Level", Game.UI);
			Assert.DoesNotContain("GuideRectMask", Game.UI);
		}
	}
}
