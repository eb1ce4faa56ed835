using UnityEngine;

/// <summary>
/// A player's hero: spawned when the match starts, respawned a while after it dies, and swapped
/// for another hero chosen during the match.
/// </summary>
public class PlayerManager : ManagerBase, ISaveable
{
	/// <summary>
	/// The hero's slot in the HUD's character buttons.
	/// </summary>
	private const int HERO_SLOT = 0;

	private float respawnTimer;

	public TeamID TeamId { get; private set; }

	public Entity Player { get; private set; }

	/// <summary>
	/// The hero's character id.
	/// </summary>
	public string PlayerId { get; private set; }

	/// <summary>
	/// From 0 when the hero dies to 1 when it is back.
	/// </summary>
	public float RespawnPercentage
	{
		get
		{
			float respawnTime = DebugEngine.Instance.heroRespawnTime;
			return respawnTimer <= 0 || respawnTime <= 0 ? 1f : 1f - respawnTimer / respawnTime;
		}
	}

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
	}

	public override void Initialize()
	{
		Player = null;
		respawnTimer = 0;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.EntityDied);
		ObserveEvent(EventId.UnitHeroButtonClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.GameStarted:
				// A saved game brings its hero back with the other units.
				if (!Context.Me.GameplayManager.IsSavedGame && !string.IsNullOrEmpty(PlayerId))
				{
					SpawnPlayer();
				}
				break;
			case EventId.EntityDied:
				if (args.Entity != null && args.Entity == Player)
				{
					respawnTimer = DebugEngine.Instance.heroRespawnTime;
					Context.Me.EventManager.SendEvent(EventId.PlayerCharacterDied, HERO_SLOT);
				}
				break;
			case EventId.UnitHeroButtonClicked:
				// Another hero chosen during the match replaces the current one.
				if (TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId && Context.Me.GameplayManager.HasGameStarted())
				{
					SetPlayerId(args.StringValue);
					if (EntityUtils.IsValid(Player))
					{
						Player.Deactivate(true);
					}
					SpawnPlayer();
				}
				break;
		}
	}

	public override void DoUpdate(float dt)
	{
		if (respawnTimer > 0)
		{
			respawnTimer -= dt;
			if (respawnTimer <= 0)
			{
				respawnTimer = 0;
				SpawnPlayer();
				Context.Me.EventManager.SendEvent(EventId.PlayerCharacterRevived, HERO_SLOT);
			}
		}
	}

	public void SetPlayerId(string characterId)
	{
		PlayerId = characterId;
	}

	public void SetPlayer(Entity player)
	{
		Player = player;
		Context.Me.EventManager.SendEvent(EventId.PlayerEntitySet, player);
	}

	private void SpawnPlayer()
	{
		Vector3 pos = Context.Me.GameplayManager.GameModeObject.GetVillageBasePos(TeamId);
		Entity player = Context.Me.SpawnManager.SpawnCharacter(PlayerId, pos, TeamId, (int)NetworkInfoType.SpawnPlayer, null);
		if (player != null)
		{
			SetPlayer(player);
		}
	}

	/// <summary>
	/// The hero comes back where it stood, with its health; a dead one keeps waiting to respawn.
	/// </summary>
	public void Load(ES2Reader reader)
	{
		PlayerId = reader.Read<string>();
		bool isAlive = reader.Read<bool>();
		if (isAlive)
		{
			Vector3 pos = reader.Read<Vector3>();
			float health = reader.Read<float>();
			Entity player = Context.Me.SpawnManager.SpawnCharacter(PlayerId, pos, TeamId, (int)NetworkInfoType.SpawnPlayer, null);
			if (player != null)
			{
				player.Get<HealthComponent>(ComponentType.HealthComponent).SetCurHealth(health);
				SetPlayer(player);
			}
		}
		respawnTimer = reader.Read<float>();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<string>(PlayerId ?? string.Empty);
		bool isAlive = EntityUtils.IsValidAndAlive(Player);
		writer.Write<bool>(isAlive);
		if (isAlive)
		{
			writer.Write<Vector3>(Player.Position);
			writer.Write<float>(Player.Get<HealthComponent>(ComponentType.HealthComponent).CurHealth);
		}
		writer.Write<float>(respawnTimer);
	}
}
