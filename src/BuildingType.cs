/// <summary>
/// Kinds of building an entity can be; Nothing means none.
/// </summary>
public enum BuildingType
{
	Nothing,
	TownCenter,
	Barracks,
	BaseTurret,
	CapturableFire,
	EnemyTowerSpawner,
	Statue,
	House,
	Farm,
	Tree,
	GoldMine,
	MageHouse,
	SiegeShop,
}
