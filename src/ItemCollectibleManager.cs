using System.Collections.Generic;

/// <summary>
/// The items a player has collected, stacked up to each item's MaxStack.
/// </summary>
public class ItemCollectibleManager : ManagerBase, ISaveable
{
	private readonly Dictionary<string, CollectibleItem> items = new Dictionary<string, CollectibleItem>();

	public TeamID TeamId { get; private set; }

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
			Context.Me.EventManager.SendEvent(EventId.CollectibleItemCollected, (object)item);
		}
	}

	/// <summary>
	/// Uses or drops one of the item; the last one frees its slot.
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
		Context.Me.EventManager.SendEvent(EventId.CollectibleItemConsumedDiscarded, (object)item);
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
			Context.Me.EventManager.SendEvent(EventId.CollectibleItemCollected, (object)item);
		}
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
