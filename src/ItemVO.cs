/// <summary>
/// A collectible item. Name and Description are string keys; Description takes the buff.
/// </summary>
public class ItemVO : BaseVO
{
	public string Prefab { get; set; }
	public string Sprite { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public bool IsConsumable { get; set; }
	public int MaxStack { get; set; }
	public float BuffValue { get; set; }
	/// <summary>
	/// What the item raises: "Health" when used, "Attack" or "Defense" while held.
	/// </summary>
	public string Stat { get; set; }
}
