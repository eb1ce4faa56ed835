/// <summary>
/// Game event that carries two strings, a VFX id and a locator id.
/// </summary>
public class AnimationVFXReceivedEvent : GameEvent
{
	public string VFXId { get; set; }

	public string LocatorId { get; set; }
}
