/// <summary>
/// Game event carrying a new stance type and the entity it applies to.
/// </summary>
public class StanceChangeEvent : GameEvent
{
	public StanceChangeEvent()
	{
	}

	public StanceType StanceType { get; private set; }

	public void SetParams(StanceType stanceType, Entity entity)
	{
		this.StanceType = stanceType;
		this.Entity = entity;
	}
}
