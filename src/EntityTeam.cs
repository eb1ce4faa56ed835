using System.Collections.Generic;

/// <summary>
/// The entities of one team. They are updated together once the team's skip time has passed,
/// with the time gathered since their last update.
/// </summary>
public class EntityTeam
{
	private readonly float updateSkipTime;
	private float timeSinceUpdate;
	private float timeSinceLateUpdate;

	public EntityTeam(TeamID team, float updateSkipTime)
	{
		TeamId = team;
		this.updateSkipTime = updateSkipTime;
		EntityList = new List<Entity>();
	}

	public TeamID TeamId { get; private set; }

	public List<Entity> EntityList { get; private set; }

	public void Update(float dt)
	{
		timeSinceUpdate += dt;
		if (timeSinceUpdate < updateSkipTime)
		{
			return;
		}

		// Entities may leave the team while it updates.
		Entity[] entities = EntityList.ToArray();
		for (int i = 0; i < entities.Length; i++)
		{
			entities[i].DoUpdate(timeSinceUpdate);
		}
		timeSinceUpdate = 0;
	}

	public void LateUpdate(float dt)
	{
		timeSinceLateUpdate += dt;
		if (timeSinceLateUpdate < updateSkipTime)
		{
			return;
		}

		Entity[] entities = EntityList.ToArray();
		for (int i = 0; i < entities.Length; i++)
		{
			entities[i].DoLateUpdate(timeSinceLateUpdate);
		}
		timeSinceLateUpdate = 0;
	}

	public void Destroy()
	{
		EntityList.Clear();
	}
}
