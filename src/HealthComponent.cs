using UnityEngine;

/// <summary>
/// Hit points. Damage and healing are reported as EntityDamaged; a blow that empties the health
/// is reported as EntityAboutToDie first, whose handlers may still save the entity, and only then
/// the entity dies.
/// </summary>
public class HealthComponent : EntityComponentBase
{
	private bool isDead;

	public float CurHealth { get; private set; }
	public float MaxHealth { get; private set; }

	/// <summary>
	/// Taken off every blow, but a blow always does at least 1.
	/// </summary>
	public float DefenseBuff { get; set; }

	public Entity LastAttacker { get; private set; }

	public override void Initialize()
	{
		isDead = false;
		LastAttacker = null;
		DefenseBuff = 0;
	}

	public void SetAllHealth(float health)
	{
		MaxHealth = health;
		CurHealth = health;
	}

	public void SetCurHealth(float health)
	{
		CurHealth = Mathf.Min(health, MaxHealth);
	}

	public void Heal(float amount)
	{
		if (isDead)
		{
			return;
		}
		CurHealth = Mathf.Min(CurHealth + amount, MaxHealth);
		SendDamageEvent(EventId.EntityDamaged, null, -amount);
	}

	public void TakeDamage(float damage, Entity attacker)
	{
		if (isDead)
		{
			return;
		}

		damage = Mathf.Max(damage - DefenseBuff, 1f);
		LastAttacker = attacker;
		CurHealth = Mathf.Max(CurHealth - damage, 0f);
		SendDamageEvent(EventId.EntityDamaged, attacker, damage);

		if (CurHealth <= 0)
		{
			SendDamageEvent(EventId.EntityAboutToDie, attacker, damage);
			// A capture on the killing blow refills the health.
			if (CurHealth <= 0)
			{
				Die(false, true);
			}
		}
	}

	/// <summary>
	/// A kill reported by the network: the entity dies without a blow.
	/// </summary>
	public void KillEntity(Entity attacker, bool fromNetwork)
	{
		LastAttacker = attacker;
		CurHealth = 0;
		Die(fromNetwork, attacker != null);
	}

	/// <summary>
	/// The entity dies and is deactivated. A kill made here is sent to the other players unless it
	/// came from them; a death that was no kill (a sold building, an emptied resource site) is not.
	/// </summary>
	public void Die(bool fromNetwork, bool isKill)
	{
		if (isDead)
		{
			return;
		}
		isDead = true;
		CurHealth = 0;

		if (isKill && !fromNetwork && Entity.EntityNumber >= 0)
		{
			MultiplayerEventManager.SendNetworkEvent(NetworkEvents.KillEntity, Entity.EntityNumber, true);
		}

		Context.Me.EventManager.SendEvent(EventId.EntityDied, Entity);
		Entity.Deactivate(false);
	}

	private void SendDamageEvent(EventId eventId, Entity attacker, float damage)
	{
		DamageReceivedEvent damageEvent = Context.Me.CookieManager.DamageReceivedEvent;
		damageEvent.SetParams(Entity, attacker, damage);
		Context.Me.EventManager.SendEvent(eventId, damageEvent);
	}
}
