using UnityEngine;

/// <summary>
/// A creep spawn point of the level: what spawns there, for which team, and how it behaves.
/// CreepManager does the spawning.
/// </summary>
public class MobPointBehavior : MonoBehaviour
{
	public string EntityTypeId;
	public TeamID TeamId;
	public bool isBuilding;
	public bool isPartOfAGang;
	public bool isLeader;
	public bool shouldFollowLeader;
	public float respawnTimeMultiplier = 1f;
	public float amountToHealPerSec;

	public Entity Entity { get; set; }

	public float respawnTimer;
}
