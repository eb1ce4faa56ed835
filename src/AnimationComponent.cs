/*
 * Plays an entity's animations through the Unity Animator found on its view GameObject. Initialize
 * fetches the MoveComponent, the view object and the Animator that the later calls use, so it has
 * to run before events or updates arrive. OnEvent turns the subscribed game events into Animator
 * triggers and integer parameters. DoUpdate and movement changes drive a 0-or-1 SpeedPercent blend
 * through ProcessMovement. When no Animator is found, OnEvent handles only the two ready-to-fire
 * events, and it does so by sending the matching animation-event notification at once.
 */
using UnityEngine;

public class AnimationComponent : EntityComponentBase {
    enum AnimationState {
        Idle,
        Walking,
        Working
    }

    /// <summary>
    /// Filled in by Initialize from the view GameObject. IsAvailable records whether one was found,
    /// and the Animator is only touched while it is true.
    /// </summary>
    private Animator Animator;

    private bool IsAvailable = false;
    /// <summary>
    /// True while the last thumbstick event for this entity carried a non-zero vector. It holds the
    /// speed target at 1 even when MoveComponent reports no movement.
    /// </summary>
    private bool HasThumbstickMoved = false;

    private GameObject viewGO;

    private MoveComponent moveComponent;

    private float currentSpeedPercent;
    private float speedPercentSetEndTime;
    /// <summary>
    /// The last value written to SpeedPercent. ProcessMovement writes again only when the target
    /// falls outside the .001 tolerance given to Utils.IsEqual.
    /// </summary>
    private float lastSpeedPercentSet;
    private AnimationState animationState;

    public AnimationComponent() {

    }

    public override void RegisterEvents () {
        ObserveEvent (EventId.EntityInitialized);
        ObserveEvent (EventId.EntityAboutToDeactivate);
        ObserveEvent (EventId.EntityMovementChanged);
        ObserveEvent (EventId.EntityThumbstickMoved);
        ObserveEvent (EventId.EntityWeaponReadyToFire);
        ObserveEvent (EventId.EntityDamaged);
        ObserveEvent (EventId.EntitySpecialReadyToFire);
        ObserveEvent (EventId.GameOver);
        ObserveEvent (EventId.GamePaused);
        ObserveEvent (EventId.ResourceCollectionStateChanged);
        ObserveEvent (EventId.ResourceCollectionActionTypeSet);
        ObserveEvent (EventId.ResourceCollectionActionSubTypeSet);
        ObserveEvent (EventId.VillagerHidToolsAndItems);
    }

    public override void Initialize () {
        moveComponent = Entity.Get<MoveComponent> (ComponentType.MoveComponent);
        // Starting at -1, below both targets 0 and 1, makes the first ProcessMovement always write
        // SpeedPercent.
        lastSpeedPercentSet = -1;
        animationState = AnimationState.Idle;

        viewGO = Entity.Get<ViewComponent>(ComponentType.ViewComponent).ViewGO;

        if (viewGO != null) {
            Animator = viewGO.GetComponent<Animator> ();
            // Only a found Animator sets IsAvailable, and IsAvailable then guards every Animator
            // call in this class.
            IsAvailable = Animator != null;
        }

        HasThumbstickMoved = false;

        currentSpeedPercent = float.MaxValue;
        speedPercentSetEndTime = float.MaxValue;
    }

