/*
 * Holds a character's uid, data record, spawn point, character type and profession. The two types
 * change only through their setters, and the profession starts as Nothing.
 */
using UnityEngine;

public class CharacterComponent : EntityComponentBase {
    public string CharacterUid { get; set; }
    public EntityVO CharacterRow { get; set; }
    public Vector3 SpawnPoint { get; set; }
    /// <summary>
    /// Trigger zones compare this value to decide which unit they capture.
    /// </summary>
    public CharacterType CharacterType { get; private set; }
    public ProfessionType ProfessionType { get; private set; }

    public CharacterComponent () {
        ProfessionType = ProfessionType.Nothing;
    }

    public void SetCharacterType (CharacterType type) {
        CharacterType= type;
    }

    public void SetProfessionType (ProfessionType type) {
        ProfessionType = type;
    }

    public override void RegisterEvents() {
        ObserveEvent (EventId.EntityInitialized);
        ObserveEvent (EventId.EntityDied);
    }

    public override void OnEvent (EventId eventid, GameEvent args) {
        switch (eventid) {
            case EventId.EntityInitialized:
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    
                }
                break;
            case EventId.EntityDied:
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    
                }
                break;
            default:
                break;
        }
    }
}
