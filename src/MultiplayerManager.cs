using UnityEngine;

/// <summary>
/// Online play through Photon: connecting, the match start and end sent between the two players,
/// and whose side spawns what. Offline every team is local.
/// </summary>
public class MultiplayerManager : ManagerBase
{
	private const string GAME_VERSION = "1";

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
	}

	public void Connect()
	{
		if (!DebugEngine.Instance.isMultiplayerEnabled)
		{
			return;
		}
		DidOpponentDisconnect = false;
		PhotonNetwork.ConnectUsingSettings(GAME_VERSION);
	}

	public void Disconnect()
	{
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Online, a player spawns only its own side: the host the first team, the client the second.
	/// </summary>
	public bool IsOfflineOrLocalTeam(TeamID teamId)
	{
		return PhotonNetwork.offlineMode || teamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
	}

	public bool IsOfflineOrMultiplayerHost()
	{
		return PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient;
	}

	/// <summary>
	/// The host started the match with its seed.
	/// </summary>
	public void ClientStartMatch()
	{
		Random.InitState(randomSeed);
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
	/// The client has its level: the host starts the match for both with a new seed.
	/// </summary>
	public void OnClientLevelLoaded()
	{
		randomSeed = Random.Range(0, int.MaxValue);
		MultiplayerEventManager.SendNetworkEvent(NetworkEvents.MatchStart, randomSeed, true);
		ClientStartMatch();
	}
}