    public override void OnEvent (EventId eventId, GameEvent args) {
        // Without an Animator no animation event can report the attack or the special attack, so
        // their notifications are sent straight away for this entity's weapon.
        if (!IsAvailable) {
            if (eventId == EventId.EntityWeaponReadyToFire) {
                if ((args.Entity != null) && (args.Entity == Entity)) {
                    Context.Me.EventManager.SendEvent (EventId.AnimationEventAttackReceived, Entity);
                }
            }
            else if (eventId == EventId.EntitySpecialReadyToFire && IsSameEntity (args)) {
                Context.Me.EventManager.SendEvent (EventId.AnimationEventSpecialAttackReceived, Entity);
            }
            return;
        }

        // From here an Animator exists. Each case reacts only to events about this component's own
        // entity. Most triggers also need the view active, the entity visible and the entity not
        // moving.
        switch (eventId) {
        case EventId.EntityInitialized:
        case EventId.VillagerHidToolsAndItems:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible () && 
                !EntityUtils.IsMoving (Entity) && EntityUtils.IsEntityVisible (Entity)) {
                Animator.SetTrigger ("Reset");
            }
            break;
        case EventId.EntityAboutToDeactivate:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible () && EntityUtils.IsEntityVisible (Entity)) {
                Animator.SetTrigger ("Death");
            }
            break;
        case EventId.EntityMovementChanged:
            Entity entity = args.Entity;
            if ((entity != null) && (entity == Entity)) {
                // A dt of 0 becomes SmoothDamp's smoothing time, and Unity raises a zero smoothing
                // time to a tiny minimum, so the value lands on the target at once.
                ProcessMovement (0);
            }
            break;
        case EventId.EntityThumbstickMoved:
            if ((args.Entity != null) && (args.Entity == Entity)) {
                // A zero vector means the stick is at rest.
                HasThumbstickMoved = args.Vector3Value != Vector3.zero;
            }
            break;
        case EventId.EntityWeaponReadyToFire:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible () && 
                !EntityUtils.IsMoving (Entity) && EntityUtils.IsEntityVisible (Entity)) {
                Animator.SetTrigger ("Attack");
            }
            break;
        case EventId.EntityDamaged:
            // Hit plays only on characters, on top of the usual visibility and standing-still
            // checks.
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible () && 
                !EntityUtils.IsMoving (Entity) && EntityUtils.IsEntityVisible (Entity) && EntityUtils.IsCharacter(Entity)) {
                Animator.SetTrigger ("Hit");
            }
            break;
        case EventId.EntitySpecialReadyToFire:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible () && 
                !EntityUtils.IsMoving (Entity) && EntityUtils.IsEntityVisible (Entity)) {
                Animator.SetTrigger ("SpecialAttack");
            }
            break;
        case EventId.GameOver:
            if (IsAvailable && EntityUtils.IsEntityVisible (Entity) && IsViewGOVisible ()) {
                Animator.SetFloat ("SpeedPercent", 0);
            }
            break;
        case EventId.GamePaused:
            if (IsAvailable && EntityUtils.IsEntityVisible (Entity) && (args.BoolValue) && IsViewGOVisible ()) {
            }
            break;
        case EventId.ResourceCollectionStateChanged:
            // The event's string is used directly as the trigger name. Null or empty strings set
            // nothing.
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible() && !string.IsNullOrEmpty(args.StringValue)) {
                Animator.SetTrigger (args.StringValue);
            }
            break;
        // The action integers pass through unchanged and, unlike the triggers, do not need the
        // entity to be standing still or visible.
        case EventId.ResourceCollectionActionTypeSet:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible()) {
                Animator.SetInteger ("ActionType", args.IntValue);
            }
            break;
        case EventId.ResourceCollectionActionSubTypeSet:
            if ((args.Entity != null) && (args.Entity == Entity) && IsViewGOVisible()) {
                Animator.SetInteger ("ActionSubType", args.IntValue);
            }
            break;
        }
    }

    private bool IsViewGOVisible() {
        // Checks only the view object's own active flag, not its parents. IsAvailable is tested
        // first, so a null viewGO is not dereferenced.
        return IsAvailable && viewGO.activeSelf;    
    }

    public override void DoUpdate (float dt) {
        ProcessMovement (dt);
    }

    private void ProcessMovement(float dt) {
        // The entity's root GameObject must also be active; otherwise the Animator is left as it
        // is.
        if (IsAvailable && Entity.GO.activeSelf && viewGO.activeSelf) {
            // The target is binary: 0 when neither MoveComponent nor the thumbstick reports
            // movement, otherwise 1.
            float speedPercent = !moveComponent.IsMoving && !HasThumbstickMoved? 
                0 : 1;

            float speedPercentVel = 0;

            if (!Utils.IsEqual (speedPercent, lastSpeedPercentSet, .001f)) {
                // speedPercentVel restarts at 0 on every call, and Clamp01 matters because of the
                // starting -1. Example: a first call with target 0 moves from -1 to a value at or
                // below 0, which clamps to 0 and is stored; later calls with target 0 then skip
                // the write.
                speedPercent = Mathf.SmoothDamp (lastSpeedPercentSet, speedPercent, ref speedPercentVel, dt);
                speedPercent = Mathf.Clamp01 (speedPercent);
                Animator.SetFloat ("SpeedPercent", speedPercent);
                lastSpeedPercentSet = speedPercent;
            }
        }
    }

    private void SetAnimationState (AnimationState animationState) {
        this.animationState = animationState;
    }
}
