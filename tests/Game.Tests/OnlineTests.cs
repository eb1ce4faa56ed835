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
			TestGame.Run("click CancelButton");
			Assert.True(PhotonNetwork.offlineMode);
			Assert.Contains("[Start]", TestGame.Screen());
		}

		[Fact]
		public void APeersEventsSpawnMoveAndKillItsUnitsAndStaleMovesAreDropped()
		{
			TestGame.StartMatch("VillageVsVillage");
			FromPeer(NetworkEvents.SpawnCharacterEntity, new object[] { (int)TeamID.Enemy, "charWarrior", new Vector3(30, 0, 30), 5000, -1, null });
			Entity unit = EntityFactory.EntityDictionary[5000];
			Assert.Equal(TeamID.Enemy, unit.TeamId);

			FromPeer(NetworkEvents.UpdateEntityDestination, new object[] { 5000, new Vector3(40, 0, 30), 2 });
			FromPeer(NetworkEvents.UpdateEntityDestination, new object[] { 5000, new Vector3(20, 0, 30), 1 });
			Assert.Equal(new Vector3(40, 0, 30), unit.Get<MoveComponent>(ComponentType.MoveComponent).Destination);
			FromPeer(NetworkEvents.UpdateEntityManualDestination, new object[] { 5000, new Vector3(30, 0, 40), 1 });
			Assert.Equal(new Vector3(30, 0, 40), unit.Get<MoveComponent>(ComponentType.MoveComponent).Destination);

			FromPeer(NetworkEvents.KillEntity, 5000);
			Assert.False(unit.IsActive);

			FromPeer(NetworkEvents.MatchEnd, null);
			Assert.False(Context.Me.GameplayManager.HasGameStarted());
			Assert.True(Context.Me.GameplayManager.GameModeObject.DidMultiplayerOpponentDisconnect());
		}
	}
}
