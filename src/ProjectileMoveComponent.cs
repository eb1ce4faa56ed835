/*
 * Moves a projectile toward a target or end point and applies its damage on arrival. StartMovingTo
 * sets a travel time and, for arcs, a ballistic launch velocity; DoUpdate counts that time down
 * each frame and steps the entity in its local space. Straight shots damage only the target, while
 * arcs damage nearby enemy characters, items and buildings. The entity is then deactivated, and
 * Destroy resets the flight state.
 */
using UnityEngine;

public class ProjectileMoveComponent : EntityComponentBase
{
    #region Constants

    private Vector3 fromPos;
    private Vector3 endPos;
	private float travelTime;

	private Vector3 velocity;
	private const float GRAVITY_Y = -18f;

    /// <summary>
    /// Reused buffer for the impact overlap query; the non-allocating physics call fills at most
    /// these 10 slots, so any further nearby colliders are ignored.
    /// </summary>
    Collider[] rayCastHitColliders;
    private int layerMask;

	#endregion
	
	#region Getters / Setters

	public float Speed { get; set; }

    public float TurnSpeed { get; set; }

    public bool IsMoving { get; private set; }

    public Entity Attacker { get; set; }

    public Entity Target { get; set; }

    public float AttackPower { get; set; }

    public EntityVO DataVO { get; set; }

	public ProjectileMovementType MovementType { get; set; }

    #endregion

    public ProjectileMoveComponent() : base()
    {
	    rayCastHitColliders = new Collider[10];
    }

    #region Overrides

    /// <inheritdoc />
    public override void Initialize()
    {
	    layerMask = LayerMask.GetMask("Clickable");
    }

	/// <inheritdoc />
	public override void Destroy() 
	{ 
		IsMoving = false;
		Attacker = null;
        Target = null;

		velocity = Vector3.zero;
		travelTime = 0;
		
		base.Destroy();
    }
	
    private void PlayHitFX()
    {
    }
	
    public override void DoUpdate(float dt)
    {
	    // The hit point follows the target while it stays valid and otherwise falls back to the
	    // end position given to StartMovingTo.
	    Vector3 hitPosition = endPos;
	    if (EntityUtils.IsValid(Target))
        {
            hitPosition = Target.Position;
	    }
    
	    bool hasTarget = Target != null && Target.GO != null;

        if (IsMoving)
        {
	        Vector3 originalPosition = Entity.Position;
	        travelTime -= dt;

            // A squared distance of 0.2 means arrival within about 0.45 units of the target; with
            // no target, only the timer ends the flight.
            if (travelTime <= 0 || (hasTarget && (hitPosition - originalPosition).sqrMagnitude <= 0.2f))
            {
                // Hit the target
                IsMoving = false;
                
                // check if I hit near any other buildings or characters
                if (hasTarget && EntityUtils.IsValid(Target))
                {
	                if (MovementType == ProjectileMovementType.Arc)
	                {
						// Splash of radius 2 around the projectile at impact, limited to the
						// Clickable layer and including triggers; it runs only while the original
						// target is still valid.
						int numCols = Physics.OverlapSphereNonAlloc(originalPosition, 2, rayCastHitColliders, layerMask, QueryTriggerInteraction.Collide);
						for (int i = 0; i < numCols; i++)
						{
							Collider col = rayCastHitColliders[i];
					        if (col != null)
					        {
						        EntityRef cr =  col.transform.root.gameObject.GetComponent<EntityRef>();
						        if (cr != null && EntityUtils.IsValid(cr.Entity))
						        {
									// Upon impact, show blood splatter and damage TKO's
                                    Entity e = cr.Entity;
                                    bool isCharacter = EntityUtils.IsCharacter(e);
                                    // The shooter's own team and team 0 are never damaged, and
                                    // only entities with a HealthComponent are hit.
                                    if (e.Has<HealthComponent>(ComponentType.HealthComponent) && e.TeamId != Entity.TeamId && e.TeamId != 0 &&
                                        (isCharacter || EntityUtils.IsItem(e) || EntityUtils.IsBuilding(e)))
									{
										if (isCharacter)
										{
                                    	    Utils.PlayVFX("vfxBloodSplatter", EntityUtils.GetHitPosition(e), Quaternion.LookRotation((e.Position - fromPos).normalized, Vector3.up), null);
                                        }

										e.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(AttackPower, Attacker);
									}
						        }
					        }
						}
	                }
	                else
	                {
			            if (EntityUtils.IsCharacter(Target))
			            {
				            Utils.PlayVFX("vfxBloodSplatter", EntityUtils.GetHitPosition(Target), Quaternion.LookRotation((hitPosition - fromPos).normalized, Vector3.up), null);	                
                    	}

                        Target.Get<HealthComponent>(ComponentType.HealthComponent).TakeDamage(AttackPower, Attacker);
			        }
                }

				// Reached whether or not damage was dealt, so a projectile whose timer expired
				// without a valid target is still removed.
				Die();
            }
            else
            {
                ProjectileMovementType moveType = MovementType;
                switch (moveType)
                {
                case ProjectileMovementType.Arc:
                    // Arc flight adds gravity to the vertical speed each frame, starting from the
                    // launch velocity computed in StartMovingTo.
                    velocity.y += GRAVITY_Y * dt;
                    break;
                case ProjectileMovementType.Linear:
                    if (hasTarget)
                    {
                        Entity.GO.transform.LookAt(EntityUtils.GetHitPosition(Target));
                    }
                    // After LookAt the local forward axis points at the target, and Translate
                    // works in local space, so this moves the projectile straight toward it.
                    velocity = Vector3.forward * Speed;
                    break;
                }

                Entity.GO.transform.Translate(velocity * dt);
            }
        }
    }

