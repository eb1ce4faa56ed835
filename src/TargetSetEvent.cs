/// <summary>
/// Game event pairing an entity with the target it was given.
/// </summary>
public class TargetSetEvent : GameEvent
{
	public TargetSetEvent()
	{
	}

	public Entity Target { get; private set; }

	public void SetParams(Entity entity, Entity target)
	{
		this.Entity = entity;
		this.Target = target;
	}
}
