/// <summary>
/// An entity that lives a set time, then dies.
/// </summary>
public class LifeSpanComponent : EntityComponentBase
{
	private float secondsLeft;

	/// <summary>
	/// Zero or less: no limit.
	/// </summary>
	public void Setup(float lifeSpanSecs)
	{
		secondsLeft = lifeSpanSecs;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.EntityDied);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.EntityDied && IsSameEntity(args))
		{
			secondsLeft = 0;
		}
	}

	public override void DoUpdate(float dt)
	{
		if (secondsLeft <= 0)
		{
			return;
		}

		secondsLeft -= dt;
		if (secondsLeft <= 0)
		{
			secondsLeft = 0;
			HealthComponent health = Entity.Get<HealthComponent>(ComponentType.HealthComponent);
			if (health != null)
			{
				health.Die(false, false);
			}
			else
			{
				Entity.Deactivate(false);
			}
		}
	}
}
