using UnityEngine;

public class EntityVFXFactory : EntityFactory
{
	// called once when entity is created
	public static void SetupNewEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		entity.Add<VFXComponent>(ComponentType.VFXComponent);
	}

	// called every time entity is acquired from pool
	public static void ConfigureVFXEntity(Entity entity, string uid, TeamID teamId, object cookie = null)
	{
		// The identifier decides which effect is prepared, and it is set again on every acquire
		// from the pool.
		entity.Get<VFXComponent>(ComponentType.VFXComponent).Setup(uid);
	}
}
