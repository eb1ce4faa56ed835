/// <summary>
/// Lets a unit change teams in three ways: captured when about to die, hired by the local player,
/// or moved by a trigger zone that matches its character type. Each path restores health, switches
/// the team and sets IsCaptured, which then blocks any later capture or hire. The component also
/// reports, through HireableTargetChanged, whether the target picked by the selected entity can be
/// hired.
/// </summary>
public class CapturableComponent : EntityComponentBase {
    public const float WANDER_DISTANCE = 25f;

    public bool IsCaptured { get; private set; }
    
    public CapturableComponent () {
        
    }

    public override void RegisterEvents () {
        ObserveEvent (EventId.EntityAboutToDie);
        ObserveEvent (EventId.TriggerZoneActionPerformed);
        ObserveEvent (EventId.EntityTargetSet);
        ObserveEvent (EventId.SelectedEntitySet);
        ObserveEvent (EventId.EntityHireRequested);
    }

    public override void Initialize () {
        IsCaptured = false;
    }

    public override void OnEvent (EventId eventid, GameEvent args) {
        switch (eventid) {
            case EventId.EntityAboutToDie:
                // Only a capturable unit that has not been captured before switches to its
                // attacker's team. The args here must be a DamageReceivedEvent.
                if (!IsCaptured && (args.Entity != null) && (args.Entity == Entity) && Entity.Get<EntityComponent>(ComponentType.EntityComponent).VO.IsCapturable) {
                    DamageReceivedEvent damageEvt = args as DamageReceivedEvent;
                    TeamID teamId = damageEvt.Attacker.TeamId;
                    // A FriendlyNeutral attacker captures the unit for the local player's team
                    // instead.
                    if (teamId == TeamID.FriendlyNeutral) {
                        teamId = Context.Me.PlayerContextManager.LocalPlayerTeamId;
                    }
                    CaptureEntity (teamId, false);
                    Context.Me.EventManager.SendEvent (EventId.EntityCaptured, Entity);
                }
                break;
            case EventId.TriggerZoneActionPerformed:
                HandleTriggerZoneAction (args.StringValue);
                break;
            case EventId.EntityTargetSet:
                TargetSetEvent targetEvt = args as TargetSetEvent;
                // Only a target that the currently selected entity sets on this entity updates the
                // hire prompt.
                if (!IsCaptured && targetEvt.Target != null && targetEvt.Target == Entity && targetEvt.Entity == Context.Me.SelectionManager.SelectedEntity) {
                    CheckIfTargetCanBeHired ();
                }
                break;
            case EventId.SelectedEntitySet:
                // Any selection change clears the hireable target.
                Context.Me.EventManager.SendEvent (EventId.HireableTargetChanged, null, null);
                break;
            case EventId.EntityHireRequested:
                if (!IsCaptured && (args.Entity != null) && (args.Entity == Entity)) {
                    EntityComponent entityComponent = Entity.Get<EntityComponent>(ComponentType.EntityComponent);
                    string costId = entityComponent.VO.HireCostId;
                    // the cost id may be empty
                    if (entityComponent.VO.IsHireable &&
                        Context.Me.PlayerContextManager.GetPlayer(Context.Me.PlayerContextManager.LocalPlayerTeamId).ResourceManager.IsCostAffordable(costId)) {

                        CaptureEntity (Context.Me.PlayerContextManager.LocalPlayerTeamId, true);
                        Context.Me.EventManager.SendEvent (EventId.EntityHired, Entity);
                        Context.Me.PlayerContextManager.GetPlayer(Context.Me.PlayerContextManager.LocalPlayerTeamId).ResourceManager.TryConsumingCost(costId, Entity);
                    }
                }
                break;
            default:
                break;
        }
    }
    
    private void CaptureEntity (TeamID teamId, bool isHired) {
        IsCaptured = true;
        // Current and maximum health become MaxHealth times the debug multiplier, and vision range
        // becomes the data record's TargetVisionRange times its own multiplier, before the team
        // switch.
        Entity.Get<HealthComponent>(ComponentType.HealthComponent).SetAllHealth (Entity.Get<HealthComponent> (ComponentType.HealthComponent).MaxHealth * DebugEngine.Instance.capturedHealthStatMultiplier);

        WeaponComponent weaponComp = Entity.Get<WeaponComponent>(ComponentType.WeaponComponent);

        TargetComponent targetComp = Entity.Get<TargetComponent>(ComponentType.TargetComponent);
        if (targetComp != null) {
            targetComp.VisionRange = Entity.Get<EntityComponent>(ComponentType.EntityComponent).VO.TargetVisionRange * DebugEngine.Instance.capturedVisionRangeMultiplier;
        }

        Utils.SwitchToTeam (teamId, Entity);
    }

    private void CheckIfTargetCanBeHired () {
        bool canBeHired = false;
        EntityComponent comp = Entity.Get<EntityComponent>(ComponentType.EntityComponent);
        // A missing EntityComponent counts as not hireable and sends null as the target.
        if (comp != null && comp.VO.IsHireable) {
            canBeHired = true;
        }
        Context.Me.EventManager.SendEvent (EventId.HireableTargetChanged, canBeHired ? Entity : null);
    }

    private void HandleTriggerZoneAction (string triggerZoneId) {
        if (string.IsNullOrEmpty (triggerZoneId))
            return;
        
        int curCount = 0;
        CharacterType type = CharacterType.Nothing;
        EventId eventId = EventId.Nothing;
        // Each known zone id maps to the character type it captures and to the event sent
        // afterwards.
        switch(triggerZoneId) {
            case "monster":
                type = CharacterType.Monster;
                eventId = EventId.EntityCaptured;
                break;
            case "bountyHunter":
                type = CharacterType.BountyHunter;
                eventId = EventId.BountyHunterHired;
                break;
            default:
                // Other zones capture nothing.
                return;
        }

        if (IsCaptured)
            return;

        // Only the kind of unit the zone is for changes sides.
        CharacterComponent character = Entity.Get<CharacterComponent>(ComponentType.CharacterComponent);
        if (character == null || character.CharacterType != type)
            return;

        // full health on hire
        Entity.Get<HealthComponent>(ComponentType.HealthComponent).SetCurHealth (Entity.Get<HealthComponent>(ComponentType.HealthComponent).MaxHealth);
        Utils.SwitchToTeam (Context.Me.PlayerContextManager.LocalPlayerTeamId, Entity);
        // Unlike CaptureEntity, this path restores only current health and leaves vision range
        // unchanged.
        IsCaptured = true;
        Context.Me.EventManager.SendEvent (eventId, Entity);
    }
}