    #endregion

    #region Public Methods

    public void StartMovingTo(Vector3 fromPos, Vector3 endPos)
    {
	    this.fromPos = fromPos;
	    this.endPos = endPos;

        IsMoving = true;
        
		float travelLength = (endPos - fromPos).magnitude;
		
		switch (MovementType)
		{
            case ProjectileMovementType.Linear:
	            travelTime = travelLength / Speed;
		        break;
	        case ProjectileMovementType.Arc:
	            // The apex height is half the travel distance, clamped between just above the
	            // start height and 4.
	            float height = Mathf.Clamp(travelLength / 2f, fromPos.y + 0.1f, 4);
				    velocity = GetLaunchVelocity(fromPos, endPos, GRAVITY_Y, height, out travelTime);
		        break;
		}
		
        // Keeps the countdown between 0.01 and 10, so a zero Speed (infinite time) or a zero
        // distance still ends the flight.
        travelTime = Mathf.Clamp(travelTime, 0.01f, 10f);
    }
    
    private Vector3 GetLaunchVelocity(Vector3 startPos, Vector3 targetPos, float gravity, float h, out float time)
    {
        float displacementY = targetPos.y - startPos.y;
        Vector3 displacementXZ = new Vector3(targetPos.x - startPos.x, 0, targetPos.z - startPos.z);

        // Time to rise h plus time to fall from the apex to the target height, with gravity
        // negative. The apex is kept at least 0.1 above a target that sits higher than h.
        h = Mathf.Max(h, displacementY + 0.1f);
        // Example: from (0,0,0) to (6,0,0) the height is 3, so the time is about 0.577 + 0.577 =
        // 1.15, the vertical speed is √108 ≈ 10.4 and the horizontal speed is about 5.2.
        time = Mathf.Sqrt(-2 * h / gravity) + Mathf.Sqrt(2 * (displacementY - h) / gravity);
        Vector3 velocityY = Vector3.up * Mathf.Sqrt(-2 * gravity * h);
        Vector3 velocityXZ = displacementXZ / time;
        Vector3 v = velocityXZ + velocityY * -Mathf.Sign(gravity);

        // The world velocity is converted into the projectile's local axes because DoUpdate
        // applies it with Translate in local space.
        v = Entity.GO.transform.InverseTransformVector(v);		

		return v;
    }
    
    private void Die()
    {
	    if (Entity.IsActive)
	    {
		    Entity.DeactivateLite();
	    }
    }
    
    #endregion
}
