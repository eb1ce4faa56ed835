/// <summary>
/// Two weapon kinds, numbered in order: Melee 0, Projectile 1.
/// </summary>
public enum WeaponType
{
	Melee,
	Projectile,
}
