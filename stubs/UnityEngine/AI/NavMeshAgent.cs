// Stand-in for Unity's NavMeshAgent: moves its transform straight toward the destination at its speed each
// frame, turning to face the way it goes; the whole ground counts as the NavMesh.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public sealed class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

		static NavMeshAgent()
		{
			HostLoop.Ticked += dt =>
			{
				foreach (var agent in agents.ToArray())
				{
					if (agent.destroyed)
					{
						agents.Remove(agent);
					}
					else if (agent.enabled && agent.gameObject.activeInHierarchy)
					{
						agent.Move(dt);
					}
				}
			};
		}

		public NavMeshAgent()
		{
			agents.Add(this);
		}

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float stoppingDistance { get; set; } = 0.1f;
		bool hasPath;
		Vector3 destination;
		public bool pathPending => false;
		public bool isOnNavMesh => true;

		public float remainingDistance
		{
			get
			{
				if (!hasPath)
				{
					return 0f;
				}
				Vector3 d = destination - transform.position;
				d.y = 0;
				return d.magnitude;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			return true;
		}

		public void ResetPath() => hasPath = false;

		void Move(float dt)
		{
			if (!hasPath)
			{
				return;
			}
			Vector3 pos = transform.position;
			Vector3 to = new Vector3(destination.x, pos.y, destination.z);
			Vector3 dir = to - pos;
			if (dir.sqrMagnitude > 1e-6f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), angularSpeed * dt);
			}
			// Unlike Unity's agent, this one ignores stoppingDistance and has no acceleration: it
			// moves at full speed until it reaches the destination itself, while Unity's agent
			// slows down and stops within stoppingDistance.
			transform.position = Vector3.MoveTowards(pos, to, speed * dt);
			if (remainingDistance <= 1e-4f)
			{
				hasPath = false;
			}
		}
	}
}
