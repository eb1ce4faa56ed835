/// <summary>
/// The spawn type sent with a network spawn; -1 means none.
/// </summary>
public enum NetworkInfoType
{
	SpawnPlayer = 0,
	SpawnPet = 1,
}
