/// <summary>
/// Professions a unit can have; Nothing is the only one defined.
/// </summary>
public enum ProfessionType
{
	Nothing,
}
