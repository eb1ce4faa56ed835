/// <summary>
/// One research kept by a ResearchComponent.
/// </summary>
public class ResearchObject
{
}
