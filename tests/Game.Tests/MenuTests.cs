/*
 * Exercises the main and pause menus through TestGame commands: quitting, pausing, continuing a
 * saved match, choosing a language, unlocking heroes by ad or purchase, ads between matches, and
 * the music option. Choices that should persist are checked by calling TestGame.Start again with
 * the same data folder, which starts the program anew over the files the first run wrote. Ads and
 * purchases are prepared with Advertisement.FinishNextAds and Store.ApproveNextPurchase before the
 * button press that needs them.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		[Fact]
		public void QuitEndsThePlayer()
		{
			TestGame.Start();
			// Run returns false once the command has ended the program.
			Assert.False(Player.Program.Run("click QuitGame"));
		}

		[Fact]
		public void PauseStopsGameTimeAndResumeRestartsIt()
		{
			TestGame.StartMatch("Peaceful");
			TestGame.Run("click PauseButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("[Resume]", TestGame.Screen());
			TestGame.Run("click Resume");
			Assert.Equal(1f, Time.timeScale);
			// Escape pauses the game again, just as the pause button does.
			TestGame.Run("key Escape");
			Assert.Equal(0f, Time.timeScale);
		}

		[Fact]
		public void AMatchLeftForTheMenuContinuesWithItsModeDayAndResources()
		{
			string dataPath = TestGame.NewDataPath();
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_day_duration_secs\": 2, \"prop_night_duration_secs\": 2, \"prop_extra_game_secs_first_day\": 0}");
			TestGame.StartMatch("Infinite", dataPath);
			TestGame.Run("wait 5", "click Unit", "click Villager", "click PauseButton", "click Home");
			Assert.Contains("[ContinueGame]", TestGame.Screen());

			// A new start of the program finds the save; Start asks before a new game replaces it.
			TestGame.Start(dataPath);
			Assert.Contains("[ContinueGame]", TestGame.Screen());
			TestGame.Run("click Start", "wait 0.5");
			Assert.Contains("[YesNewGame]", TestGame.Screen());
			// Cancelling the overwrite popup keeps the save, so ContinueGame can load it.
			TestGame.Run("click CancelOverwriteGamePopupButton", "wait 0.5");
			TestGame.Run("click ContinueGame", "wait 0.5");
			// The resumed match keeps its Infinite mode, day 1, the villager trained before
			// leaving (population 4), and the food left after paying for it (20/100).
			Assert.Equal("Infinite", Context.Me.GameplayManager.GetGameModeString());
			Assert.Equal(1, Context.Me.GameplayManager.Days);
			Assert.Equal(4, Context.Me.PlayerContextManager.GetMainPlayer().PopulationManager.Population);
			Assert.Contains("FoodValue: 20/100", TestGame.Screen());

			// Game over deletes the save.
			Context.Me.GameplayManager.EndGame(false);
			Assert.False(Context.Me.SaveGameManager.DoesSaveFileExist());
		}

		[Fact]
		public void AChosenLanguageChangesTheTextsOnScreenAndIsKept()
		{
			string dataPath = TestGame.Start();
			try
			{
				TestGame.Run("click Language", "click French", "click Exit", "click Start", "click SinglePlayer");
				Assert.Contains("Text: Survivre 5 jours", TestGame.Screen());

				// The program starts again with no language in memory and finds the choice kept.
				typeof(LocalizationManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				TestGame.Start(dataPath);
				TestGame.Run("click Start", "click SinglePlayer");
				Assert.Contains("Text: Survivre 5 jours", TestGame.Screen());

				// A language chosen after gibberish reads plainly.
				TestGame.Run("click Exit", "click Language", "click Gibberish", "click English", "click Exit", "click Start", "click SinglePlayer");
				Assert.Contains("Text: Survive 5 days", TestGame.Screen());
			}
			finally
			{
				// English is restored even when an assertion fails, because the choice is kept
				// between starts and the tests share process state while running one at a time.
				LocalizationManager.Instance.SetLanguage(SystemLanguage.English);
			}
		}

		[Fact]
		public void ALockedHeroStaysLockedUnlessAnAdFinishesOrAPurchaseIsPaid()
		{
			TestGame.Start();
			TestGame.Run("click HeroesButton", "click ChooseKing");
			Assert.False(DebugEngine.Instance.IsIAPNonConsumableUnlocked(DebugEngine.IAP_TYPE_PLAYER_KING));
			TestGame.Run("click WatchAdsKing");
			// With no ad prepared to finish, the press counts nothing.
			Assert.Equal(0, DebugEngine.Instance.GetNumAdsWatchedForUnlockingIAP(DebugEngine.IAP_TYPE_PLAYER_KING));

			// The ad buttons rest for three seconds after a press.
			Advertisement.FinishNextAds(1);
			// The 3.5 s wait outlasts the three-second rest after the first press, so this press
			// plays the prepared ad and counts it.
			TestGame.Run("wait 3.5", "click WatchAdsKing");
			Assert.Equal(1, DebugEngine.Instance.GetNumAdsWatchedForUnlockingIAP(DebugEngine.IAP_TYPE_PLAYER_KING));

			// The approved purchase of the queen both unlocks her and removes ads.
			Store.ApproveNextPurchase();
			TestGame.Run("click ChooseQueen");
			Assert.True(DebugEngine.Instance.IsIAPNonConsumableUnlocked(DebugEngine.IAP_TYPE_PLAYER_QUEEN));
			Assert.True(DebugEngine.Instance.HasRemovedAd());
		}

		[Fact]
		public void AnAdOpensEachMatchAfterTheFirstUntilAdsAreRemoved()
		{
			string dataPath = TestGame.NewDataPath();
			// Both settings are off so that an ad may show at the second match: none before the
			// first match, and none held back by throttling.
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_show_ads_before_first_game\": false, \"prop_is_ad_throttling_enabled\": false}");
			var log = new StringWriter();
			TextWriter console = System.Console.Out;
			System.Console.SetOut(log);
			try
			{
				TestGame.StartMatch("Peaceful", dataPath);
				Assert.DoesNotContain("Ad shown", log.ToString());
				TestGame.Run("click Reset");
				Assert.Contains("Ad shown: video", log.ToString());

				Store.ApproveNextPurchase();
				TestGame.Run("click HeroButton", "click ChooseQueen");
				Assert.True(DebugEngine.Instance.HasRemovedAd());
				// The log is emptied so that only the reset after the purchase is checked.
				log.GetStringBuilder().Clear();
				TestGame.Run("click Reset");
				Assert.DoesNotContain("Ad shown", log.ToString());
			}
			finally
			{
				System.Console.SetOut(console);
			}
		}

		[Fact]
		public void OptionsTurnMusicOffAndTheChoiceIsKept()
		{
			string dataPath = TestGame.Start();
			TestGame.Run("click Options", "toggle MusicToggle");
			Assert.False(Context.Me.FXManager.IsMusicOn);
			// After restarting over the same folder, music must still be off.
			TestGame.Start(dataPath);
			Assert.False(Context.Me.FXManager.IsMusicOn);
		}
	}
}
