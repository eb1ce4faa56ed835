/// <summary>
/// Spawns warriors
/// </summary>
public class BuildingBarracksComponent : EntityComponentBase {
    /// <summary>
    /// Counts seconds from 0 and resets after each request.
    /// </summary>
    private float warriorRespawnTimer;
	private float WARRIOR_RESPAWN_DELAY = 30;

    public BuildingBarracksComponent() {

    }

    public override void Initialize () {
        base.Initialize ();
    }

    public override void DoUpdate (float dt) {
        base.DoUpdate (dt);

        if (warriorRespawnTimer < WARRIOR_RESPAWN_DELAY) {
            warriorRespawnTimer += dt;
            if (warriorRespawnTimer >= WARRIOR_RESPAWN_DELAY) {
                warriorRespawnTimer = 0;

                // Sent once every 30 seconds of updates.
                Context.Me.EventManager.SendEvent (EventId.WarriorNeeded, Entity);
            }
        }
    }
}
