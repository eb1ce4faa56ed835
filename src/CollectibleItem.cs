/// <summary>
/// One kind of item the player holds, and how many.
/// </summary>
public class CollectibleItem
{
	public CollectibleItem(ItemVO vo)
	{
		Vo = vo;
	}

	public string ItemId
	{
		get { return Vo.Id; }
	}

	public int Num { get; set; }

	public ItemVO Vo { get; private set; }
}
