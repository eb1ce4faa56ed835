/*
 * Tracks what a villager is working on: the resource type, the site it gathers from, the storage
 * building it carries loads to, and how much it holds. Initialize finds tool and item models under
 * the right hand. Events and animation clip events then show and hide those models as gathering
 * starts, a load is picked up and a load is put down. Putting a load down creates a resource item
 * in the world, and DepositResource hands the carried amount to the team through a
 * ResourceReceivedFromEntity event.
 */
using UnityEngine;

public class CharacterResourceComponent : EntityComponentBase {
    public ResourceType ResourceType { get; private set; }
    public int ResourceAmount { get; private set; }
    public Entity ResourceSiteEntity { get; private set; }
    public Entity ResourceStorageSiteEntity { get; private set; }

    /// <summary>
    /// Child object names searched under Hand_R. Any that are not found stay null and are skipped
    /// whenever models are shown or hidden.
    /// </summary>
    private const string VILLAGER_AXE = "Axe";
    private const string VILLAGER_PICKAXE = "PickAxe";
    private const string VILLAGER_RAKE = "Rake";

    private const string ITEM_FOOD = "Item_Food";
    private const string ITEM_WOOD = "Item_Wood";
    private const string ITEM_STONE = "Item_Stone";

    /// <summary>
    /// Compared with the string carried by VillagerAnimationEventReceived.
    /// </summary>
    private const string ANIMATION_EVENT_CARRY = "Villager|Carry";
    private const string ANIMATION_EVENT_PUTDOWN = "Villager|Putdown";
    private const string ANIMATION_EVENT_CHOP = "Villager|Chop";
    private const string ANIMATION_EVENT_RAKE = "Villager|Rake";

    private GameObject toolAxeGO, toolPickAxeGO, toolRakeGO;
    private GameObject itemFoodGO, itemWoodGO, itemStoneGO;

    public CharacterResourceComponent() {
    }

    public override void Initialize() {
        // BecomeIdle runs before the models are looked up, so on first use its hide calls meet
        // null fields and only send VillagerHidToolsAndItems.
        BecomeIdle();

        if (Entity.GO != null) {
            var handR = Utils.FindGameObject(Entity.GO, "Hand_R");
            toolAxeGO = Utils.FindGameObject(handR, VILLAGER_AXE);
            toolPickAxeGO = Utils.FindGameObject(handR, VILLAGER_PICKAXE);
            toolRakeGO = Utils.FindGameObject(handR, VILLAGER_RAKE);
            itemFoodGO = Utils.FindGameObject(handR, ITEM_FOOD);
            itemWoodGO = Utils.FindGameObject(handR, ITEM_WOOD);
            itemStoneGO = Utils.FindGameObject(handR, ITEM_STONE);

            HideTools();
            HideResourceItems();
        }
    }

    private void HideResourceItems() {
        if (itemFoodGO != null)
            itemFoodGO.SetActive(false);
        if (itemWoodGO != null)
            itemWoodGO.SetActive(false);
        if (itemStoneGO != null)
            itemStoneGO.SetActive(false);
    }

    private void HideTools() {
        if (toolAxeGO != null)
            toolAxeGO.SetActive(false);
        if (toolPickAxeGO != null)
            toolPickAxeGO.SetActive(false);
        if (toolRakeGO != null)
            toolRakeGO.SetActive(false);
    }

    private void ShowResourceItem(bool show) {
        // Without its item model the villager puts the item down where it stands.
        Vector3 pos = Entity.Position;
        Quaternion rot = Quaternion.identity;
        // Each resource type toggles its own item model. When that model exists, its pose becomes
        // the drop point.
        switch (ResourceType) {
            case ResourceType.Food: {
                if (itemFoodGO != null) {
                    itemFoodGO.SetActive(show);
                    pos = itemFoodGO.transform.position;
                    rot = itemFoodGO.transform.rotation;
                }
                break;
            }
            case ResourceType.Wood: {
                if (itemWoodGO != null) {
                    itemWoodGO.SetActive(show);
                    pos = itemWoodGO.transform.position;
                    rot = itemWoodGO.transform.rotation;
                }
                break;
            }
            case ResourceType.Stone: {
                if (itemStoneGO != null) {
                    itemStoneGO.SetActive(show);
                    pos = itemStoneGO.transform.position;
                    rot = itemStoneGO.transform.rotation;
                }
                break;
            }
            default:
                break;
        }

        // Hiding the carried item means putting it down, so the team's ResourceManager creates an
        // item of this type at that pose.
        if (!show) {
            Context.Me.PlayerContextManager.GetPlayer(Entity.TeamId).ResourceManager.CreateItem(pos, rot, ResourceType);
        }
    }

    private void ShowTool(bool show) {
        // Food uses the rake, wood the axe and stone the pickaxe.
        switch (ResourceType) {
            case ResourceType.Food: {
                if (toolRakeGO != null) {
                    toolRakeGO.SetActive(show);
                }
                break;
            }
            case ResourceType.Wood: {
                if (toolAxeGO != null) {
                    toolAxeGO.SetActive(show);
                }
                break;
            }
            case ResourceType.Stone: {
                if (toolPickAxeGO != null) {
                    toolPickAxeGO.SetActive(show);
                }
                break;
            }
            default:
            break;
        }
    }


