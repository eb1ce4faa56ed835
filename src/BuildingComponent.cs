/// <summary>
/// Holds a building's type, data record, targetable flag, grid cell and level. When hit point
/// research completes, it raises the health of the local player's buildings.
/// </summary>
public class BuildingComponent : EntityComponentBase {
    public BuildingType BuildingType { get; private set; }
    public EntityVO DataVO { get; set; }
    public bool IsTargetable { get; set; }

    public int Row { get; private set; }
    public int Col { get; private set; }
    public int LevelNumber { get; private set; }

    public const int MAX_LEVEL = 2;
    
    public BuildingComponent() {
        // int.MaxValue in both Row and Col marks a building never placed on the grid, which is the
        // case IsNonGridBuilding tests for.
        Row = int.MaxValue;
        Col = int.MaxValue;
        LevelNumber = 0;
    }

    public override void Initialize () {
        base.Initialize ();
        LevelNumber = 0;
    }

    public void SetLevelNumber(int levelNumber) {
        LevelNumber = levelNumber;
    }

    public void SetBuildingType (BuildingType buildingType) {
        BuildingType = buildingType;
    }

    public override void RegisterEvents () {
        ObserveEvent (EventId.ResearchBuildingHitPointsCompleted);
    }

    public override void OnEvent (EventId eventId, GameEvent args) {
        switch(eventId) {
            case EventId.ResearchBuildingHitPointsCompleted:
                if (EntityUtils.IsValid (Entity) && Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId) {
                    HealthComponent healthComp = Entity.Get<HealthComponent>(ComponentType.HealthComponent);
                    // Health becomes the data record's base Health plus the global research bonus
                    // for this entity. For example, 500 plus a bonus of 100 gives 600.
                    healthComp.SetAllHealth(Entity.Get<BuildingComponent>(ComponentType.BuildingComponent).DataVO.Health + Context.Me.ResearchManager.GetGlobalResearchValue (ResearchType.IncreaseBuildingHitPoints, Entity));
				}
                break;
            default:
                break;
        }
    }

    public void SetGridPosition (int row, int col) {
        Row = row;
        Col = col;
    }

    public bool IsNonGridBuilding () {
        return Row == int.MaxValue && Col == int.MaxValue;
    }
}
