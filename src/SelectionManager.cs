/*
 * Tracks what the local player has selected and draws ground markers for it: one primary
 * character, one building site, a set of secondary units for group commands, and a marker for the
 * last tapped ground point. Game and UI events arrive through OnEvent and are routed to private
 * select and deselect helpers. Those helpers change the selection fields, tween the marker objects
 * with DOTween, and broadcast selection-change events. A secondary selection is kept as a list
 * plus a hash set in step, and is drawn by a growing pool of cloned selector objects. DoLateUpdate
 * moves every marker onto its entity, and pairs the i-th secondary entity with the i-th pooled
 * selector.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SelectionManager : ManagerBase
{
    public Entity SelectedEntity { private set; get; }
    public bool IsEntitySelected { private set; get; }
    public bool IsSecondarySelectionOn { private set; get; }
    /// <summary>
    /// Ordered secondary selection; index i is drawn by secondarySelectorGOList[i] in DoLateUpdate.
    /// </summary>
    public List<Entity> SecondarySelectedEntities { private set; get; }
    /// <summary>
    /// Mirrors SecondarySelectedEntities so AddSecondaryEntity can reject duplicates; the two
    /// collections are added to and cleared together.
    /// </summary>
    public HashSet<Entity> SecondarySelectedEntitiesHashSet { private set; get; }
    private GameObject SecondarySelectorPrefabGO { set; get; }
    /// <summary>
    /// Pool of cloned selector markers that only grows; after a deselect its members are hidden and
    /// reused, not destroyed.
    /// </summary>
    private List<GameObject> secondarySelectorGOList;

    /// <summary>
    /// Name of the child object looked up under a newly selected entity's GameObject to fill
    /// SelectedEntityCamPosGO.
    /// </summary>
    private const string CAM_POS_GO = "CamPos";
    public GameObject SelectedEntityCamPosGO { private set; get; }

    public Entity SelectedBuildingEntity { private set; get; }
    private GameObject SelectedSiteGO { set; get; }
    private GameObject SelectedCharacterGO { set; get; }
    private GameObject SelectedGroundPosGO { set; get; }

    /// <summary>
    /// Grow-pause-shrink tween on the ground-tap marker, kept so a new tap can end the previous
    /// one.
    /// </summary>
    Sequence selectedGroundPosSequence;
    private bool isSiteSelectorHiding;

    public SelectionManager()
    {
        // Collections are created here, not in Initialize, so they exist even before Initialize
        // has run.
        SecondarySelectedEntities = new List<Entity>();
        SecondarySelectedEntitiesHashSet = new HashSet<Entity>();
        secondarySelectorGOList = new List<GameObject>();
    }

    public override void Initialize()
    {
        var selectorsGO = SceneObjectContainer.Instance.Selectors;
        // Every marker is found under the Selectors container and starts hidden; a marker that is
        // not found stays null.
        selectorsGO.SetActive(true);
        IsEntitySelected = false;
        IsSecondarySelectionOn = false;
        SelectedEntity = null;
        SelectedEntityCamPosGO = null;
        SelectedBuildingEntity = null;

        SelectedSiteGO = Utils.FindGameObject(selectorsGO, "SelectedSite");
        if (SelectedSiteGO != null)
        {
            SelectedSiteGO.SetActive(false);
        }

        SelectedCharacterGO = Utils.FindGameObject(selectorsGO, "SelectedCharacter");
        if (SelectedCharacterGO != null)
        {
            SelectedCharacterGO.SetActive(false);
        }

        SecondarySelectorPrefabGO = Utils.FindGameObject(selectorsGO, "SecondarySelectorPrefab");
        if (SecondarySelectorPrefabGO != null)
        {
            // Hiding the prefab means clones made by GetSecondarySelectorGO start inactive, and
            // DoLateUpdate turns on only the ones paired with a live entity.
            SecondarySelectorPrefabGO.SetActive(false);
        }

        SelectedGroundPosGO = Utils.FindGameObject(selectorsGO, "SelectedGroundPos");
        if (SelectedGroundPosGO != null)
        {
            SelectedGroundPosGO.SetActive(false);
        }
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.EntitySelected);
        ObserveEvent(EventId.BuildingEntitySelected);
        ObserveEvent(EventId.BuildingSpawned);
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.GroundTapped);
        ObserveEvent(EventId.UIBuildingCreatePopupCloseClicked);
        ObserveEvent(EventId.VillagerAssignedNewResourceSiteManually);
        ObserveEvent(EventId.UIHeroHUDSelectButtonClicked);
        ObserveEvent(EventId.UIHUDSelectSimilarUnitsButtonClicked);
        ObserveEvent(EventId.UISelectAllHUDButtonClicked);
        ObserveEvent(EventId.UISelectRectangleReleased);
        ObserveEvent(EventId.UIStatuePopupCloseClicked);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.StanceChangeRequested);
    }

    private void HideSelectedGroundPosGO()
    {
        SelectedGroundPosGO.SetActive(false);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntityInitialized:
                {
                    var entity = args.Entity;
                    if (entity != null && entity.IsSelectable() && entity.IsCharacter())
                    {
                        // Auto-selects a newly initialized selectable non-villager character of
                        // the local team, but only when no valid living entity is already
                        // selected.
                        if (!EntityUtils.IsValidAndAlive(SelectedEntity) && !entity.IsVillager()
                            && entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
                        {
                            SelectEntity(entity);
                        }
                    }
                }
                break;
            case EventId.EntityDied:
                {
                    var entity = args.Entity;
                    if (entity != null)
                    {
                        // Only the primary and building selections are cleared here; a dead entity
                        // left in the secondary list has its marker hidden by DoLateUpdate once it
                        // is no longer active.
                        if (entity == SelectedEntity)
                        {
                            DeselectEntity();
                        }
                        else if (entity == this.SelectedBuildingEntity)
                        {
                            DeselectBuildingEntity();
                        }
                    }
                }
                break;
            case EventId.BuildingSpawned:
                {
                    var entity = args.Entity;
                    if (entity != null)
                    {
                        // A building that spawns at the selected site's marker position, within
                        // 0.001, closes the site selection.
                        if (Utils.IsEqual(entity.Position, this.SelectedSiteGO.transform.position,0.001f))
                        {
                            DeselectBuildingEntity();
                        }
                    }
                }
                break;

            case EventId.BuildingEntitySelected:
                if (args.Entity.Has<BuildingComponent>(ComponentType.BuildingComponent) 
                    && args.Entity.IsSelectable())
                {
                    var buildingEntity = args.Entity;
                    if (buildingEntity != null)
                    {
                        SelectBuildingEntity(buildingEntity);
                    }
                }
                break;

            case EventId.EntitySelected:
                {
                    var entity = args.Entity;
                    if(EntityUtils.IsValidAndAlive(entity) && entity.IsSelectable() && entity.IsCharacter())
                    {
                        SelectEntity(entity);
                        // SelectEntity already sets IsEntitySelected, so this assignment repeats
                        // that state for the main player's character.
                        if(this.SelectedEntity == Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player)
                        {
                            this.IsEntitySelected = true;
                        }
                    }
                }
                break;
            case EventId.UIBuildingCreatePopupCloseClicked:
            case EventId.UIStatuePopupCloseClicked:
                DeselectBuildingEntity();
                break;
            case EventId.GroundTapped:
                SelectedGroundPosGO.transform.position = args.Vector3Value;
                SelectedGroundPosGO.transform.DOKill();

                // Kill(true) completes the old sequence first, which runs its hide callback; that
                // is why SetActive(true) and the scale reset come after it, or the new marker
                // would be hidden straight away.
                if (selectedGroundPosSequence != null)
                {
                    selectedGroundPosSequence.Kill(true);
                    selectedGroundPosSequence = null;
                }

                SelectedGroundPosGO.SetActive(true);
                SelectedGroundPosGO.transform.localScale = new Vector3(.5f, .5f, .5f);

                // Timeline: grow from 0.5 to 1 over 0.6 s, hold 0.1 s, shrink to 0.01 over 0.4 s,
                // then hide, about 1.1 s in all.
                selectedGroundPosSequence = DOTween.Sequence();
                selectedGroundPosSequence
                    .Append(SelectedGroundPosGO.transform.DOScale(1f, .6f).SetEase(Ease.OutElastic))
                    .AppendInterval(.1f)
                    .Append(SelectedGroundPosGO.transform.DOScale(new Vector3(.01f, .01f, .01f), .4f).SetEase(Ease.InOutCubic))
                    .AppendCallback(HideSelectedGroundPosGO)
                    .Play();

                // Tapping the ground also closes any building-site selection.
                this.DeselectBuildingEntity();
                break;
            case EventId.GameStarted:
                // Only the flag is reset; any entities still in the secondary list stay there.
                this.IsSecondarySelectionOn = false;
                break;
            
            case EventId.UIHeroHUDSelectButtonClicked:
            {
                // Acts as a toggle: with nothing selected it selects the main player's character
                // if valid, otherwise it clears the primary selection.
                if (!IsEntitySelected)
                {
                    var player = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
                    if(EntityUtils.IsValid(player) && player.IsSelectable() && player.IsCharacter())
                        this.SelectEntity(player);
                }
                else
                {
                    this.DeselectEntity();
                }
            } break;
            case EventId.UIHUDSelectSimilarUnitsButtonClicked:
            {
                if (EntityUtils.IsValid(this.SelectedEntity))
                {
                    // The TypeId is read before SelectSecondaryEntities runs, and that method
                    // calls DeselectEntity, which clears SelectedEntity; the result is every
                    // mass-selectable unit of that type and no primary selection.
                    var selectedEntity = this.SelectedEntity;
                    this.DeselectSecondaryEntities();
                    this.SelectSecondaryEntities(selectedEntity.TypeId);
                }
            }break;
            case EventId.UISelectAllHUDButtonClicked:
                // Toggle between selecting every mass-selectable local unit and clearing the
                // secondary selection.
                if (!this.IsSecondarySelectionOn)
                {
                    this.SelectSecondaryEntities();
                }
                else
                {
                    this.DeselectSecondaryEntities();
                }
                break;
            case EventId.GameViewToggled:
            {
                if (EntityUtils.IsValid(this.SelectedEntity))
                {
                    this.SelectedEntity.StopMoving();
                }
                if (this.SelectedCharacterGO != null)
                {
                    // The character ring is visible only in top-down view and only while a primary
                    // entity is selected.
                    this.SelectedCharacterGO.SetActive(args.GameViewType == GameViewType.TopDownView && this.SelectedEntity != null);
                }
            } break;
            case EventId.StanceChangeRequested:
                // A stance request changes the secondary units only when at least one is selected.
                if (SecondarySelectedEntities.Count > 0)
                {
                    var stanceEvent = args as StanceChangeEvent;
                    if (stanceEvent != null)
                    {
                        this.SetStanceForSecondarySelections(stanceEvent.StanceType);
                    }
                }
                break;
            case EventId.VillagerAssignedNewResourceSiteManually:
            {
                // Giving a villager a resource site by hand moves the primary selection to the
                // main player's character, or clears it when that character is not valid.
                var mainPlayer = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
                if (EntityUtils.IsValid(mainPlayer))
                {
                    this.SelectEntity(mainPlayer);
                    this.IsEntitySelected = true;
                }
                else
                {
                    this.DeselectEntity();
                }
            } break;
        }
    }

    /// <summary>
    /// Clears the primary selection and shrinks its ring away, then broadcasts SelectedEntitySet
    /// with a null entity.
    /// </summary>
    private void DeselectEntity()
    {
        // The scale is reset to 1 and running tweens are killed, so the 0.4 s shrink always starts
        // from full size even if a grow tween was mid-way.
        this.SelectedCharacterGO.transform.localScale = Vector3.one;
        this.SelectedCharacterGO.transform.DOKill();
        this.SelectedCharacterGO.transform.DOScale(new Vector3(.01f, .01f, .01f), .4f).SetEase(Ease.InOutCubic).OnComplete(() => {
            SelectedCharacterGO.SetActive(false);
        });
        this.SelectedEntity = null;
        this.SelectedEntityCamPosGO = null;
        this.IsEntitySelected = false;
        Context.Me.EventManager.SendEvent(EventId.SelectedEntitySet, null, null);
    }

    private void SelectEntity(Entity entity)
    {
        // Selecting a primary entity always ends the secondary selection, which also sends
        // SelectedSecondaryEntitiesReset.
        this.DeselectSecondaryEntities();
        
        // EntityAboutToBeDeselected fires only when switching to a different entity, and it
        // carries the outgoing one.
        if (this.SelectedEntity != null && this.SelectedEntity != entity)
        {
            Context.Me.EventManager.SendEvent(EventId.EntityAboutToBeDeselected, this.SelectedEntity);
        }
        // The camera anchor is looked up only when the entity changes; reselecting the same entity
        // keeps it, but still resends SelectedEntitySet below.
        if (this.SelectedEntity != entity)
        {
            this.SelectedEntity = entity;
            this.SelectedEntityCamPosGO = Utils.FindGameObject(this.SelectedEntity.GO, CAM_POS_GO);
        }
        
        if (EntityUtils.IsValid(this.SelectedEntity))
        {
            Context.Me.EventManager.SendEvent(EventId.SelectedEntitySet, this.SelectedEntity, null);
        }

        var pos = entity.Position;
        // Markers sit at ground height, so only the entity's x and z are used.
        pos.y = 0f;
        this.SelectedCharacterGO.transform.position = pos;
        
        this.SelectedCharacterGO.transform.DOKill();
        // Outside top-down view the ring keeps its position and tween but is not switched on; the
        // GameViewToggled handler shows it later.
        if (Context.Me.GameplayManager.IsTopDownView())
        {
            this.SelectedCharacterGO.SetActive(true);
        }
        this.SelectedCharacterGO.transform.localScale = new Vector3(.5f, .5f, .5f);
        // The ring pops from 0.5 to full scale over 1 s with an elastic ease.
        this.SelectedCharacterGO.transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
        this.SelectedEntity.StopMoving();

        this.IsEntitySelected = true;
    }

    /// <summary>
    /// Makes buildingEntity the selected site, announces it, plays the "EmptySite" sound for valid
    /// entities, and pops the site marker from 0.8 to 1 over 1 s.
    /// </summary>
    private void SelectBuildingEntity(Entity buildingEntity)
    {
        // BuildingEntityAboutToBeDeselected goes out only when a different building was selected
        // before.
        if (this.SelectedBuildingEntity != null && this.SelectedBuildingEntity != buildingEntity)
        {
            Context.Me.EventManager.SendEvent(EventId.BuildingEntityAboutToBeDeselected, this.SelectedBuildingEntity);
        }
        this.SelectedBuildingEntity = buildingEntity;

        if (EntityUtils.IsValid(this.SelectedBuildingEntity))
        {
            Context.Me.EventManager.SendEvent(EventId.SelectedBuildingEntitySet, this.SelectedBuildingEntity, null);
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, this.SelectedBuildingEntity, "EmptySite");
        }
        
        var pos = buildingEntity.Position;
        pos.y = 0f;
        this.SelectedSiteGO.transform.position = pos;
        
        this.SelectedSiteGO.transform.DOKill();
        this.SelectedSiteGO.SetActive(true);
        this.SelectedSiteGO.transform.localScale = new Vector3(.8f, .8f, .8f);
        this.SelectedSiteGO.transform.DOScale(1f, 1f).SetEase(Ease.OutElastic);
    }

    private void DeselectBuildingEntity()
    {
        // Returns early when no site marker was found in Initialize; otherwise the selection is
        // cleared and SelectedBuildingEntitySet with null is sent each time.
        if (this.SelectedSiteGO == null)
        {
            return;
        }
        this.SelectedSiteGO.transform.localScale = Vector3.one;
        this.SelectedSiteGO.transform.DOKill();
        // Same pattern as DeselectEntity: full scale, kill tweens, shrink to 0.01 over 0.4 s, then
        // hide.
        this.SelectedSiteGO.transform.DOScale(new Vector3(.01f, .01f, .01f), .4f).SetEase(Ease.InOutCubic).OnComplete(HideSiteSelectorHelper);
        this.SelectedBuildingEntity = null;
        Context.Me.EventManager.SendEvent(EventId.SelectedBuildingEntitySet, null, null);
    }

    private void HideSiteSelectorHelper()
    {
        this.SelectedSiteGO.SetActive(false);
    }

    /// <summary>
    /// Keeps every marker on its entity: the primary ring follows position at y 0 and rotation, and
    /// each secondary selector follows the entity at the same index.
    /// </summary>
    public override void DoLateUpdate(float dt)
    {
        if (this.SelectedEntity != null && this.SelectedCharacterGO != null)
        {
            var pos = this.SelectedEntity.Position;
            pos.y = 0f;
            this.SelectedCharacterGO.transform.position = pos;
            this.SelectedCharacterGO.transform.rotation = this.SelectedEntity.Rotation;
        }

        int safeSecondaryEntityListCount = this.SecondarySelectedEntities.Count;
        int safeSecondaryListCount = safeSecondaryEntityListCount;
        // Iteration stops at the shorter of the entity list and the selector pool so neither index
        // runs out of range; for example, with 3 entities and 5 selectors, selectors 0 to 2 track
        // and 3 and 4 are hidden by the loop below.
        safeSecondaryListCount = Mathf.Min(safeSecondaryListCount, secondarySelectorGOList.Count);

        for (int i = 0; i < safeSecondaryListCount; ++i)
        {
            var selectorGO = this.secondarySelectorGOList[i];
            var entity = this.SecondarySelectedEntities[i];
            // A null or inactive entity stays in the list, but its selector is hidden until the
            // list is cleared.
            if (entity != null && entity.IsActive)
            {
                if (!selectorGO.activeSelf)
                {
                    selectorGO.SetActive(true);
                }

                var pos = entity.Position;
                pos.y = 0f;
                selectorGO.transform.position = pos;
                selectorGO.transform.rotation = entity.Rotation;
            }
            else
            {
                if (selectorGO.activeSelf)
                {
                    selectorGO.SetActive(false);
                }
            }
        }

        if (safeSecondaryListCount < this.secondarySelectorGOList.Count)
        {
            for (int i = safeSecondaryListCount; i < this.secondarySelectorGOList.Count; ++i)
            {
                var selector = this.secondarySelectorGOList[i];
                if (selector != null)
                {
                    if (selector.activeSelf)
                    {
                        selector.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only valid, selectable, on-screen non-villager characters qualify. Passing true for
    /// excludePlayer keeps the player character out.
    /// </summary>
    public bool IsEntityMassSelectable(Entity entity, bool excludePlayer = false)
    {
        var valid = false;
        
        if (EntityUtils.IsValid(entity) && entity.IsSelectable() && entity.IsCharacter() && !entity.IsVillager())
        {
            if (!excludePlayer || !entity.IsPlayer)
            {
                if (EntityUtils.IsEntityOnScreen(entity))
                {
                    valid = true;
                }
            }
        }

        return valid;
    }
    
    /// <summary>
    /// Replaces any current selection with the local team's mass-selectable units, except the
    /// player, found by EntityUtils.IsEntityOnScreenRect between the two viewport points.
    /// </summary>
    public void SelectSecondaryEntitiesWithRect(Vector3 startViewportPos, Vector3 endViewportPos)
    {
        this.DeselectEntity();
        this.DeselectSecondaryEntities();

        List<Entity> entitiesToSelect = Context.Me.TeamManager.GetTeam(Context.Me.PlayerContextManager.LocalPlayerTeamId).EntityList;
        
        for (int i = 0; i < entitiesToSelect.Count; ++i)
        {
            var entity = entitiesToSelect[i];
            if (IsEntityMassSelectable(entity, true))
            {
                if (EntityUtils.IsEntityOnScreenRect(entity, startViewportPos, endViewportPos))
                {
                    this.AddSecondaryEntity(entity);
                }
            }
        }

        // An empty result leaves secondary selection off and sends no
        // SelectedSecondaryEntitiesSet.
        this.IsSecondarySelectionOn = this.SecondarySelectedEntities.Count > 0;
        if (this.SecondarySelectedEntities.Count > 0)
        {
            Context.Me.EventManager.SendEvent(EventId.SelectedSecondaryEntitiesSet);
        }
    }

    /// <summary>
    /// Adds to the current secondary selection the local team's mass-selectable units, except the
    /// player, of the given TypeId, or all of them when typeId is null; entities already selected
    /// are skipped by AddSecondaryEntity.
    /// </summary>
    public void SelectSecondaryEntities(string typeId = null)
    {
        this.DeselectEntity();

        List<Entity> entitiesToSelect = Context.Me.TeamManager.GetTeam(Context.Me.PlayerContextManager.LocalPlayerTeamId).EntityList;
        for (int i = 0; i < entitiesToSelect.Count; ++i)
        {
            var entity = entitiesToSelect[i];
            if(IsEntityMassSelectable(entity, true))
            {
                if (typeId == null || (typeId != null && entity.TypeId == typeId ))
                {
                    this.AddSecondaryEntity(entity);
                }
            }
        }

        this.IsSecondarySelectionOn = this.SecondarySelectedEntities.Count > 0;
        if (this.SecondarySelectedEntities.Count > 0)
        {
            Context.Me.EventManager.SendEvent(EventId.SelectedSecondaryEntitiesSet);
        }
    }

    /// <summary>
    /// Marks the entity selected and adds it to the list and set, unless the set already has it.
    /// </summary>
    public void AddSecondaryEntity(Entity entity)
    {
        if (!this.SecondarySelectedEntitiesHashSet.Contains(entity))
        {
            this.SecondarySelectedEntities.Add(entity);
            this.SecondarySelectedEntitiesHashSet.Add(entity);
            entity.IsSelected = true;

            // The pool grows by one only when the list outgrows it; for example, the 4th entity
            // added with 3 pooled selectors makes a 4th clone, while a later selection of 4 or
            // fewer reuses them.
            if (SecondarySelectedEntities.Count > this.secondarySelectorGOList.Count)
            {
                this.secondarySelectorGOList.Add(this.GetSecondarySelectorGO());
            }
        }
    }

    public void MoveSecondarySelections(Vector3 target)
    {
        int count = this.SecondarySelectedEntities.Count;
        for (int i = 0; i < count; ++i )
        {
            var entity = SecondarySelectedEntities[i];
            if(EntityUtils.IsValid(entity))
            {
                // Any manual target is cleared first, so the units move to the point instead of
                // chasing an earlier target.
                EntityUtils.TrySetManualTargetIfValid(entity, null);
                // Each entity gets its own Utils.RandomizePosition call around target, so their
                // destinations are computed separately.
                EntityUtils.SetManualDestination(entity, Utils.RandomizePosition(target, count <= 0 ? 1f : 4f));
            }
        }
    }

    public void AssignTargetToSecondarySelections(Entity target)
    {
        for (int i = 0; i < this.SecondarySelectedEntities.Count; ++i)
        {
            var entity = this.SecondarySelectedEntities[i];
            if (entity != null && entity.IsActive)
            {
                // A destination is set only for entities that accept the target.
                if (EntityUtils.TrySetManualTargetIfValid(entity, target))
                {
                    EntityUtils.SetDestination(entity, target.Position);
                }
            }
            
        }
    }

    /// <summary>
    /// Applies the stance to every entity in the list through its StanceComponent.
    /// </summary>
    public void SetStanceForSecondarySelections(StanceType stanceType)
    {
        for (int i = 0; i < this.SecondarySelectedEntities.Count; ++i)
        {
            var entity = this.SecondarySelectedEntities[i];
            var stanceComp = entity.Get<StanceComponent>(ComponentType.StanceComponent);
            stanceComp.SetStance(stanceType);
        }
    }

    public void DeselectSecondaryEntities()
    {
        // IsSelected flags are cleared before the list is emptied, since the list is the only
        // record of which entities to reset.
        for (int i = 0; i < this.SecondarySelectedEntities.Count; ++i)
        {
            this.SecondarySelectedEntities[i].IsSelected = false;
        }

        if (SecondarySelectedEntities.Count > 0)
        {
            this.SecondarySelectedEntities.Clear();
        }

        if (SecondarySelectedEntitiesHashSet.Count > 0)
        {
            this.SecondarySelectedEntitiesHashSet.Clear();
        }

        // Selectors are hidden but kept in the pool for the next secondary selection.
        for (int i = 0; i < this.secondarySelectorGOList.Count; ++i)
        {
            var selectorGO = this.secondarySelectorGOList[i];
            if (selectorGO != null)
            {
                if (selectorGO.activeSelf)
                {
                    selectorGO.SetActive(false);
                }
            }
        }

        this.IsSecondarySelectionOn = false;
        // Sent on every call, even when nothing was selected, so each primary selection from
        // SelectEntity also sends this reset.
        Context.Me.EventManager.SendEvent(EventId.SelectedSecondaryEntitiesReset);
    }

    private GameObject GetSecondarySelectorGO()
    {
        // The clone copies the hidden prefab and so starts inactive.
        var secondarySelectorGO = GameObject.Instantiate(this.SecondarySelectorPrefabGO);
        return secondarySelectorGO;
    }

    public override void Destroy()
    {
        // Clears the selection flags on entities and hides the selectors before base teardown.
        this.DeselectSecondaryEntities();
        base.Destroy();
    }
}
