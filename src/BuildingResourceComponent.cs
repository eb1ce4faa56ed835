/// <summary>
/// Tracks a building's resource role: either a resource site with a finite stock that one worker
/// villager draws from, or a storage building. A site hands out ResourceCollectionAmount for each
/// unit collected. It links and unlinks its worker through the worker's CharacterResourceComponent,
/// and it requests a new worker while it has none. It dies once its stock is empty and its worker
/// deposits.
/// </summary>
public class BuildingResourceComponent : EntityComponentBase {
    public ResourceType ResourceType { get; private set; }
    public bool IsStorage { get; private set; }
    public Entity Worker { get; private set; }

    public int ResourceMaxAmount { get; private set; }
    public int ResourceCurrentAmount { get; private set; }
    public int ResourceCollectionAmount;

    /// <summary>
    /// Because the timer starts at 0, a site with no live worker requests one on its first update
    /// and then every 2 seconds.
    /// </summary>
    private const float WORKER_RESPAWN_DELAY = 2f;
    private float workerRespawnTimer = 0f;

    public BuildingResourceComponent () {
        ResourceType = ResourceType.Nothing;
    }

    public override void Initialize () {
        base.Initialize ();

        Worker = null;
        // Refills the stock to the amount last given to SetResourceAmount.
        ResourceCurrentAmount = ResourceMaxAmount;
    }

    public override void RegisterEvents () {
        base.RegisterEvents ();

        ObserveEvent (EventId.ResourceDeposited);
        ObserveEvent (EventId.EntityDied);
    }

    public override void OnEvent (EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.ResourceDeposited:
                if ((args.Entity != null) && (args.Entity == Worker)) {
                    // The site dies only after its worker deposits with the stock at 0, not at the
                    // moment the last unit is collected.
                    if (ResourceCurrentAmount <= 0) {
                        Entity.Get<HealthComponent>(ComponentType.HealthComponent).Die(false, false);
                    }
                }
                break;
            case EventId.EntityDied:
                if ((args.Entity != null) && (args.Entity == Worker)) {
                    Worker = null;
                }
                break;
            default:
                break;
        }
    }

    public void SetResourceType (ResourceType type, bool isStorage) {
        ResourceType = type;
        IsStorage = isStorage;
    }

    public void SetResourceAmount(int resourceAmount, int collectionAmount) {
        ResourceMaxAmount = resourceAmount;
        ResourceCurrentAmount = ResourceMaxAmount;
        ResourceCollectionAmount = collectionAmount;
    }

    public int CollectResource() {
        // Each call removes one unit of stock, whatever ResourceCollectionAmount is. Example: with
        // a max of 10, going from 6 to 5 moves the share from 0.6 to 0.5 and sends
        // ResourceCollectedHalfCapacity exactly once. An empty stock returns 0. A max of 0 leaves
        // the current amount at 0, so the division is never reached.
        if (ResourceCurrentAmount > 0) {
            float prevPercent = (float)ResourceCurrentAmount / (float)ResourceMaxAmount;
            ResourceCurrentAmount--;
            float newPercent = (float)ResourceCurrentAmount / (float)ResourceMaxAmount;
            if (prevPercent > .5f && newPercent <= .5f) {
                Context.Me.EventManager.SendEvent (EventId.ResourceCollectedHalfCapacity, Entity);
            }
            return ResourceCollectionAmount;
        }

        return 0;
    }

    public bool IsResourceSiteBuilding() {
        return ResourceType != ResourceType.Nothing && !IsStorage;
    }

    public void SetWorker (Entity worker) {
        // HasWorker counts only a live worker whose site is still this building, so a worker that
        // has already moved elsewhere is not idled here.
        if (HasWorker ()) { // clean up previous worker
            EntityUtils.SetVillagerIdle (Worker);
            Worker = null;
        }

        if (worker != null) {
            // let the worker know
            CharacterResourceComponent charResourceComp = worker.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
            charResourceComp.SetResourceType (ResourceType);
            charResourceComp.SetResourceSiteEntity (Entity);
        }

        // A null worker simply clears the link.
        Worker = worker;
    }

    public bool HasWorker() {
        return EntityUtils.IsValidAndAlive (Worker) &&
        Worker.Has<CharacterResourceComponent> (ComponentType.CharacterResourceComponent) &&
        (Worker.Get<CharacterResourceComponent> (ComponentType.CharacterResourceComponent).ResourceSiteEntity == Entity);
    }

    public override void DoUpdate (float dt) {
        base.DoUpdate (dt);
        
        // Storage buildings and buildings with no resource type never request workers.
        if (!EntityUtils.IsValidAndAlive (Worker) && IsResourceSiteBuilding()) {
            workerRespawnTimer -= dt;
            if (workerRespawnTimer <= 0) {
                workerRespawnTimer = WORKER_RESPAWN_DELAY;
                Context.Me.EventManager.SendEvent (EventId.WorkerVillagerNeeded, Entity);
            }
        }
    }
}
