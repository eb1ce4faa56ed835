using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns one PlayerContext per team that can own units: the local player's and the others'. The
/// enemy village is played by the AI where the game mode asks for it.
/// </summary>
public class PlayerContextManager : ManagerBase
{
	private readonly Dictionary<TeamID, PlayerContext> players = new Dictionary<TeamID, PlayerContext>();

	public TeamID LocalPlayerTeamId { get; private set; }

	public TeamID LocalPlayerEnemyTeamId { get; private set; }

	/// <summary>
	/// The hero chosen for the local player.
	/// </summary>
	public string SelectedPlayerId { get; set; }

	/// <summary>
	/// The players exist from the start: the main menu's camera already looks for the main
	/// player's hero. Each new match makes them anew.
	/// </summary>
	public override void Initialize()
	{
		LocalPlayerTeamId = TeamID.Friendly;
		LocalPlayerEnemyTeamId = TeamID.Enemy;
		CreatePlayerContexts();
	}

	/// <summary>
	/// Makes the contexts anew for a match; the old ones are destroyed.
	/// </summary>
	public void CreatePlayerContexts()
	{
		DestroyPlayerContexts();

		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		bool isAIOpponent = gameMode != null && gameMode.ShouldUseAIManager();
		foreach (TeamID teamId in System.Enum.GetValues(typeof(TeamID)))
		{
			if (teamId == TeamID.Neutral)
			{
				continue;
			}

			GameObject go = new GameObject("Player" + teamId);
			go.transform.SetParent(GO.transform);
			PlayerContext player = new PlayerContext();
			player.Create(teamId, go, this, isAIOpponent && teamId == LocalPlayerEnemyTeamId);
			players.Add(teamId, player);
			player.Initialize();
			player.RegisterEvents();
		}
	}

	/// <summary>
	/// Online, the second player plays the other village.
	/// </summary>
	public void SetLocalPlayerTeamId(TeamID localTeam, TeamID enemyTeam)
	{
		LocalPlayerTeamId = localTeam;
		LocalPlayerEnemyTeamId = enemyTeam;
	}

	public PlayerContext GetMainPlayer()
	{
		return GetPlayer(LocalPlayerTeamId);
	}

	/// <summary>
	/// Null before the contexts are made.
	/// </summary>
	public PlayerContext GetPlayer(TeamID teamId)
	{
		PlayerContext player;
		players.TryGetValue(teamId, out player);
		return player;
	}

	public override void DoUpdate(float dt)
	{
		foreach (PlayerContext player in players.Values)
		{
			player.DoUpdate(dt);
		}
	}

	public override void DoLateUpdate(float dt)
	{
		foreach (PlayerContext player in players.Values)
		{
			player.DoLateUpdate(dt);
		}
	}

	private void DestroyPlayerContexts()
	{
		foreach (PlayerContext player in players.Values)
		{
			player.Destroy();
			Object.Destroy(player.GO);
		}
		players.Clear();
	}

	public override void Destroy()
	{
		DestroyPlayerContexts();
		base.Destroy();
	}
}
