/// <summary>
/// Kinds of entity; EntityFactory picks each kind's factory and data row by this value.
/// </summary>
public enum EntityType
{
	Character,
	Building,
	Item,
	Projectile,
	/// <summary>
	/// Checked against VfxVO rows, while the other kinds use EntityVO rows.
	/// </summary>
	VFX,
}
