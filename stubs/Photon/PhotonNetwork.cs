// Stand-in for Photon PUN (classic): offline by default; connecting joins a room on this machine in which
// no other player ever arrives, and raised events reach no one. A peer's events come only through the
// game's own handler, called as Photon would call OnEventCall.
using System;

public enum ReceiverGroup
{
	Others,
}

public class RaiseEventOptions
{
	public byte SequenceChannel { get; set; }
	public ReceiverGroup Receivers { get; set; }
}

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	public static bool offlineMode { get; set; } = true;
	public static bool inRoom { get; private set; }
	public static bool isMasterClient => offlineMode || inRoom;

	/// <summary>Players in the room: only this one.</summary>
	public static int playerCount => inRoom ? 1 : 0;

	public static EventCallback OnEventCall;

	/// <summary>Connects and joins a room of its own, as the master client.</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		offlineMode = false;
		inRoom = true;
		Console.WriteLine("Photon: connected, joined a room, waiting for a second player");
		return true;
	}

	public static void Disconnect()
	{
		inRoom = false;
		offlineMode = true;
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		return inRoom;
	}
}