    public override void RegisterEvents() {
        base.RegisterEvents();

        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.ResourceCollectionStarted);
        ObserveEvent(EventId.ResourceCollectionAboutToCarryItem);
        ObserveEvent(EventId.VillagerAnimationEventReceived);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.ResourceCollectionStarted:
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    // Tools appear when collection starts and are hidden again just before the
                    // villager carries its load.
                    ShowTool(true);
                }
                break;
            case EventId.ResourceCollectionAboutToCarryItem:
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    ShowTool(false);
                }
                break;
            case EventId.EntityInitialized: {
                var entity = args.Entity;
                // This runs for any entity's initialization. If both links are alive and the new
                // entity can store this resource type and is nearer the site than the current
                // storage, the storage link is cleared. Example: with storage 20 units from the
                // site and a new building 12 units away, 12 is less than 20, so the link is
                // cleared.
                if (EntityUtils.IsValidAndAlive(ResourceStorageSiteEntity) && 
                    EntityUtils.IsValidAndAlive(ResourceSiteEntity) &&
                    EntityUtils.CanStoreResourceOfType(entity, ResourceType) && 
                    Vector3.Distance(entity.Position, ResourceSiteEntity.Position) <
                    Vector3.Distance(ResourceStorageSiteEntity.Position, ResourceSiteEntity.Position)) {

                    SetResourceStorageSiteEntity(null);
                }
                break;
            }
            case EventId.EntityDied: {
                var entity = args.Entity;

                // Losing the storage building clears only that link, while losing the gathering
                // site resets the villager to idle.
                if (entity == ResourceStorageSiteEntity) {
                    SetResourceStorageSiteEntity(null);
                } else if (entity == ResourceSiteEntity) {
                    BecomeIdle();
                }
                break;
            }
            case EventId.VillagerAnimationEventReceived:
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    // Carry shows the item model. Putdown hides it, which creates the dropped
                    // item, and plays a drop sound. Chop plays the wood sound for wood and the
                    // stone sound for any other type.
                    if (args.StringValue == ANIMATION_EVENT_CARRY) {
                        ShowResourceItem(true);
                    } else if (args.StringValue == ANIMATION_EVENT_PUTDOWN) {
                        ShowResourceItem(false);
                        Context.Me.EventManager.SendEvent(EventId.PlaySFX, Entity, "VillagerDrop");
                    } else if (args.StringValue == ANIMATION_EVENT_CHOP) {
                        string chopSound = ResourceType == ResourceType.Wood ? "VillagerWood" : "VillagerStone";
                        Context.Me.EventManager.SendEvent(EventId.PlaySFX, Entity, chopSound);
                    } else if (args.StringValue == ANIMATION_EVENT_RAKE) {
						string rakeSound = "VillagerRake";
						Context.Me.EventManager.SendEvent(EventId.PlaySFX, Entity, rakeSound);
                    }
                }
                break;
            default:
                break;
        }
    }

    public void BecomeIdle() {
        // Hiding the models also sends VillagerHidToolsAndItems. After that, both sites, the type
        // and the carried amount are cleared; IsIdle then reports true because ResourceType is
        // Nothing.
        HideToolsAndItems();
        SetResourceSiteEntity(null);
        SetResourceStorageSiteEntity(null);
        SetResourceType(ResourceType.Nothing);
        SetResourceAmount(0);
    }

    public void HideToolsAndItems() {
        HideTools();
        HideResourceItems();
        // AnimationComponent answers this event with a Reset trigger when the villager is visible
        // and standing still.
        Context.Me.EventManager.SendEvent(EventId.VillagerHidToolsAndItems, Entity);
    }

    public bool IsIdle() {
        return ResourceType == ResourceType.Nothing;
    }

    public void SetResourceType(ResourceType type) {
        ResourceType = type;
    }

    public void SetResourceSiteEntity(Entity entity) {
        ResourceSiteEntity = entity;
    }

    public void SetResourceStorageSiteEntity(Entity entity) {
        ResourceStorageSiteEntity = entity;
    }

    public void SetResourceAmount(int amount) {
        ResourceAmount = amount;
    }

    public void DepositResource() {
        if (ResourceAmount > 0) {
            // The ResourceEvent from CookieManager is filled with this villager, its type, its
            // amount and its team before being sent.
            ResourceEvent resourceEvt = Context.Me.CookieManager.ResourceEvent;
            resourceEvt.SetParams(Entity, ResourceType, ResourceAmount, Entity.TeamId);
            Context.Me.EventManager.SendEvent(EventId.ResourceReceivedFromEntity, resourceEvt);

            // Cleared only after sending. When nothing is carried, nothing is sent.
            ResourceAmount = 0;
        }
    }

    public override void DoUpdate (float dt) {
    }

    public bool HasResourceInHand() {
        return ResourceAmount > 0;
    }
}
