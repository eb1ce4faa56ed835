using System.Collections.Generic;

/// <summary>
/// The items a player has collected, stacked up to each item's MaxStack.
/// </summary>
public class ItemCollectibleManager : ManagerBase, ISaveable
{
	private readonly Dictionary<string, CollectibleItem> items = new Dictionary<string, CollectibleItem>();

	public TeamID TeamId { get; private set; }

	private Entity Hero
	{
		get { return Context.Me.PlayerContextManager.GetPlayer(TeamId).PlayerManager.Player; }
	}

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
	}

	/// <summary>
	/// A full stack takes no more.
	/// </summary>
	public void CollectItem(string itemEntityTypeId, ItemVO vo)
	{
		CollectibleItem item;
		if (!items.TryGetValue(vo.Id, out item))
		{
			item = new CollectibleItem(vo);
			items.Add(vo.Id, item);
		}

		if (item.Num < vo.MaxStack)
		{
			item.Num++;
			ApplyHeldItemBuffs();
			Context.Me.EventManager.SendEvent(EventId.CollectibleItemCollected, item);
		}
	}

	/// <summary>
	/// Uses or drops one of the item; the last one frees its slot. A used one heals the hero by its
	/// buff.
	/// </summary>
	public void ConsumeDiscardItem(ItemVO vo, bool consume)
	{
		CollectibleItem item;
		if (!items.TryGetValue(vo.Id, out item) || item.Num <= 0)
		{
			return;
		}

		item.Num--;
		if (item.Num == 0)
		{
			items.Remove(vo.Id);
		}
		if (consume && EntityUtils.IsValid(Hero))
		{
			Hero.Get<HealthComponent>(ComponentType.HealthComponent).Heal(vo.BuffValue);
		}
		ApplyHeldItemBuffs();
		Context.Me.EventManager.SendEvent(EventId.CollectibleItemConsumedDiscarded, item);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.PlayerEntitySet);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.PlayerEntitySet && args.Entity != null && args.Entity.TeamId == TeamId)
		{
			ApplyHeldItemBuffs();
		}
	}

	/// <summary>
	/// Each held item that is not used up raises the hero's stat by its buff for every one held.
	/// </summary>
	private void ApplyHeldItemBuffs()
	{
		Entity hero = Hero;
		if (!EntityUtils.IsValid(hero))
		{
			return;
		}
		float attack = 0;
		float defense = 0;
		foreach (CollectibleItem item in items.Values)
		{
			if (!item.Vo.IsConsumable)
			{
				attack += item.Vo.Stat == "Attack" ? item.Vo.BuffValue * item.Num : 0;
				defense += item.Vo.Stat == "Defense" ? item.Vo.BuffValue * item.Num : 0;
			}
		}
		hero.Get<WeaponComponent>(ComponentType.WeaponComponent).AttackPowerBuff = attack;
		hero.Get<HealthComponent>(ComponentType.HealthComponent).DefenseBuff = defense;
	}

	public override void Destroy()
	{
		items.Clear();
		base.Destroy();
	}

	public void Load(ES2Reader reader)
	{
		items.Clear();
		int count = reader.Read<int>();
		for (int i = 0; i < count; i++)
		{
			ItemVO vo = BaseVO.GetVO<ItemVO>(reader.Read<string>());
			CollectibleItem item = new CollectibleItem(vo);
			item.Num = reader.Read<int>();
			items.Add(vo.Id, item);
			Context.Me.EventManager.SendEvent(EventId.CollectibleItemCollected, item);
		}
		ApplyHeldItemBuffs();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>(items.Count);
		foreach (CollectibleItem item in items.Values)
		{
			writer.Write<string>(item.ItemId);
			writer.Write<int>(item.Num);
		}
	}
}
