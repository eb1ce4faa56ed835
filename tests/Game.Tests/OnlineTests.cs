/*
 * Checks the multiplayer paths: joining and leaving a room from the menu, returning to an offline
 * match, the same-device mode, and how a peer's network events act on the local game. FromPeer
 * hands an event object straight to MultiplayerEventManager.OnEventHandler as if player 2 had sent
 * it.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class OnlineTests
	{
		static void FromPeer(NetworkEvents networkEvent, object data) =>
			MultiplayerEventManager.OnEventHandler((byte)networkEvent, data, 2);

		[Fact]
		public void MultiplayerConnectsToARoomAndCancellingDisconnects()
		{
			TestGame.Start();
			TestGame.Run("click Start", "click Multiplayer", "click ChooseChief");
			Assert.True(PhotonNetwork.inRoom);
			Assert.Contains("[CancelButton]", TestGame.Screen());

			// A pet that comes before its owner waits for it, is given to it once, and is let go.
			FromPeer(NetworkEvents.SpawnCharacterEntity, new object[] { (int)TeamID.Enemy, "charPetWolf", new Vector3(30, 0, 30), 5002, (int)NetworkInfoType.SpawnPet, 5001 });
			TestGame.Run("wait 0.6");
			// The owner 5001 arrives 0.6 s after its pet 5002, whose last payload slot names 5001
			// as owner.
			FromPeer(NetworkEvents.SpawnCharacterEntity, new object[] { (int)TeamID.Enemy, "charPlayer", new Vector3(30, 0, 30), 5001, -1, null });
			TestGame.Run("wait 0.6");
			Assert.Equal(EntityFactory.EntityDictionary[5002], EntityFactory.EntityDictionary[5001].Get<PetOwnerComponent>(ComponentType.PetOwnerComponent).PetEntity);
			var output = new System.IO.StringWriter();
			System.IO.TextWriter console = System.Console.Out;
			System.Console.SetOut(output);
			// Output over the next 1.1 s must show no further SPAWN PET line, so the pet is not
			// handed over again once given.
			TestGame.Run("wait 1.1");
			System.Console.SetOut(console);
			Assert.DoesNotContain("SPAWN PET", output.ToString());

			TestGame.Run("click CancelButton");
			// Cancelling leaves the room and returns to offline mode at the main menu.
			Assert.True(PhotonNetwork.offlineMode);
			Assert.Contains("[Start]", TestGame.Screen());
		}

		[Fact]
		public void SinglePlayerAfterLeavingMultiplayerStartsAnOfflineMatch()
		{
			TestGame.Start();
			TestGame.Run("click Start", "click Multiplayer", "click Exit", "click Start", "click SinglePlayer", "click Peaceful", "click ChooseChief");
			Assert.False(Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode());
			Assert.True(EntityUtils.IsValid(Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player));
		}

		[Fact]
		public void SameDevice1v1IsOfferedInTheEditorAndStartsBothVillages()
		{
			TestGame.Start();
			TestGame.Run("click Start", "click SinglePlayer");
			Assert.DoesNotContain("[SameDevice1v1]", TestGame.Screen());
			// The editor flag is set only around this start and is cleared in finally, so later
			// tests see it off again.
			HostLoop.IsEditor = true;
			try
			{
				TestGame.StartMatch("SameDevice1v1");
			}
			finally
			{
				HostLoop.IsEditor = false;
			}
			Assert.Equal(Shared.GameMode.SameDevice1v1, Context.Me.GameplayManager.GameModeObject.Mode);
			foreach (TeamID team in new[] { TeamID.Friendly, TeamID.Enemy })
			{
				Assert.Contains(Context.Me.TeamManager.GetTeam(team).EntityList, e => e.TypeId == "buildingTownCenter" && e.IsActive);
			}
		}

		[Fact]
		public void APeersEventsSpawnMoveAndKillItsUnitsAndStaleMovesAreDropped()
		{
			TestGame.StartMatch("VillageVsVillage");
			FromPeer(NetworkEvents.SpawnCharacterEntity, new object[] { (int)TeamID.Enemy, "charWarrior", new Vector3(30, 0, 30), 5000, -1, null });
			Entity unit = EntityFactory.EntityDictionary[5000];
			Assert.Equal(TeamID.Enemy, unit.TeamId);

			FromPeer(NetworkEvents.UpdateEntityDestination, new object[] { 5000, new Vector3(40, 0, 30), 2 });
			// The trailing number orders the moves: the move numbered 1 arrives after the one
			// numbered 2 and is dropped as stale, leaving the destination at (40, 0, 30).
			FromPeer(NetworkEvents.UpdateEntityDestination, new object[] { 5000, new Vector3(20, 0, 30), 1 });
			Assert.Equal(new Vector3(40, 0, 30), unit.Get<MoveComponent>(ComponentType.MoveComponent).Destination);
			// A manual destination numbered 1 is still applied, so it is not held to the numbering
			// of the plain moves before it.
			FromPeer(NetworkEvents.UpdateEntityManualDestination, new object[] { 5000, new Vector3(30, 0, 40), 1 });
			Assert.Equal(new Vector3(30, 0, 40), unit.Get<MoveComponent>(ComponentType.MoveComponent).Destination);

			FromPeer(NetworkEvents.KillEntity, 5000);
			Assert.False(unit.IsActive);

			// A match-end event from the peer stops the local match and marks the opponent as
			// disconnected.
			FromPeer(NetworkEvents.MatchEnd, null);
			Assert.False(Context.Me.GameplayManager.HasGameStarted());
			Assert.True(Context.Me.GameplayManager.GameModeObject.DidMultiplayerOpponentDisconnect());
		}
	}
}
