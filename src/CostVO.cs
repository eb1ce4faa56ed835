/// <summary>
/// A price in food, wood and gold (stone).
/// </summary>
public class CostVO : BaseVO
{
	public int Food { get; set; }
	public int Wood { get; set; }
	public int Gold { get; set; }
}
