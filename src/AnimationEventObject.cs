using UnityEngine;

/// <summary>
/// On a model: receives its animation clips' events and sends them on as game events for the
/// entity the model belongs to.
/// </summary>
public class AnimationEventObject : MonoBehaviour
{
	private Entity GetEntity()
	{
		EntityRef entityRef = transform.root.GetComponent<EntityRef>();
		return entityRef == null ? null : entityRef.Entity;
	}

	public void OnAttack()
	{
		Context.Me.EventManager.SendEvent(EventId.AnimationEventAttackReceived, GetEntity());
	}

	public void OnSpecialAttack()
	{
		Context.Me.EventManager.SendEvent(EventId.AnimationEventSpecialAttackReceived, GetEntity());
	}

	public void OnSFX(string sfxId)
	{
		Context.Me.EventManager.SendEvent(EventId.AnimationEventSFXReceived, GetEntity(), sfxId);
	}

	/// <summary>
	/// The event's string is the effect id and the locator, as "vfxId|locatorId".
	/// </summary>
	public void OnVFX(string vfxAndLocator)
	{
		string[] parts = vfxAndLocator.Split('|');
		AnimationVFXReceivedEvent vfxEvent = Context.Me.CookieManager.AnimationVFXReceivedEvent;
		vfxEvent.SetEntity(GetEntity());
		vfxEvent.VFXId = parts[0];
		vfxEvent.LocatorId = parts.Length > 1 ? parts[1] : null;
		Context.Me.EventManager.SendEvent(EventId.AnimationEventVFXReceived, vfxEvent);
	}

	/// <summary>
	/// "Villager|Carry", "Villager|Putdown", "Villager|Chop" or "Villager|Rake".
	/// </summary>
	public void OnVillagerEvent(string villagerEvent)
	{
		Context.Me.EventManager.SendEvent(EventId.VillagerAnimationEventReceived, GetEntity(), villagerEvent);
	}
}
