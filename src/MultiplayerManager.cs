using Shared;
using UnityEngine;

/// <summary>
/// Online play through Photon: connecting to a room, the match start and end sent between the
/// two players, and whose side spawns what. The host plays the first village, the other player
/// the enemy's. Offline every team is local.
/// </summary>
public class MultiplayerManager : ManagerBase
{
	private const string GAME_VERSION = "1";
	private const int PLAYERS_PER_MATCH = 2;

	private bool hasSentLevelLoaded;

	public static MultiplayerManager Instance { get; private set; }

	/// <summary>
	/// The seed both players generate the match from.
	/// </summary>
	public int randomSeed;

	public bool DidOpponentDisconnect { get; private set; }

	public MultiplayerManager()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		PhotonNetwork.OnEventCall = MultiplayerEventManager.OnEventHandler;
		DidOpponentDisconnect = false;
		hasSentLevelLoaded = false;
	}

	/// <summary>
	/// Joins a room for a village against village match and waits there for the other player.
	/// </summary>
	public void Connect()
	{
		if (!DebugEngine.Instance.isMultiplayerEnabled)
		{
			return;
		}
		DidOpponentDisconnect = false;
		hasSentLevelLoaded = false;
		Context.Me.GameplayManager.SetGameMode(GameMode.VillageVsVillageAI);
		PhotonNetwork.ConnectUsingSettings(GAME_VERSION);
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// When the other player is in the room, the one who is not the host loads the level and
	/// tells the host, which then starts the match for both.
	/// </summary>
	public override void DoUpdate(float dt)
	{
		if (PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient && PhotonNetwork.playerCount == PLAYERS_PER_MATCH && !hasSentLevelLoaded)
		{
			hasSentLevelLoaded = true;
			Context.Me.LevelManager.PreLoadLevel(() => MultiplayerEventManager.SendNetworkEvent(NetworkEvents.ClientLevelLoadedSentByClient, null, true));
		}
	}

	public bool IsOfflineOrLocalTeam(TeamID teamId)
	{
		return PhotonNetwork.offlineMode || teamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
	}

	public bool IsOfflineOrMultiplayerHost()
	{
		return PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient;
	}

	/// <summary>
	/// The match starts with the host's seed; the player who is not the host takes the enemy's
	/// village.
	/// </summary>
	public void ClientStartMatch()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			Context.Me.PlayerContextManager.SetLocalPlayerTeamId(TeamID.Enemy, TeamID.Friendly);
		}
		Random.InitState(randomSeed);
		Context.Me.PlayerContextManager.CreatePlayerContexts();
		Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.SetPlayerId(Context.Me.PlayerContextManager.SelectedPlayerId);
		Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked);
	}

	/// <summary>
	/// The other player left the match, which this player then wins.
	/// </summary>
	public void ClientEndMatch()
	{
		DidOpponentDisconnect = true;
		Context.Me.GameplayManager.EndGame(true);
	}

	/// <summary>
	/// The other player has its level: the host starts the match for both with a new seed.
	/// </summary>
	public void OnClientLevelLoaded()
	{
		randomSeed = Random.Range(0, int.MaxValue);
		MultiplayerEventManager.SendNetworkEvent(NetworkEvents.MatchStart, randomSeed, true);
		ClientStartMatch();
	}
}
