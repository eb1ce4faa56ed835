using System.Collections.Generic;

/// <summary>
/// A character, building, item or projectile row. SubType names a CharacterType, BuildingType or
/// ProjectileMovementType by the kind of entity.
/// </summary>
public class EntityVO : BaseVO
{
	public string SubType { get; set; }
	public string WeaponType { get; set; }
	public string ResourceType { get; set; }
	public bool IsResourceStorage { get; set; }
	public int ResourceCapacity { get; set; }
	public bool IsTargetable { get; set; }
	public string BehaviourTree { get; set; }
	public string Script { get; set; }
	public string Prefab { get; set; }
	public List<string> PrefabArray { get; set; }
	public string MinimapPrefab { get; set; }
	public int Health { get; set; }
	public int Attack { get; set; }
	public float Speed { get; set; }
	public float TurnSpeed { get; set; }
	public float WeaponRange { get; set; }
	public float WeaponCooldown { get; set; }
	public float TargetVisionRange { get; set; }
	public float CleanupTimeInSecs { get; set; }
	/// <summary>
	/// Zero or less means the entity lives until it dies.
	/// </summary>
	public float LifeSpanInSecs { get; set; }
	public string PetId { get; set; }
	public string SpawnSound { get; set; }
	public string CostId { get; set; }
	public string HireCostId { get; set; }
	public bool IsCapturable { get; set; }
	public bool IsHireable { get; set; }
	public string Name { get; set; }
	public string NameId { get; set; }
	public string Sprite { get; set; }
}
