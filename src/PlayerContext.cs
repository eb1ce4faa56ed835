using UnityEngine;

/// <summary>
/// Bundles one team's managers under a single game object; Create must be called once before any
/// property is read.
/// </summary>
public class PlayerContext : GameComponentBase 
{
	public PlayerContext() : base()
	{
	}

	public TeamID TeamId { get; private set; }

	public InputManager InputManager { get; private set; }
	public PlayerManager PlayerManager { get; private set; }
	public BuildingManager BuildingManager { get; private set; }
	public AIPlayerManager AIPlayerManager { get; private set; }
	public ResourceManager ResourceManager { get; private set; }
	public ItemCollectibleManager ItemCollectibleManager { get; private set; }
	public PopulationManager PopulationManager { get; private set; }

	/// <summary>
	/// Creates each Player Context manager of the player.
	/// Components are added in order here, and will be updated in the same order.
	/// </summary>
	/// <param name="teamId">Team identifier.</param>
	/// <param name="go">Game object that is parent to the player context components..</param>
	/// <param name="contextManager">Context manager.</param>
	/// <param name="isAIPlayer">If set to <c>true</c> is an AI player.</param>
	public void Create(TeamID teamId, GameObject go, PlayerContextManager contextManager, bool isAIPlayer)
	{
		// SetGO must run first, since Setup calls below read the parent object through this
		// context.
		SetGO (go);

		TeamId = teamId;
		// Managers are added in a fixed order and updated in it, so moving one changes which sees
		// this frame's state first.
		InputManager = Add<InputManager> (ComponentType.InputManager);
		InputManager.Setup(TeamId, this);

		PlayerManager = Add<PlayerManager> (ComponentType.PlayerManager);
		PlayerManager.Setup(TeamId, this);

		BuildingManager = Add<BuildingManager> (ComponentType.BuildingManager);
		BuildingManager.Setup(TeamId);

		ResourceManager = Add<ResourceManager> (ComponentType.ResourceManager);
		ResourceManager.Setup(TeamId, this);

		ItemCollectibleManager = Add<ItemCollectibleManager> (ComponentType.ItemCollectibleManager);
		ItemCollectibleManager.Setup (TeamId, this);

		PopulationManager = Add<PopulationManager> (ComponentType.PopulationManager);
		PopulationManager.Setup (TeamId, this);

		// AIPlayerManager stays null for human players; callers must check it before use.
		if (isAIPlayer) 
		{
			AIPlayerManager = Add<AIPlayerManager> (ComponentType.AIPlayerManager);
			AIPlayerManager.Setup(TeamId, this, isAIPlayer);
		}
	}

}
