/*
 * Drives the entity's NavMeshAgent and tracks whether it is under way; IsMoving changes only
 * through SetMoving, which sends EntityMovementChanged on a change and not on repeats.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Walks the entity through its NavMeshAgent; EntityMovementChanged tells when it starts or stops.
/// </summary>
public class MoveComponent : EntityComponentBase
{
	private NavMeshAgent agent;
	private float speed;
	private float turnSpeed;

	public float Speed
	{
		get { return speed; }
		set
		{
			speed = value;
			Agent.speed = value;
		}
	}

	public float TurnSpeed
	{
		get { return turnSpeed; }
		set
		{
			turnSpeed = value;
			Agent.angularSpeed = value;
		}
	}

	public Vector3 Destination { get; private set; }

	public bool IsMoving { get; private set; }

	private NavMeshAgent Agent
	{
		// Fetched on first use, so the entity's object must carry a NavMeshAgent.
		get
		{
			if (agent == null)
			{
				agent = Entity.GO.GetComponent<NavMeshAgent>();
			}
			return agent;
		}
	}

	public override void Initialize()
	{
		Destination = Entity.Position;
		SetMoving(false);
	}

	public void StartMovingTo(Vector3 destination)
	{
		Destination = destination;
		Agent.SetDestination(destination);
		SetMoving(true);
	}

	public void StopMoving()
	{
		Agent.ResetPath();
		Destination = Entity.Position;
		SetMoving(false);
	}

	public override void DoUpdate(float dt)
	{
		// While the path is pending, remainingDistance does not yet reflect it, so without that
		// check a new order could count as arrived at once.
		if (IsMoving && !Agent.pathPending && Agent.remainingDistance <= Agent.stoppingDistance)
		{
			SetMoving(false);
		}
	}

	private void SetMoving(bool moving)
	{
		if (IsMoving != moving)
		{
			IsMoving = moving;
			Context.Me.EventManager.SendEvent(EventId.EntityMovementChanged, Entity);
		}
	}
}
