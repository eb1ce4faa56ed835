/*
 * Manages an entity's visual GameObject. SetView picks a prefab from the data row, instantiates it
 * once and parents it under the entity. In third-person view, DoUpdate checks every one to two
 * seconds and hides the view of entities not on the local player's team when the view is over 100
 * units from the main camera. It shows the view again once it comes closer. Events restore hidden
 * views on initialize, on deactivate or on a switch to top-down view, and toggle the view's
 * capsule collider on initialize and death.
 */
using System;
using UnityEngine;

public class ViewComponent : EntityComponentBase
{
    public ViewComponent()
    {
        // The first visibility check comes after one second, and later intervals are randomized.
        this.SEARCH_TIME = 1f;
    }

    public string AssetId { get; private set; }

    private int PrefabIndex { get; set; }

    public GameObject ViewGO { get; private set; }

    public override void Initialize()
    {
        this.hidden = false;
        base.Initialize();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        base.ObserveEvent(EventId.ResourceCollectedHalfCapacity);
        base.ObserveEvent(EventId.EntityInitialized);
        base.ObserveEvent(EventId.EntityAboutToDeactivate);
        base.ObserveEvent(EventId.EntityDied);
        base.ObserveEvent(EventId.GameViewToggled);
    }

    public override void DoUpdate(float dt)
    {
        // Each check draws a new interval between 1 and 2 seconds, so different entities drift out
        // of step with each other.
        this.searchTimer += dt;
        if (this.searchTimer > this.SEARCH_TIME)
        {
            this.searchTimer = 0f;
            this.SEARCH_TIME = UnityEngine.Random.Range(1f, 2f);
            // Only entities off the local player's team are culled, and only in third-person view.
            // Top-down view never hides anything here.
            if (Context.Me.GameplayManager.IsThirdPersonView() && EntityUtils.IsValid(base.Entity) && this.ViewGO != null && base.Entity.TeamId != Context.Me.PlayerContextManager.LocalPlayerTeamId)
            {
                bool hide = false;
                Vector3 position = Camera.main.transform.position;
                // This compares squared distance, so 10000 means 100 units. A view 120 units away
                // gives 14400 and is hidden.
                if ((position - this.ViewGO.transform.position).sqrMagnitude > 10000f)
                {
                    hide = true;
                }
                // HideViewGO runs only when the wanted state differs from the hidden flag, so
                // SetActive is not called on every check.
                if (!hide && this.hidden)
                {
                    this.HideViewGO(false);
                }
                else if (hide && !this.hidden)
                {
                    this.HideViewGO(true);
                }
            }
        }
    }

    private void HideViewGO(bool hide)
    {
        // The flag changes even when ViewGO is null.
        this.hidden = hide;
        if (this.ViewGO != null)
        {
            this.ViewGO.SetActive(!hide);
        }
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntityAboutToDeactivate:
                // A hidden view is made active again before the entity deactivates, so it is not
                // left inactive.
                if (args.Entity != null && args.Entity == base.Entity && this.hidden)
                {
                    this.HideViewGO(false);
                }
                break;
            case EventId.EntityDied:
                if (args.Entity != null && args.Entity == base.Entity)
                {
                    // A dead entity's view collider is switched off. It comes back on when the
                    // entity is initialized.
                    this.EnableCharacterCollider(false);
                }
                break;
            case EventId.EntityInitialized:
                if (args.Entity != null && args.Entity == base.Entity)
                {
                    this.EnableCharacterCollider(true);
                    if (this.hidden)
                    {
                        this.HideViewGO(false);
                    }
                }
                break;
            case EventId.GameViewToggled:
                // Switching to top-down view shows any hidden view, because culling only runs in
                // third person.
                if (EntityUtils.IsValid(base.Entity) && this.ViewGO != null && Context.Me.GameplayManager.IsTopDownView() && this.hidden)
                {
                    this.HideViewGO(false);
                }
                break;
            case EventId.ResourceCollectedHalfCapacity:
                if (args.Entity != null && args.Entity == base.Entity)
                {
                    this.hasDepletedHalfResources = true;
                }
                break;
        }
    }

    private void EnableCharacterCollider(bool enable)
    {
        // If there is no view or no CapsuleCollider on it, this does nothing.
        CapsuleCollider capsuleCollider = (this.ViewGO != null) ? this.ViewGO.GetComponent<CapsuleCollider>() : null;
        if (this.ViewGO != null && capsuleCollider != null)
        {
            capsuleCollider.enabled = enable;
        }
    }

    public void SetView(EntityVO row)
    {
        this.entityVoRow = row;
        string assetId = null;
        int prefabIndex = -1;
        // A single Prefab takes priority. Otherwise one PrefabArray entry is chosen at random, so
        // 3 entries give index 0, 1 or 2, because the int Range excludes its maximum.
        if (!string.IsNullOrEmpty(row.Prefab))
        {
            assetId = row.Prefab;
        }
        else if (row.PrefabArray != null && row.PrefabArray.Count > 0)
        {
            prefabIndex = UnityEngine.Random.Range(0, row.PrefabArray.Count);
            assetId = row.PrefabArray[prefabIndex];
            this.PrefabIndex = prefabIndex;
        }
        // If the row has neither Prefab nor PrefabArray entries, no view is created.
        if (!string.IsNullOrEmpty(assetId))
        {
            this.SetView("Prefabs/Entities/", assetId);
        }
    }

    private void SetView(string assetType, string assetId)
    {
        this.AssetId = assetId;
        // The prefab is instantiated only once. Later calls just update AssetId and re-parent, so
        // a different asset id does not swap the model.
        if (this.ViewGO == null)
        {
            GameObject prefab = Context.Me.AssetManager.GetPrefab(assetType, assetId);
            this.ViewGO = UnityEngine.Object.Instantiate<GameObject>(prefab);
            this.ViewGO.name = assetId;
            this.ViewGO.AddComponent<AnimationEventObject>();
            // Characters get a kinematic Rigidbody without gravity on their view.
            if (EntityUtils.IsCharacter(base.Entity))
            {
                Rigidbody rigidbody = this.ViewGO.AddComponent<Rigidbody>();
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }
        }
        // This snaps the view onto the entity's origin with no local rotation.
        this.ViewGO.transform.parent = base.Entity.GO.transform;
        this.ViewGO.transform.localPosition = Vector3.zero;
        this.ViewGO.transform.localRotation = Quaternion.identity;
    }

    private EntityVO entityVoRow;

    private bool hasDepletedHalfResources;

    private float searchTimer;

    private bool hidden;

    /// <summary>
    /// Holds the current check interval, which is redrawn after every check.
    /// </summary>
    private float SEARCH_TIME = 1f;
}
