/// <summary>
/// Resource event with an amount and a team. Its ResourceType hides the base property, so reading
/// through a GameEvent reference returns the base slot instead.
/// </summary>
public class ResourceEvent : GameEvent
{
	public ResourceEvent()
	{
	}

	public ResourceType ResourceType { get; private set; }

	public int ResourceAmount { get; private set; }

	public TeamID TeamId { get; private set; }

	public void SetParams(Entity entity, ResourceType resourceType, int amount, TeamID teamId)
	{
		this.Entity = entity;
		this.ResourceType = resourceType;
		this.ResourceAmount = amount;
		this.TeamId = teamId;
	}
}
