/// <summary>
/// A research at the statue. ResearchType names a ResearchType exactly; Title and Description
/// are string keys.
/// </summary>
public class ResearchVO : BaseVO
{
	public string ResearchType { get; set; }
	public float Duration { get; set; }
	public string Title { get; set; }
	public string Description { get; set; }
	public string CostId { get; set; }
	public float Value { get; set; }
}
