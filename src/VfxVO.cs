/// <summary>
/// A visual effect; a negative Duration never expires.
/// </summary>
public class VfxVO : BaseVO
{
	public string Prefab { get; set; }
	public float Duration { get; set; }
}
