/*
 * Flips the debug top-down follow-player flag each time the matching UI click event arrives.
 */
using UnityEngine;

public class DebugManager : ManagerBase
{
    public DebugManager()
    {
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIDebugFollowPlayerClicked);
        ObserveEvent(EventId.UIDebugAutoSpawnMinionsClicked);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.UIDebugFollowPlayerClicked:
                {
                    // The flag lives on the shared DebugEngine, so two clicks restore the previous
                    // state.
                    DebugEngine.Instance.followPlayerTopDownView = !DebugEngine.Instance.followPlayerTopDownView;
                    break;
                }
        }
    }
}
