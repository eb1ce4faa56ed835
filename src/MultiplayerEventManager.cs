/// <summary>
/// Sends game events over Photon and dispatches received ones by event code. Sending is skipped
/// with a log in offline mode; otherwise every event goes to the other players only, with reliable
/// and unreliable traffic on separate sequence channels. OnEventHandler casts the byte code back to
/// NetworkEvents and unpacks each payload by position, forwarding to MultiplayerManager,
/// SpawnManager or MultiplayerLogicManager. Payload layouts are a positional contract: each index
/// and its boxed type must match what the sender placed there. Codes with no case are ignored.
/// </summary>
public static class MultiplayerEventManager
{
    /// <summary>
    /// One options object is shared and overwritten on every send rather than created per call.
    /// </summary>
    static RaiseEventOptions eventOptions = new RaiseEventOptions();

    public static void SendNetworkEvent(NetworkEvents networkEvent, object data, bool reliable)
    {
        if (!PhotonNetwork.offlineMode)
        {
            // Reliable events use sequence channel 0 and unreliable ones channel 1, so each kind
            // is ordered on its own channel.
            eventOptions.SequenceChannel = reliable ? (byte)0 : (byte)1;
            eventOptions.Receivers = ReceiverGroup.Others;
            // The enum is sent as a byte, so NetworkEvents values must fit in a byte to round-trip
            // through the cast in OnEventHandler.
            PhotonNetwork.RaiseEvent((byte)networkEvent, data, reliable, eventOptions);
        }
        else
        {
            UnityEngine.Debug.LogFormat("Offline Mode. NOT sending event: {0}, data: {1}, reliable: {2}", networkEvent, data, reliable);
        }
    }

