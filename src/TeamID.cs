/// <summary>
/// Teams; the numbers are saved, sent over the network and used in TeamManager's enemy lists.
/// </summary>
public enum TeamID
{
	Neutral = 0,
	Hostile = 1,
	Hostile2 = 2,
	Friendly = 3,
	Friendly2 = 4,
	FriendlyNeutral = 5,
	HostileNatural = 6,
	Enemy = 7,
	Enemy2 = 8,
}
