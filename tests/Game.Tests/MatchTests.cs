/*
 * Drives whole matches through the TestGame helpers, which feed text commands such as click, tap,
 * drag, wait and key to the player and read the screen back as text. The tests then check game
 * state through the managers on Context.Me. Each test starts a fresh program in its own data
 * folder, and several first write a RemoteSettings.json there to shorten days or turn features on.
 * Events are counted by registering observers on the EventManager before the step that should
 * raise them. Achievement lines are read by pointing Console.Out at a StringWriter for the length
 * of one wait.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MatchTests
	{
		/// <summary>
		/// The main player's context, looked up again on each use, so after a reset it refers to
		/// the current match.
		/// </summary>
		static PlayerContext Main => Context.Me.PlayerContextManager.GetMainPlayer();

		/// <summary>
		/// Returns the first active friendly entity with the given type id, or null when there is
		/// none, so tests use it both to locate a building and to check that one is gone.
		/// </summary>
		static Entity Find(string typeId) =>
			Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.FirstOrDefault(e => e.TypeId == typeId && e.IsActive);

		[Fact]
		public void ANewGameFromTheMenuStartsTheMatchWithTownHeroAndHud()
		{
			TestGame.Start();
			// The fresh data folder from NewDataPath holds no save, so the menu shows Start and no
			// ContinueGame.
			Assert.Contains("[Start]", TestGame.Screen());
			Assert.DoesNotContain("[ContinueGame]", TestGame.Screen());

			TestGame.Run("click Start", "click SinglePlayer", "click FixedDays", "click ChooseChief", "wait 1");

			string screen = TestGame.Screen();
			Assert.Contains("GoalTitle: Survive the days", screen);
			Assert.Contains("FoodValue: 30/100", screen);
			Assert.DoesNotContain("[Start]", screen);
			Assert.Equal("charPlayer", Main.PlayerManager.Player.TypeId);
			Assert.NotNull(Find("buildingTownCenter"));
			// The village starts with three villagers, which is why the population is 3 before any
			// villager is trained.
			Assert.Equal(3, Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.Count(EntityUtils.IsVillager));
		}

		[Fact]
		public void TrainingAndBuildingSpendTheirCostsAndTheLimitsHold()
		{
			TestGame.StartMatch("FixedDays");
			TestGame.Run("wait 1.5", "click Unit", "click Villager");
			// A villager costs 10 food: the match starts at 30/100, one training leaves 20/100,
			// and the population goes from 3 to 4.
			Assert.Contains("FoodValue: 20/100", TestGame.Screen());
			Assert.Equal(4, Main.PopulationManager.Population);

			// A site is selected by tapping it; a house on it makes room for five more.
			Entity site = Find("buildingSite");
			TestGame.Run($"tap {site.Position.x} {site.Position.z}", "click Building", "click House", "wait 1.5");
			// The house leaves 10 wood, and selling it gives back 10, so its price is 20 and the
			// starting wood was 30.
			Assert.Contains("WoodValue: 10/100", TestGame.Screen());
			Assert.Equal(10, Main.PopulationManager.PopulationMax);

			// Selling refunds half the price.
			Entity house = Find("buildingHouse");
			TestGame.Run($"tap {house.Position.x} {house.Position.z}", "click Sell");
			Assert.Contains("WoodValue: 20/100", TestGame.Screen());
			// Selling takes the house's room back, so the limit drops from 10 to 5.
			Assert.Equal(5, Main.PopulationManager.PopulationMax);

			// Past the population limit nothing is trained.
			int limitReached = 0;
			// The observer is added just before the limit is tested, so it counts only the steps
			// below.
			Context.Me.EventManager.RegisterObserver(EventId.PopulationLimitReached, (id, args) => limitReached++);
			// With the limit back at 5, the first villager raises the population from 4 to 5, and
			// the second is refused, raising PopulationLimitReached once.
			TestGame.Run("click Villager");
			Assert.Equal(5, Main.PopulationManager.Population);
			TestGame.Run("click Villager");
			Assert.Equal(5, Main.PopulationManager.Population);
			Assert.Equal(1, limitReached);

			// The barracks costs more wood than there is.
			int needMore = 0;
			Context.Me.EventManager.RegisterObserver(EventId.NeedMoreResources, (id, args) => needMore++);
			site = Find("buildingSite");
			TestGame.Run($"tap {site.Position.x} {site.Position.z}", "click Building", "click Barracks");
			// With 20 wood left after the sale, the barracks is refused: none appears and
			// NeedMoreResources is raised at least once.
			Assert.Null(Find("buildingBarracks"));
			Assert.True(needMore > 0);
		}

		[Fact]
		public void TappingAUnitSelectsItAndTappingTheGroundMovesIt()
		{
			TestGame.StartMatch("Peaceful");
			TestGame.Run("wait 5");
			// A warrior in the middle of the screen, where the camera looks at the ground.
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			// The ray meets the ground plane y = 0 at distance -origin.y / direction.y. For
			// example, a camera at height 10 with direction.y of -0.5 gives a point 20 units along
			// the ray.
			Vector3 middle = ray.GetPoint(-ray.origin.y / ray.direction.y);
			Entity warrior = Context.Me.SpawnManager.SpawnCharacter("charWarrior", middle, TeamID.Friendly);
			TestGame.Run("wait 0.5", $"tap {middle.x} {middle.z}");
			Assert.Equal(warrior, Context.Me.SelectionManager.SelectedEntity);

			// Tapping open ground 4 units along x and 2 along z orders the selected warrior there,
			// and three seconds later it must stand within one unit of that spot.
			Vector3 target = middle + new Vector3(4, 0, 2);
			TestGame.Run($"tap {target.x} {target.z}", "wait 3");
			Assert.True((warrior.Position - target).magnitude < 1f);
		}

		[Fact]
		public void SurvivingTheDaysWinsAndLosingTheTownCenterLoses()
		{
			string dataPath = TestGame.NewDataPath();
			// Two days, each a 3 s day plus a 3 s night, with no extra first-day time, make a 12 s
			// match, which the 14 s wait below covers.
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"),
				"{\"prop_days_total\": 2, \"prop_day_duration_secs\": 3, \"prop_night_duration_secs\": 3, \"prop_extra_game_secs_first_day\": 0}");
			TestGame.StartMatch("Peaceful", dataPath);
			Context.Me.GameplayManager.SetGameMode(Shared.GameMode.FixedDays);
			bool? won = null;
			// won stays null unless GameOver is raised, so Assert.True(won) also fails when the
			// match never ends.
			Context.Me.EventManager.RegisterObserver(EventId.GameOver, (id, args) => won = args.BoolValue);
			var log = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is captured only during the wait, when the achievement progress lines
			// are written. It is restored right after so later output is not swallowed.
			Console.SetOut(log);
			TestGame.Run("wait 14");
			Console.SetOut(console);
			Assert.True(won);
			Assert.Contains("TitleText: Victory!", TestGame.Screen());
			Assert.Contains("DaysSurvivedText: 2", TestGame.Screen());
			// The days survived earn their achievements, and only those.
			Assert.Contains("progress 100 on vikingvillage.achievement.survived.days.1", log.ToString());
			Assert.DoesNotContain("progress 100 on vikingvillage.achievement.survived.days.5", log.ToString());

			TestGame.StartMatch("FixedDays", dataPath);
			// won is reset and a new observer is added so that only this second match's result is
			// read.
			won = null;
			Context.Me.EventManager.RegisterObserver(EventId.GameOver, (id, args) => won = args.BoolValue);
			// 5000 damage destroys the town center outright. The game then stops time at 0 and
			// offers a revive instead of ending at once.
			Find("buildingTownCenter").Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(5000, null);
			Assert.Contains("ReviveGameText", TestGame.Screen());
			Assert.Equal(0f, Time.timeScale);
			// Declining the revive is what ends the match as a loss.
			TestGame.Run("click CancelReviveButton");
			Assert.False(won);
		}
	

		[Fact]
		public void QuickSurvivalWavesGrowAndScoreAndInfiniteCountsTheDays()
		{
			TestGame.StartMatch("QuickSurvival");
			var waves = new System.Collections.Generic.List<float>();
			int score = 0;
			Context.Me.EventManager.RegisterObserver(EventId.QuickSurvivalWaveStarted, (id, args) => waves.Add(args.FloatValue));
			Context.Me.EventManager.RegisterObserver(EventId.QuickSurvivalScoreUpdated, (id, args) => score = args.IntValue);
			// The wait ends one second past three wave lengths, so exactly three wave starts
			// arrive. Their float values must grow from the first wave to the third, and the score
			// then reads 2.
			TestGame.Run($"wait {EnemyWaveManager.QUICK_SURVIVAL_WAVE_SECS * 3 + 1}");
			Assert.Equal(3, waves.Count);
			Assert.True(waves[2] > waves[0]);
			Assert.Equal(2, score);

			string dataPath = TestGame.NewDataPath();
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_day_duration_secs\": 2, \"prop_night_duration_secs\": 2, \"prop_extra_game_secs_first_day\": 0}");
			// A 2 s day plus a 2 s night make a 4 s cycle, so after 9 s two cycles have passed and
			// the ship text reads days: 2.
			TestGame.StartMatch("Infinite", dataPath);
			TestGame.Run("wait 9");
			Assert.Contains("ShipProgressText: days: 2", TestGame.Screen());
			// Enemies grow stronger each day; the default cap of -1 means no cap.
			Entity enemy = Context.Me.SpawnManager.SpawnCharacter("charEnemyWarrior", Vector3.zero, TeamID.Enemy);
			Assert.True(DebugEngine.Instance.enemyAttackIncrease > 0);
			// The warrior's base values of 10 attack and 90 health are raised by the daily
			// increase read from DebugEngine, which must be positive by day 2.
			Assert.Equal(10 + DebugEngine.Instance.enemyAttackIncrease, enemy.Get<WeaponComponent>(ComponentType.WeaponComponent).BaseAttackPower);
			Assert.Equal(90 + DebugEngine.Instance.enemyHealthIncrease, enemy.Get<HealthComponent>(ComponentType.HealthComponent).MaxHealth);
			// A period's elapsed seconds run up to its whole length.
			DayNightManager dayNight = Context.Me.DayNightManager;
			float mostElapsed = 0;
			// Sixty steps of 0.03 s span 1.8 s, which is 90 percent of a 2 s period. So the
			// elapsed-to-total ratio must come near 1 if elapsed counts all the way up before the
			// period changes.
			for (int frame = 0; frame < 60; frame++)
			{
				TestGame.Run("wait 0.03");
				mostElapsed = Math.Max(mostElapsed, dayNight.GetElapsedSecondsInCurrentPeriod() / dayNight.GetTotalSecondsInCurrentPeriod());
			}
			Assert.True(mostElapsed > 0.9f);
			// Ending the match stores the days survived, 2 here, in DebugEngine.
			Context.Me.GameplayManager.EndGame(false);
			Assert.Equal(2, DebugEngine.Instance.InfiniteModeDaysSurvived);
		}

		[Fact]
		public void ASaveOfAnotherVersionIsRejectedAndDeleted()
		{
			string dataPath = TestGame.StartMatch("FixedDays");
			// Going Home from the pause menu leaves a save file in the data folder that StartMatch
			// returned. The lines below overwrite that file.
			TestGame.Run("click PauseButton", "click Home");
			string save = Path.Combine(dataPath, "vikingvillage.sav");
			using (var writer = ES2Writer.Create(save))
			{
				// The overwritten save holds nothing but a version string other than the running
				// one, so ContinueGame must start nothing and must delete the file.
				writer.Write<string>("prod0.0.1");
				writer.Save(false);
			}
			TestGame.Run("click ContinueGame");
			Assert.False(Context.Me.GameplayManager.HasGameStarted());
			Assert.False(File.Exists(save));

			// A save cut short fails to load and leaves nothing of itself in the next match.
			TestGame.StartMatch("FixedDays", dataPath);
			TestGame.Run("wait 1.5", "click Unit", "click Villager", "click Villager", "click PauseButton", "click Home");
			// Keeping only the first 1200 bytes cuts the save short.
			File.WriteAllBytes(save, File.ReadAllBytes(save)[..1200]);
			// Continuing fails on the cut save, and a new game is then started with the overwrite
			// confirmed. The two villagers trained before saving would make the population 5 if
			// any of the save leaked in, so 3/5 shows that none did.
			TestGame.Run("click ContinueGame", "click Start", "click YesNewGame", "click SinglePlayer", "click FixedDays", "click ChooseChief");
			Assert.Contains("PopulationValue: 3/5", TestGame.Screen());
		}

		[Fact]
		public void TheCameraFollowsTheHeroAndResetRestartsTheMatchWithIt()
		{
			TestGame.StartMatch("FixedDays");
			TestGame.Run("wait 5", "click SelectAll", "key LeftShift");
			// SelectAll must leave the hero out of the secondary selection.
			Assert.DoesNotContain(Main.PlayerManager.Player, Context.Me.SelectionManager.SecondarySelectedEntities);
			Assert.DoesNotContain("GoldValue: 30/100", TestGame.Screen());

			// Reset restarts the match: the villagers trained just before are gone, food is back
			// to 30/100, and there is a valid hero.
			TestGame.Run("click Unit", "click Villager", "click Villager", "click Reset", "wait 5");
			Entity hero = Main.PlayerManager.Player;
			Assert.True(EntityUtils.IsValid(hero));
			Assert.Contains("FoodValue: 30/100", TestGame.Screen());
			Vector3 away = hero.Position + new Vector3(8, 0, -8);
			TestGame.Run($"tap {away.x} {away.z}", "wait 4");
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			// After the hero walks about 11 units away (8 on x and -8 on z), the camera's ground
			// point, found as in the other tests, must lie within 3 units of it.
			Assert.True((ray.GetPoint(-ray.origin.y / ray.direction.y) - hero.Position).magnitude < 3f);
		}

		[Fact]
		public void TheHeroOrderedOntoAnEnemyTownCenterKeepsAttackingIt()
		{
			TestGame.StartMatch("Peaceful");
			TestGame.Run("wait 5");
			Entity hero = Main.PlayerManager.Player;
			// An enemy town center is placed 9 units off on both axes. After the tap, it must
			// still be the hero's manual target 8 s later and must have taken damage.
			Entity townCenter = Context.Me.SpawnManager.SpawnBuilding("buildingTownCenter", hero.Position + new Vector3(-9, 0, 9), TeamID.Enemy);
			var health = townCenter.Get<HealthComponent>(ComponentType.HealthComponent);
			TestGame.Run("wait 3", $"tap {townCenter.Position.x} {townCenter.Position.z}");
			TestGame.Run("wait 8");
			Assert.Equal(townCenter, hero.Get<TargetComponent>(ComponentType.TargetComponent).ManualTarget);
			Assert.True(health.CurHealth < health.MaxHealth);
		}
	

		[Fact]
		public void SelectSimilarRectangleSelectionStancesAndTheHerosHeal()
		{
			string dataPath = TestGame.NewDataPath();
			// The settings turn on the stance toggles and the heal button that the HUD steps below
			// use.
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_show_stance_options\": true, \"prop_show_heal_button\": true}");
			TestGame.StartMatch("Peaceful", dataPath);
			TestGame.Run("wait 5");
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			Vector3 middle = ray.GetPoint(-ray.origin.y / ray.direction.y);
			SpawnManager spawn = Context.Me.SpawnManager;
			Entity w1 = spawn.SpawnCharacter("charWarrior", middle, TeamID.Friendly);
			// The two warriors stand 3 units apart, and the archer stands 3 units on the other
			// side of the first warrior.
			Entity w2 = spawn.SpawnCharacter("charWarrior", middle + new Vector3(3, 0, 0), TeamID.Friendly);
			Entity archer = spawn.SpawnCharacter("charArcherWoman", middle + new Vector3(-3, 0, 0), TeamID.Friendly);
			SelectionManager selection = Context.Me.SelectionManager;

			TestGame.Run("wait 0.5", $"tap {w1.Position.x} {w1.Position.z}", "click SelectSimilar");
			// Both lists are ordered by EntityNumber so the order of selection does not matter,
			// and the archer, being of another type, must be left out.
			Assert.Equal(new[] { w1, w2 }.OrderBy(e => e.EntityNumber), selection.SecondarySelectedEntities.OrderBy(e => e.EntityNumber));

			// A drag with rectangle selection on picks the units inside it.
			TestGame.Run("click SelectRectToggle", $"drag {middle.x + 1.5f} {middle.z} {middle.x - 4.5f} {middle.z}");
			// The drag from x + 1.5 to x - 4.5 spans the first warrior at x and the archer at x -
			// 3, but not the second warrior at x + 3. Intersecting with the three spawned units
			// ignores anything else inside the rectangle.
			Assert.Equal(new[] { w1, archer }, selection.SecondarySelectedEntities.Intersect(new[] { w1, w2, archer }).OrderBy(e => e.EntityNumber));
			TestGame.Run("click SelectRectToggle");

			// A stance chosen on the HUD reaches the selected unit: a follower goes with the hero,
			// a unit on stand-ground stays.
			TestGame.Run($"tap {archer.Position.x} {archer.Position.z}", "toggle ToggleAggressive");
			Assert.Equal(StanceType.DefaultWander, archer.Get<StanceComponent>(ComponentType.StanceComponent).StanceType);
			Vector3 held = w2.Position;
			Entity hero = Main.PlayerManager.Player;
			Vector3 away = hero.Position + new Vector3(-8, 0, 8);
			// The first warrior is set to follow and the second to stand ground, then the hero is
			// sent 8 units off on both axes. After 6 s the hero must be within 3 units of that
			// spot, the follower within 8 units of the hero, and the other warrior within 4 units
			// of where it stood.
			TestGame.Run($"tap {w1.Position.x} {w1.Position.z}", "toggle ToggleFollow", $"tap {w2.Position.x} {w2.Position.z}", "toggle ToggleStandGround",
				"click SelectHero", "click SelectHero", $"tap {away.x} {away.z}", "wait 6");
			Assert.True((hero.Position - away).magnitude < 3f);
			Assert.True((w1.Position - hero.Position).magnitude < 8f);
			Assert.True((w2.Position - held).magnitude < 4f);

			// The hero's special attack heals it for the price in gold.
			var health = hero.Get<HealthComponent>(ComponentType.HealthComponent);
			// The 100 damage dealt first lets the heal show as health above 150 afterwards, with
			// gold dropping to 25/100.
			health.TakeDamage(100, null);
			TestGame.Run("click SelectHero", "click SelectHero", "click SpecialAttackButton");
			Assert.True(health.CurHealth > 150);
			Assert.Contains("GoldValue: 25/100", TestGame.Screen());
		}
	

		[Fact]
		public void AWatchedAdRevivesTheLostTownCenter()
		{
			TestGame.StartMatch("FixedDays");
			Find("buildingTownCenter").Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(5000, null);
			// The next ad is set to finish, so the revive through it brings the town center back
			// and time runs at normal speed again.
			UnityEngine.Advertisements.Advertisement.FinishNextAds(1);
			TestGame.Run("click ReviveGameButton", "wait 1.5");
			Assert.NotNull(Find("buildingTownCenter"));
			Assert.True(Context.Me.GameplayManager.HasGameStarted());
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
