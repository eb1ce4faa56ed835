/// <summary>
/// Game event holding the damaged entity, its attacker and the amount, where IsHeal treats any zero
/// or negative amount as a heal.
/// </summary>
public class DamageReceivedEvent : GameEvent
{
    public DamageReceivedEvent()
    {
    }

	public float Damage { get; private set; }

	public Entity Attacker { get; private set; }

	public void SetParams(Entity entity, Entity attacker, float damage)
	{
		base.Entity = entity;
		this.Attacker = attacker;
		this.Damage = damage;
	}

	public bool IsHeal()
	{
		return this.Damage <= 0f;
	}
}
