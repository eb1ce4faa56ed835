/// <summary>
/// Kinds of character an entity can be; Nothing means none.
/// </summary>
public enum CharacterType
{
	Nothing,
	Villager,
	Warrior,
	Monster,
	BountyHunter,
}
