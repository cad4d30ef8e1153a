/*
 * Checks start-up behaviour: booting from the splash to the title, creating a first account,
 * keeping settings, saving on pause, confirming before quitting on Escape, and where Start leads
 * depending on the tutorial state. Each test boots with Game.Boot and sends input through Game and
 * PlayerHost. Several tests then call Game.Restart to confirm that a change survives.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Jalledex.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootsFromTheSplashToTheTitleWithTablesLoadedAndANewAccount()
		{
			Game.Boot();

			Assert.Contains("Button_Start", Game.UI);
			Assert.DoesNotContain("Loading", Game.UI);
			Assert.Empty(PlayerHost.Exceptions);
			GameAssetMgr assets = Singleton<GameAssetMgr>.Instance;
			Assert.NotNull(assets.gameConfig);
			Assert.NotNull(assets.lunpanDB);
			Account account = Account.Instance;
			// A new account has 10 hearts and exactly one car and one role, whose ids match the
			// first rows of the car and role tables.
			Assert.Equal(10, account.currency.heart);
			Assert.Equal(assets.carDB.GetRow<CarTemplate>(assets.carDB.GetKey(0)).templateId, account.car.carInfos.Single().id);
			Assert.Equal(assets.roleDB.GetRow<RoleTemplate>(assets.roleDB.GetKey(0)).templateId, account.role.roleInfos.Single().id);
		}

		[Fact]
		public void AQuitDuringTheFirstSplashLeavesANewAccountWholeAtTheNextStart()
		{
			Game.Boot();
			// Deleting the save, resetting and running a single frame of the first scene stands in
			// for quitting during the first splash. The restart must still produce a complete new
			// account.
			File.Delete(Path.Combine(Game.Folder, "sav.data"));
			Game.ResetAll();
			PlayerHost.LoadFirstScene(Player.Scenes.First);
			PlayerHost.Step(PlayerHost.FrameTime);

			Game.Restart();
			Assert.Equal(10, Account.Instance.currency.heart);
			Assert.Single(Account.Instance.car.carInfos);
			Assert.Single(Account.Instance.role.roleInfos);
		}

		[Fact]
		public void SettingsChangeTheGameAndSurviveAQuitAndANewStart()
		{
			Game.Boot();
			Game.Click("Button_Setting");
			Game.Run(0.5f);
			Assert.Contains("Toggle_Music [on]", Game.UI);
			Assert.DoesNotContain("Button_Exit", Game.UI);

			Game.Click("Toggle_Music");
			// Power-save mode caps the frame rate at 30, and that setting is kept across the
			// restart.
			Game.Click("Toggle_HighEnd");
			Assert.False(Singleton<SoundManager>.Instance.IsMusicEnable);
			Assert.Equal(30, Application.targetFrameRate);

			Game.Restart();
			Assert.False(Account.Instance.setting.isMusicOn);
			Assert.True(Account.Instance.setting.isPowerSave);
			Assert.False(Singleton<SoundManager>.Instance.IsMusicEnable);
			Assert.Equal(30, Application.targetFrameRate);
		}

		[Fact]
		public void PauseSavesTheGame()
		{
			Game.Boot();
			string save = Path.Combine(Game.Folder, "sav.data");
			// The save is removed first, so its existence afterwards shows that the pause wrote
			// it.
			File.Delete(save);

			PlayerHost.SendPause(true);

			Assert.True(File.Exists(save));
		}

		[Fact]
		public void EscapeOnTheTitleAsksBeforeExiting()
		{
			Game.Boot();
			PressEscape();
			Assert.Contains("Do you want to quit the game?", Game.UI);

			Game.Click("Button_No");
			Game.Run(0.5f);
			Assert.DoesNotContain("ConfirmDialog", Game.UI);
			Assert.False(PlayerHost.QuitRequested);

			PressEscape();
			Game.Click("Button_Yes");
			Assert.True(PlayerHost.QuitRequested);
		}

		[Fact]
		public void StartOpensTheMainMenuOnceTheTutorialIsDone()
		{
			Game.Boot(tutorialDone: true);
			Game.Click("Button_Start");
			Game.Run(1f);
			Assert.NotNull(Object.FindObjectOfType<UIMain>());

			// While the tutorial is unfinished, Start goes to level 0 instead of the main menu.
			Game.Boot(tutorialDone: false);
			Game.Click("Button_Start");
			Game.Run(1f);
			Assert.Null(Object.FindObjectOfType<UIMain>());
			Assert.Contains("LogEvent LevelStart_0", PlayerHost.Log);
		}

		/// <summary>
		/// Holds Escape through 0.1 s of frames, releases it, then runs 0.5 s so the dialog has
		/// time to appear.
		/// </summary>
		static void PressEscape()
		{
			PlayerHost.PressKey(KeyCode.Escape);
			Game.Run(0.1f);
			PlayerHost.ReleaseKey(KeyCode.Escape);
			Game.Run(0.5f);
		}
	}
}