    public static void OnEventHandler(byte eventCode, object data, int senderid)
    {
        NetworkEvents networkEvent = (NetworkEvents)eventCode;
        switch (networkEvent)
        {
            case NetworkEvents.MatchStart:
                {
                    // The payload is a bare int seed, stored before ClientStartMatch runs so the
                    // match starts with it available.
                    MultiplayerManager.Instance.randomSeed = (int)data;
                    UnityEngine.Debug.LogErrorFormat("Client received random seed: {0}", MultiplayerManager.Instance.randomSeed);
                    MultiplayerManager.Instance.ClientStartMatch();
                    break;
                }
            case NetworkEvents.MatchEnd:
                {
                    MultiplayerManager.Instance.ClientEndMatch();
                    break;
                }
            case NetworkEvents.SpawnEntityRequestedByClient:
                {
                    // Layout: team, unit name, position, squad index, character parameter; the
                    // parameter is passed on uncast.
                    object[] localData = (object[])data;
                    TeamID teamID = (TeamID)localData[0];
                    string unitRefName = (string)localData[1];
                    UnityEngine.Vector3 spawnPosition = (UnityEngine.Vector3)localData[2];
                    int squadIndex = (int)localData[3];

                    object characterParam = localData[4];
                    Context.Me.SpawnManager.SpawnCharacter(unitRefName, spawnPosition, teamID, squadIndex, characterParam);
                    break;
                }
            case NetworkEvents.UpdateEntityProperties:
                {
                    object[] localData = (object[])data;
                    int entityId = (int)localData[0];

                    // Layout: entity id, position flag, position array, target flag, target array.
                    // Both array slots are cast before their flags are checked, so each must hold
                    // an object[] or null.
                    bool positionChanged = (bool)localData[1];
                    object[] positionData = (object[])localData[2];

                    bool targetChanged = (bool)localData[3];
                    object[] targetData = (object[])localData[4];

                    if (positionChanged)
                    {
                        // Position array: manual flag, destination, frame id; the flag selects
                        // manual or ordinary destination.
                        bool manual = (bool)positionData[0];
                        UnityEngine.Vector3 destination = (UnityEngine.Vector3)positionData[1];
                        int frameID = (int)positionData[2];
                        if (manual)
                        {
                            Game.Scripts.Managers.MultiplayerLogicManager.SetManualDestination(entityId, destination, frameID);
                        }
                        else
                        {
                            Game.Scripts.Managers.MultiplayerLogicManager.SetDestination(entityId, destination, frameID);
                        }
                    }

                    if (targetChanged)
                    {
                        // Target array: target id, then frame id.
                        int targetID = (int)targetData[0];
                        int frameID = (int)targetData[1];
                        Game.Scripts.Managers.MultiplayerLogicManager.SetTargets(entityId, targetID, frameID);
                    }
                    break;
                }
            case NetworkEvents.UpdateEntityDestination:
                {
                    // Layout: entity id, destination, frame id, the same as for
                    // UpdateEntityManualDestination.
                    object[] localData = (object[])data;
                    int entityId = (int)localData[0];
                    UnityEngine.Vector3 destination = (UnityEngine.Vector3)localData[1];
                    int frameID = (int)localData[2];

                    Game.Scripts.Managers.MultiplayerLogicManager.SetDestination(entityId, destination, frameID);
                    break;
                }
            case NetworkEvents.UpdateEntityManualDestination:
                {
                    object[] localData = (object[])data;
                    int entityId = (int)localData[0];
                    UnityEngine.Vector3 destination = (UnityEngine.Vector3)localData[1];
                    int frameID = (int)localData[2];

                    Game.Scripts.Managers.MultiplayerLogicManager.SetManualDestination(entityId, destination, frameID);
                    break;
                }
            case NetworkEvents.ClientLevelLoadedSentByClient:
                {
                    MultiplayerManager.Instance.OnClientLevelLoaded();
                    break;
                }
            case NetworkEvents.SpawnCharacterEntity:
                {
                    // Like the client spawn request, but with the player input id at index 4,
                    // which moves the character parameter to index 5.
                    object[] localData = (object[])data;
                    TeamID teamID = (TeamID)localData[0];
                    string characterRefName = (string)localData[1];
                    UnityEngine.Vector3 spawnPosition = (UnityEngine.Vector3)localData[2];
                    int squadIndex = (int)localData[3];
                    int playerInputId = (int)localData[4];
                    object characterParam = localData[5];
                    Context.Me.SpawnManager.ClientSpawnCharacter(characterRefName, spawnPosition, teamID, squadIndex, playerInputId, characterParam);
                    break;
                }
            case NetworkEvents.SpawnBuildingEntity:
                {
                    object[] localData = (object[])data;
                    TeamID teamID = (TeamID)localData[0];
                    string buildingRefName = (string)localData[1];
                    UnityEngine.Vector3 spawnPosition = (UnityEngine.Vector3)localData[2];
                    int squadIndex = (int)localData[3];
                    // Unboxing requires the exact type, so the sender must box a float here, not a
                    // double.
                    float rotationY = (float)localData[4];
                    bool isBase = (bool)localData[5];
                    Context.Me.SpawnManager.ClientSpawnBuilding(buildingRefName, spawnPosition, rotationY, isBase, teamID, squadIndex);
                    break;
                }
            case NetworkEvents.KillEntity:
                {
                    // The payload is the entity id itself, not an array.
                    int entityId = (int)data;
                    Game.Scripts.Managers.MultiplayerLogicManager.KillEntity(entityId);
                    break;
                }
            case NetworkEvents.PerformTurn:
                {
                    object[] localData = (object[])data;
                    if (localData != null && localData.Length > 0)
                    {
                        UnityEngine.Debug.LogErrorFormat("PerformTurn Event: Count: {0}", (int)localData[0]);
                    }

                    // A null or empty payload is logged and the event stops here; otherwise index
                    // 0 holds the turn count.
                    if (localData == null || localData.Length <= 0)
                    {
                        UnityEngine.Debug.LogErrorFormat("Couldn't do PerformTurn Event: parameters == null: {0}", localData == null);
                        break;
                    }
                    int turnIndexCount = (int)localData[0];
                    break;
                }
        }
    }
}
