/// <summary>
/// Stone is shown as gold.
/// </summary>
public enum ResourceType
{
	Nothing,
	Food,
	Wood,
	Stone,
}
