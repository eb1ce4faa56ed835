/*
 * Checks whole features end to end, mostly after TestGame.StartMatch with a mode name, driving the
 * game with TestGame.Run scripts of waits, clicks, taps, toggles and scrolls. Results are read
 * from component state, team entity lists, clips recorded by audio sources and the text
 * TestGame.Screen returns. Some cases keep the data path a start returns and start again on it to
 * see what persists, or write RemoteSettings.json into a fresh path before starting, for the
 * RemoteSettings stub to read from the persistent data folder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FeatureTests
	{
		/// <summary>
		/// Read through Context.Me on every access, so after a restart it gives the new main
		/// player.
		/// </summary>
		static PlayerContext Main => Context.Me.PlayerContextManager.GetMainPlayer();

		/// <summary>The ground point in the middle of the screen.</summary>
		static Vector3 Middle()
		{
			// Distance -origin.y / direction.y along the ray is where it reaches height 0: origin
			// y 10 and direction y -0.5 give 20, and y 10 - 10 = 0.
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			return ray.GetPoint(-ray.origin.y / ray.direction.y);
		}

		[Fact]
		public void ResearchAtTheStatueSpendsItsCostRaisesTheBonusAndKeepsToItsKind()
		{
			TestGame.StartMatch("FixedDays");
			TestGame.Run("wait 5");
			Vector3 pos = Main.PlayerManager.Player.Position;
			Entity statueA = Context.Me.SpawnManager.SpawnBuilding("buildingStatue", pos + new Vector3(-6, 0, 6), TeamID.Friendly);
			Entity statueB = Context.Me.SpawnManager.SpawnBuilding("buildingStatue", pos + new Vector3(6, 0, -6), TeamID.Friendly);
			var resources = Main.ResourceManager;
			int before = resources.GetResourceAmount(ResourceType.Stone);
			// Taps take the ground coordinates x and z, so a statue's position maps to a tap on
			// it.
			TestGame.Run("wait 1.5", $"tap {statueA.Position.x} {statueA.Position.z}", "click ResearchUnitHealth");
			// Starting the research must take its 10 stone cost at once, before the research
			// completes.
			Assert.Equal(before - 10, resources.GetResourceAmount(ResourceType.Stone));
			TestGame.Run("wait 10.5");
			Assert.Equal(20f, Context.Me.ResearchManager.GetGlobalResearchValue(ResearchType.IncreaseUnitHealth, statueA));
			Entity warrior = Context.Me.SpawnManager.SpawnCharacter("charWarrior", pos, TeamID.Friendly);
			// With the global health bonus at 20, a warrior spawned afterwards must have a maximum
			// health of 120.
			Assert.Equal(120f, warrior.Get<HealthComponent>(ComponentType.HealthComponent).MaxHealth);

			// Another kind is researched at another statue; the first keeps its own.
			TestGame.Run("click Close", $"tap {statueB.Position.x} {statueB.Position.z}", "click ResearchUnitSpeed", "wait 10.5",
				"click Close", $"tap {statueA.Position.x} {statueA.Position.z}", "click ResearchUnitSpeed");
			var researchA = statueA.Get<ResearchComponent>(ComponentType.ResearchComponent);
			var researchB = statueB.Get<ResearchComponent>(ComponentType.ResearchComponent);
			// Asking statue A for speed research must not start it there: A keeps health at level
			// 1 and is idle.
			Assert.Equal((ResearchType.IncreaseUnitHealth, 1, false), (researchA.ResearchType, researchA.ResearchLevel, researchA.IsResearchInProgress));
			Assert.Equal((ResearchType.IncreaseUnitSpeed, 1), (researchB.ResearchType, researchB.ResearchLevel));

			// A research of no duration completes at once.
			researchB.ResearchTime = 0;
			researchB.StartResearch();
			TestGame.Run("wait 0.1");
			// With ResearchTime 0, StartResearch must complete within 0.1 seconds, leaving level 2
			// and nothing in progress.
			Assert.Equal((2, false), (researchB.ResearchLevel, researchB.IsResearchInProgress));
		}

		[Fact]
		public void ADeerDropsAnItemForTheHeroAndItemsHealOrRaiseTheHero()
		{
			TestGame.StartMatch("Peaceful");
			TestGame.Run("wait 5");
			Entity hero = Main.PlayerManager.Player;
			Entity deer = Context.Me.SpawnManager.SpawnCharacter("charDeer", hero.Position + new Vector3(2, 0, 2), TeamID.HostileNatural);
			TestGame.Run("wait 0.1");
			deer.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(100, hero);
			TestGame.Run("wait 5", "click Items");
			// The Items screen must show one selected item after the deer dies and the hero has
			// had 5 seconds.
			Assert.Contains("SelectedItemNumValue: 1/", TestGame.Screen());

			// A used potion heals the hero; a held sword raises its attack.
			TestGame.Run("click DropItemButton", "click Exit");
			// The hero is hurt first so that the potion has health to restore.
			hero.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(100, null);
			foreach (string itemId in new[] { "itemPotion", "itemSword" })
			{
				Entity item = Context.Me.SpawnManager.SpawnCollectibleItem(itemId, hero.Position + new Vector3(1, 0, 1), TeamID.Enemy);
				// Each item is spawned on the Enemy team and collected by being damaged with the
				// hero as the source.
				item.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(10, hero);
			}
			TestGame.Run("click Items", "click UseItemButton", "click Exit", "click Items");
			Assert.Contains("HeroHealth: 200/250", TestGame.Screen());
			// The attack line shows the total followed by its base and the sword's part in
			// brackets.
			Assert.Contains("HeroAttack: 23.0 [20.0 + 3.0]", TestGame.Screen());
		}

		[Fact]
		public void ACapturableCreepIsCapturedOnTheKillingBlowAndAHireableOneIsHiredForItsCost()
		{
			TestGame.StartMatch("Peaceful");
			Entity hero = Main.PlayerManager.Player;
			Entity pirate = Context.Me.SpawnManager.SpawnCharacter("charPirate", new Vector3(40, 0, 40), TeamID.Hostile);
			pirate.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(1000, hero);
			// The killing blow must leave the pirate active and move it to the Friendly team, not
			// kill it.
			Assert.True(pirate.IsActive);
			Assert.Equal(TeamID.Friendly, pirate.TeamId);

			Entity barbarian = Context.Me.SpawnManager.SpawnCharacter("charBarbarian", new Vector3(45, 0, 40), TeamID.Hostile2);
			Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, barbarian);
			Assert.Equal(TeamID.Friendly, barbarian.TeamId);
			// The hire must charge food, leaving 20 of 100.
			Assert.Contains("FoodValue: 20/100", TestGame.Screen());
		}

		[Fact]
		public void TheAIVillageBuildsAndTrains()
		{
			TestGame.StartMatch("VillageVsVillage");
			var enemy = Context.Me.TeamManager.GetTeam(TeamID.Enemy).EntityList;
			int before = enemy.Count;
			TestGame.Run("wait 20");
			Assert.Contains(enemy, e => e.TypeId == "buildingHouse");
			// Counts only villagers among the enemy's entities; more than 3 are required after 20
			// seconds.
			Assert.True(enemy.Count(EntityUtils.IsVillager) > 3);
			Entity boss = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).PlayerManager.Player;
			Assert.Equal("charPlayerKnightBoss", boss.TypeId);
			// The enemy chief must be the knight boss and must have the town centre as its manual
			// target.
			Assert.Equal("buildingTownCenter", boss.Get<TargetComponent>(ComponentType.TargetComponent).ManualTarget.TypeId);
		}

		[Fact]
		public void TowerRushLoadsAGeneratedLevelWithEnemyTowers()
		{
			TestGame.StartMatch("TowerRush");
			int towers = Context.Me.GameModeHelperManager.CountEnemyBuildings(BuildingType.EnemyTowerSpawner);
			Assert.True(towers > 0);
			// A TowerRush match must come with generated rooms and at least one enemy tower
			// spawner.
			Assert.NotNull(Context.Me.LevelManager.RandomMapRooms);
		}

		[Fact]
		public void MusicButtonAndPopupSoundsPlayAndFollowTheSfxSetting()
		{
			TestGame.StartMatch("Peaceful");
			// Names of all clips recorded by any AudioSource under the Engine object since the
			// match start.
			var played = GameObject.Find("Engine").GetComponentsInChildren<AudioSource>().SelectMany(s => s.Played).Select(clip => clip.name).ToList();
			Assert.Contains("menuMusic", played);
			Assert.Contains("uiButtonClick", played);
			Assert.Contains("uiPopup", played);

			TestGame.Run("wait 5");
			Entity villager = Context.Me.SpawnManager.SpawnCharacter("charVillager", Middle(), TeamID.Friendly);
			Assert.Contains(villager.AudioSource.Played, clip => clip.name == "spawnedVillager");

			Context.Me.EventManager.SendEvent(EventId.ToggleSFXOnOff);
			Entity warrior = Context.Me.SpawnManager.SpawnCharacter("charWarrior", Middle(), TeamID.Friendly);
			// The stub's AudioSource records every clip it starts, so an empty list means no spawn
			// sound was played with SFX off.
			Assert.Empty(warrior.AudioSource.Played);
		}
	

		[Fact]
		public void TheViewToggleSwitchesBetweenTopDownAndThirdPerson()
		{
			string dataPath = TestGame.NewDataPath();
			// Both flags are written before the match starts, since the RemoteSettings stub reads
			// the file only once, on the first frame end after a restart.
			System.IO.File.WriteAllText(System.IO.Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_show_toggle_view_button_on_non_mobile_platform\": true, \"prop_show_3rd_person_controls\": true}");
			TestGame.StartMatch("Peaceful", dataPath);
			TestGame.Run("wait 4.5");
			// The top-down view is orthographic, so this flag tells the two views apart.
			Assert.True(Camera.main.orthographic);
			TestGame.Run("click PlayerViewToggle");
			Assert.True(Context.Me.GameplayManager.IsThirdPersonView());
			Assert.False(Camera.main.orthographic);
			TestGame.Run("click PlayerViewToggle");
			Assert.True(Camera.main.orthographic);

			// With the follow camera off and the hero gone, the top-down view comes back where it was.
			Context.Me.EventManager.SendEvent(EventId.UIDebugFollowPlayerClicked);
			// Follow is switched off and the hero killed, then a warrior is tapped, so the camera
			// sits at a spot of its own before the view is toggled.
			Main.PlayerManager.Player.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(10000, null);
			Entity warrior = Context.Me.SpawnManager.SpawnCharacter("charWarrior", Middle(), TeamID.Friendly);
			TestGame.Run("wait 0.5", $"tap {warrior.Position.x} {warrior.Position.z}");
			Vector3 before = Camera.main.transform.position;
			TestGame.Run("click PlayerViewToggle");
			Assert.False(Camera.main.orthographic);
			TestGame.Run("click PlayerViewToggle");
			// Toggling to third person and back must return the camera to exactly the stored
			// position.
			Assert.Equal(before, Camera.main.transform.position);

			// The mouse wheel zooms the top-down view.
			float size = Camera.main.orthographicSize;
			TestGame.Run("scroll -2");
			// A negative scroll must enlarge the orthographic size, which shows more of the map.
			Assert.True(Camera.main.orthographicSize > size);
		}

		[Fact]
		public void AllTimeStatsAndTheHeroRespawnAreKept()
		{
			string dataPath = TestGame.StartMatch("Peaceful");
			Entity hero = Main.PlayerManager.Player;
			hero.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(10000, null);
			Assert.False(hero.IsActive);
			TestGame.Run("wait 10.5");
			// Within 10.5 seconds of the hero's death a valid player entity must be back.
			Assert.True(EntityUtils.IsValid(Main.PlayerManager.Player));

			Context.Me.GameplayManager.EndGame(false);
			// Starting again on the same data path must show the lost game in the all-time stats.
			TestGame.Start(dataPath);
			Assert.Equal(1, Context.Me.StatsManager.GetAllTimeStat(StatsManager.STAT_GAMES_LOST));
		}

		[Fact]
		public void ARogueLiteMatchGeneratesItsMapFromTheSeed()
		{
			TestGame.StartMatch("RogueLite");
			LevelInfo info = Context.Me.GameplayManager.GameModeObject.GetLevelInfo();
			var rooms = Context.Me.LevelManager.RandomMapRooms;
			Assert.NotEmpty(rooms);
			// Generates the map again from the level info's own size, seed and fill values.
			var again = new MapGenerator().GenerateMap(new MeshGenerator(), info.width, info.height, info.seed, info.randomFillPercent, info.squareSize, false);
			// Rooms must match one by one in tile count, which shows the map follows from the
			// seed.
			Assert.Equal(rooms.Select(r => r.tiles.Count), again.Select(r => r.tiles.Count));
		}

		[Fact]
		public void TheTutorialEndsWithDefaultSettingsAndTheDebugToolsAct()
		{
			string dataPath = TestGame.StartMatch("FixedDays");
			TestGame.Run("wait 1.5", "click Unit", "click Villager", "click Reset");
			// Reset must put the tutorial back to its first step.
			Assert.Contains("TutorialText: Train a villager", TestGame.Screen());
			TestGame.Run("wait 1.5", "click Unit", "click Villager");
			Assert.Contains("TutorialText: Build on an empty site", TestGame.Screen());
			Entity site = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.First(e => e.TypeId == "buildingSite");
			TestGame.Run($"tap {site.Position.x} {site.Position.z}", "click Building", "click House", "wait 1.5");
			TestGame.StartMatch("FixedDays", dataPath);
			// After a restart on the same data path the tutorial text is empty, so the finished
			// tutorial was kept.
			Assert.Contains("TutorialText: \n", TestGame.Screen());

			bool follow = DebugEngine.Instance.followPlayerTopDownView;
			Context.Me.EventManager.SendEvent(EventId.UIDebugFollowPlayerClicked);
			// The debug follow event must flip followPlayerTopDownView, whatever its prior value.
			Assert.NotEqual(follow, DebugEngine.Instance.followPlayerTopDownView);
			Context.Me.EventManager.SendEvent(EventId.UIDebugFullResourcesClicked);
			Assert.Contains("FoodValue: 100/100", TestGame.Screen());
		}
	

		[Fact]
		public void TheHeroInTheMonsterZoneCanCaptureTheMonster()
		{
			TestGame.StartMatch("Peaceful");
			Entity monster = Context.Me.SpawnManager.SpawnCharacter("charMonster", new Vector3(44, 0, -12), TeamID.FriendlyNeutral);
			Entity deer = Context.Me.SpawnManager.SpawnCharacter("charDeer", new Vector3(-40, 0, 10), TeamID.HostileNatural);
			Entity hero = Main.PlayerManager.Player;
			EntityUtils.SetManualDestination(hero, new Vector3(40, 0, -10));
			TestGame.Run("wait 12");
			// The hero is walked to about 4.5 from the monster; after 12 seconds the zone's button
			// must show.
			Assert.Contains("[TriggerZoneButton]", TestGame.Screen());
			TestGame.Run("click TriggerZoneButton");
			Assert.Equal(TeamID.Friendly, monster.TeamId);
			// Capturing takes only the monster: the deer far away keeps its HostileNatural team.
			Assert.Equal(TeamID.HostileNatural, deer.TeamId);
		}
	

		[Fact]
		public void OnlyAUnitOfThePlayersTeamCapturesTheCrystalMine()
		{
			TestGame.StartMatch("Peaceful");
			Entity raider = Context.Me.SpawnManager.SpawnCharacter("charEnemyWarrior", new Vector3(0, 0, 30), TeamID.Enemy);
			TestGame.Run("wait 1");
			// An Enemy unit at the mine for one second must not capture it.
			Assert.False(Context.Me.TriggerZoneManager.IsMineCaptured);
			raider.Get<HealthComponent>(ComponentType.HealthComponent).KillEntity(null, true);
			EntityUtils.SetManualDestination(Main.PlayerManager.Player, new Vector3(0, 0, 28));
			TestGame.Run("wait 12");
			// Once the raider is killed and the hero walks onto the mine, the capture notification
			// must show.
			Assert.Contains("NotificationText: Crystal Mine Captured!", TestGame.Screen());
		}

		[Fact]
		public void CreepsSpawnAtTheirPointsAndComeBackAfterDying()
		{
			TestGame.StartMatch("Peaceful");
			// Creeps outside the gangs spawn at the level's spawn points.
			var loners = new System.Collections.Generic.List<Vector3>();
			Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, (id, args) =>
			{
				// Records where each deer, monster or bounty hunter is initialised, from any
				// source.
				if (new[] { "charDeer", "charMonster", "charBountyHunter" }.Contains(args.Entity.TypeId)) loners.Add(args.Entity.Position);
			});
			TestGame.Run("wait 45");
			Assert.NotEmpty(loners);
			// Each of these creeps must appear exactly at one of the three spawn points, not
			// merely near one.
			Assert.All(loners, p => Assert.Contains(p, new[] { new Vector3(-30, 0, 30), new Vector3(30, 0, 30), new Vector3(0, 0, 45) }));
			var pirates = Context.Me.TeamManager.GetTeam(TeamID.Hostile).EntityList.Where(e => e.TypeId == "charPirate").ToList();
			Assert.NotEmpty(pirates);
			foreach (Entity pirate in pirates)
			{
				pirate.Get<HealthComponent>(ComponentType.HealthComponent).KillEntity(null, true);
			}
			// Killing must remove every pirate from the Hostile team's list at once.
			Assert.DoesNotContain(Context.Me.TeamManager.GetTeam(TeamID.Hostile).EntityList, e => e.TypeId == "charPirate");
			TestGame.Run("wait 45");
			// Within 45 seconds at least one pirate must be back on the Hostile team.
			Assert.Contains(Context.Me.TeamManager.GetTeam(TeamID.Hostile).EntityList, e => e.TypeId == "charPirate");
		}

		[Fact]
		public void LimitlessResourcesShowAsLimitlessAndCostNothing()
		{
			TestGame.Start();
			// The limitless toggle is set on the menu before the mode is chosen, and a villager is
			// trained afterwards.
			TestGame.Run("click Start", "click SinglePlayer", "toggle ToggleLimitless", "click FixedDays", "click ChooseChief", "click Unit", "click Villager");
			Assert.Contains("FoodValue: limitless", TestGame.Screen());
			// Population must be 4 after the villager is trained with limitless resources.
			Assert.Equal(4, Main.PopulationManager.Population);
		}
	}
}
