/// <summary>
/// How a projectile travels: along a straight line or along an arc.
/// </summary>
public enum ProjectileMovementType
{
	Linear,
	Arc,
}
