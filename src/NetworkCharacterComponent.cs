using UnityEngine;

/// <summary>
/// Keeps a unit in step between the two players: each destination sent or applied carries a
/// version, so older ones arriving late are dropped.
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

	/// <summary>
	/// Manual orders are sent reliably; the unit's own moves may be lost for a newer one.
	/// </summary>
	public void SendDestination(Vector3 destination, bool isManual)
	{
		int version = isManual ? ++LastSyncedManualDestinationVersion : ++LastSyncedDestinationVersion;
		NetworkEvents networkEvent = isManual ? NetworkEvents.UpdateEntityManualDestination : NetworkEvents.UpdateEntityDestination;
		MultiplayerEventManager.SendNetworkEvent(networkEvent, new object[] { Entity.EntityNumber, destination, version }, isManual);
	}
}
