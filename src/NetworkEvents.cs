/// <summary>
/// Photon event codes; the numbers are sent over the network and must stay below 200.
/// </summary>
public enum NetworkEvents
{
	MatchStart = 1,
	MatchEnd = 2,
	SpawnEntityRequestedByClient = 3,
	UpdateEntityProperties = 4,
	UpdateEntityDestination = 5,
	UpdateEntityManualDestination = 6,
	ClientLevelLoadedSentByClient = 7,
	SpawnCharacterEntity = 8,
	SpawnBuildingEntity = 9,
	KillEntity = 10,
	PerformTurn = 11,
}
