/// <summary>
/// The kinds of research: unit health, unit speed, building hit points, or Nothing.
/// </summary>
public enum ResearchType
{
	Nothing,
	IncreaseUnitHealth,
	IncreaseUnitSpeed,
	IncreaseBuildingHitPoints,
}
