/*
 * Checks entity behaviour in a running game: melee fights and cleanup, projectiles, teammate
 * threat tracking, health bars, life spans, pets, resource gathering and reactions to the match
 * start and to a death. Most cases call StartWorld first, then spawn entities through the
 * SpawnManager, move time on with TestGame.Run steps and assert on component state. Event counts
 * come from closures registered on the EventManager that bump local counters, so a counter holds
 * only events raised after its registration.
 */
using System.Linq;
using Shared;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EntityTests
	{
		/// <summary>
		/// Read through Context.Me on every access, so it follows whichever context the latest
		/// start created.
		/// </summary>
		static SpawnManager Spawn => Context.Me.SpawnManager;

		/// <summary>
		/// The game mode is set before the new-game click event is sent, so that event finds Zen
		/// mode already chosen.
		/// </summary>
		static void StartWorld()
		{
			TestGame.Start();
			Context.Me.GameplayManager.SetGameMode(GameMode.Zen);
			Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked);
		}

		/// <summary>
		/// Current health, as opposed to MaxHealth, which the combat case compares it against.
		/// </summary>
		static float Health(Entity e) => e.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth;

		[Fact]
		public void HostileWarriorsWalkToEachOtherFightAndTheLoserIsCleanedUp()
		{
			StartWorld();
			Entity friend = Spawn.SpawnCharacter("charWarrior", new Vector3(0, 0, 0), TeamID.Friendly);
			Entity enemy = Spawn.SpawnCharacter("charEnemyWarrior", new Vector3(8, 0, 0), TeamID.Enemy);
			// Counts EntityDied events from any entity, so a death other than these two warriors
			// would also raise it.
			int died = 0;
			Context.Me.EventManager.RegisterObserver(EventId.EntityDied, (id, args) => died++);

			TestGame.Run("wait 1");
			// The warriors start 8 apart; under 6 after one second means at least one has closed
			// in.
			Assert.True((friend.Position - enemy.Position).magnitude < 6f);

			// Waits in 0.2 steps until the first death, at most 100 steps (20 seconds of waits);
			// if no one dies, the next assert fails.
			for (int i = 0; i < 100 && died == 0; i++)
			{
				TestGame.Run("wait 0.2");
			}
			Assert.Equal(1, died);
			// Whichever warrior is no longer valid lost: if the friend is still valid, the enemy
			// is the loser.
			Entity loser = EntityUtils.IsValid(friend) ? enemy : friend;
			Entity winner = loser == friend ? enemy : friend;
			Assert.False(loser.IsActive);
			// The winner must have taken damage, which shows a fight took place and not a
			// one-sided kill.
			Assert.True(Health(winner) < winner.Get<HealthComponent>(ComponentType.HealthComponent).MaxHealth);
			// The body lies for the row's cleanup time, then goes back to the pool.
			Assert.True(loser.GO.activeSelf);
			TestGame.Run("wait 3.5");
			Assert.False(loser.GO.activeSelf);
			// After cleanup the loser must also be gone from its team's entity list.
			Assert.DoesNotContain(loser, Context.Me.TeamManager.GetTeam(loser.TeamId).EntityList);
		}
	

		[Fact]
		public void AnArcherAndATurretHitTheirTargetsWithProjectiles()
		{
			StartWorld();
			int projectiles = 0;
			// Counts only initialisations whose entity type is Projectile, whoever fired them.
			Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, (id, args) => projectiles += EntityType.Projectile == args.Entity.EntityType ? 1 : 0);
			Entity archer = Spawn.SpawnCharacter("charArcherWoman", new Vector3(0, 0, 0), TeamID.Friendly);
			// The turret stands 10 from the enemy tower (z 20 against 30); the archer stands 10
			// from its target ((8, 0, 6) from the origin).
			Entity turret = Spawn.SpawnBuilding("buildingTurret", new Vector3(0, 0, 20), TeamID.Friendly);
			Entity target = Spawn.SpawnCharacter("charEnemyWarrior", new Vector3(8, 0, 6), TeamID.Enemy);
			Entity targetOfTurret = Spawn.SpawnBuilding("buildingEnemyTower", new Vector3(0, 0, 30), TeamID.Enemy);

			int targetHits = 0, towerHits = 0;
			Context.Me.EventManager.RegisterObserver(EventId.EntityDamaged, (id, args) =>
			{
				targetHits += args.Entity == target ? 1 : 0;
				towerHits += args.Entity == targetOfTurret ? 1 : 0;
			});
			TestGame.Run("wait 3");

			// Two or more projectiles, together with hits on both targets, show that archer and
			// turret each fired.
			Assert.True(projectiles >= 2);
			Assert.True(targetHits > 0);
			Assert.True(towerHits > 0);

			// A cannon ball at a near target above its apex still lands.
			Entity ball = EntityFactory.CreateEntity("projectileCannonBall", EntityType.Projectile, TeamID.Neutral, Vector3.up, Quaternion.identity);
			EntityProjectileFactory.SetExtraParams(ball, Vector3.up, new Vector3(1, 4, 1), null, turret, 10);
			TestGame.Run("wait 1");
			// Inactive after one second means the ball was spent and did not keep flying.
			Assert.False(ball.IsActive);
		}

		[Fact]
		public void ADamagedUnitNearbyCountsBeforeAFartherDamagedBuilding()
		{
			StartWorld();
			// The unit stands 3 from this mill, the far mill 40 from it; the raider is far off and
			// only serves as the damage source.
			Entity mill = Spawn.SpawnBuilding("buildingLumberMill", new Vector3(-40, 0, -40), TeamID.Friendly);
			Entity unit = Spawn.SpawnCharacter("charWarrior", new Vector3(-37, 0, -40), TeamID.Friendly);
			Entity farMill = Spawn.SpawnBuilding("buildingLumberMill", new Vector3(0, 0, -40), TeamID.Friendly);
			Entity raider = Spawn.SpawnCharacter("charEnemyWarrior", new Vector3(-80, 0, 40), TeamID.Enemy);
			unit.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(1, raider);
			// The unit is hurt first, and the far mill is hurt only after this wait, so the later
			// but farther attack must not replace the nearer one.
			TestGame.Run("wait 4.2");
			farMill.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(1, raider);
			Assert.Equal(unit, mill.Get<TeamComponent>(ComponentType.TeamComponent).ClosestAttackedTeammate);
		}

		[Fact]
		public void AHealthBarShowsOnDamageAndHidesAgain()
		{
			StartWorld();
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			// GetPoint(-origin.y / direction.y) is where the ray reaches height 0: origin y 10,
			// direction y -0.5 gives distance 20 and y 10 + 20 × -0.5 = 0; the warrior stands at
			// the screen centre.
			Entity warrior = Spawn.SpawnCharacter("charWarrior", ray.GetPoint(-ray.origin.y / ray.direction.y), TeamID.Friendly);
			Transform bars = GameObject.Find("HealthBarContainer").transform;
			// Counts only active children of the container, since a hidden bar stays a child.
			int Shown() => Enumerable.Range(0, bars.childCount).Count(i => bars.GetChild(i).gameObject.activeSelf);
			// The second time the bar comes from the pool.
			for (int round = 0; round < 2; round++)
			{
				warrior.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(10, null);
				TestGame.Run("wait 1.5");
				Assert.Equal(1, Shown());
				TestGame.Run("wait 6");
				// Six more seconds after the bar showed, no bar may still be visible.
				Assert.Equal(0, Shown());
			}
		}

		[Fact]
		public void AUnitWithALifeSpanExpiresAndAnUnknownUidMakesNoEntity()
		{
			StartWorld();
			Entity skeleton = Spawn.SpawnCharacter("charSkeleton", new Vector3(50, 0, 50), TeamID.Friendly);
			// Still active at 19 seconds and gone by 21, which pins the life span between the two
			// waits.
			TestGame.Run("wait 19");
			Assert.True(skeleton.IsActive);
			TestGame.Run("wait 2");
			Assert.False(skeleton.IsActive);

			Assert.Null(BaseVO.GetVO<EntityVO>("charNobody"));
			// An unknown uid gives null both as a VO lookup and from the factory, with no
			// exception.
			Assert.Null(EntityFactory.CreateEntity("charNobody", EntityType.Character, TeamID.Friendly, Vector3.zero, Quaternion.identity));
		}

		[Fact]
		public void TheHerosPetIsSpawnedWithItAndFollowsIt()
		{
			StartWorld();
			Entity hero = Spawn.SpawnCharacter("charPlayer", new Vector3(0, 0, 0), TeamID.Friendly);
			Entity pet = hero.Get<PetOwnerComponent>(ComponentType.PetOwnerComponent).PetEntity;
			Assert.Equal("charPetWolf", pet.TypeId);
			Assert.Equal(hero, pet.Get<PetFollowerComponent>(ComponentType.PetFollowerComponent).PetOwnerEntity);

			EntityUtils.SetManualDestination(hero, new Vector3(30, 0, 0));
			TestGame.Run("wait 10");
			// After the hero walks 30 units over 10 seconds, the pet must be within 8 of it.
			Assert.True((pet.Position - hero.Position).magnitude < 8f);
		}

		[Fact]
		public void AVillagerGathersWoodAndTheTeamsWoodRises()
		{
			StartWorld();
			var resources = Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager;
			int woodBefore = resources.GetResourceAmount(ResourceType.Wood);
			Spawn.SpawnBuilding("buildingLumberMill", new Vector3(0, 0, 0), TeamID.Friendly);
			Spawn.SpawnBuilding("buildingTree", new Vector3(8, 0, 0), TeamID.Friendly);
			Spawn.SpawnCharacter("charVillager", new Vector3(2, 0, 2), TeamID.Friendly);
			// A villager turns to its site before it starts to gather.
			int started = 0, facing = 0;
			Context.Me.EventManager.RegisterObserver(EventId.ResourceCollectionStarted, (id, args) =>
			{
				started++;
				// A start counts as facing only if IsPositionInFront with 0.98 holds for the
				// villager's own resource site.
				facing += EntityUtils.IsPositionInFront(args.Entity, args.Entity.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent).ResourceSiteEntity.Position, 0.98f) ? 1 : 0;
			});

			TestGame.Run("wait 30");

			Assert.True(resources.GetResourceAmount(ResourceType.Wood) > woodBefore);
			Assert.True(started > 0);
			// Equal counts require every collection start to pass the facing check, not just some.
			Assert.Equal(started, facing);
		}
	

		[Fact]
		public void FlowScriptsReactToTheGameStartingAndToADeath()
		{
			// Starts without StartWorld: the statue exists before the menu clicks, so it sees the
			// match being started.
			TestGame.Start();
			Entity statue = Spawn.SpawnBuilding("buildingStatue", new Vector3(30, 0, -30), TeamID.Friendly);
			TestGame.Run("wait 0.1", "click Start", "click SinglePlayer", "click Peaceful", "click ChooseChief");
			Assert.Equal(ResearchType.IncreaseBuildingHitPoints, statue.Get<ResearchComponent>(ComponentType.ResearchComponent).ResearchType);

			var resources = Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager;
			int food = resources.GetResourceAmount(ResourceType.Food);
			Entity hero = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
			Entity deer = Spawn.SpawnCharacter("charDeer", new Vector3(30, 0, -40), TeamID.HostileNatural);
			TestGame.Run("wait 0.1");
			deer.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(100, hero);
			// Checked right after the killing damage with no wait, so the 5 food must be credited
			// within that call.
			Assert.Equal(food + 5, resources.GetResourceAmount(ResourceType.Food));
		}
	}
}
