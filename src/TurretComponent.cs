using UnityEngine;

/// <summary>
/// Turns the weapon's rotating object toward a valid target that is in weapon range.
/// </summary>
public class TurretComponent : EntityComponentBase
{
	public GameObject TurretGO
	{
		get;
		private set;
	}
	public override void Initialize()
	{
		this.TurretGO = Utils.FindGameObject(base.Entity.GO, "Turret");
	}
	public override void DoUpdate(float dt)
	{
		Entity entity = null;
		if (EntityUtils.GetValidTarget(base.Entity, ref entity))
		{
			WeaponComponent weaponComponent = base.Entity.Get<WeaponComponent>(ComponentType.WeaponComponent);
			if (weaponComponent.IsInWeaponRange(entity.Position))
			{
				Vector3 normalized = (entity.Position - base.Entity.Position).normalized;
				Quaternion quaternion = Quaternion.LookRotation(normalized, Vector3.up);
				Vector3 eulerAngles = quaternion.eulerAngles;
				// Pitch and roll are zeroed so the turret only turns around the vertical axis.
				eulerAngles.x = (eulerAngles.z = 0f);
				quaternion = Quaternion.Euler(eulerAngles);
				GameObject rotatingGOForWeapon = EntityUtils.GetRotatingGOForWeapon(base.Entity);
				// Turn speed is capped at 180 degrees per second.
				rotatingGOForWeapon.transform.rotation = Quaternion.RotateTowards(rotatingGOForWeapon.transform.rotation, quaternion, 180f * dt);
			}
		}
	}
	public override void Destroy()
	{
		this.TurretGO = null;
		base.Destroy();
	}
}
