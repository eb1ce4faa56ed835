/// <summary>
/// The versions of the last destinations applied from the network, so older ones are dropped.
/// </summary>
public class NetworkCharacterComponent : EntityComponentBase
{
	public int LastSyncedDestinationVersion { get; set; }
	public int LastSyncedManualDestinationVersion { get; set; }

	public override void Initialize()
	{
		LastSyncedDestinationVersion = 0;
		LastSyncedManualDestinationVersion = 0;
	}
}
