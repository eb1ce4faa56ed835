/*
 * Finds the "Turret" child object and, while the entity has a valid target within weapon range,
 * turns the weapon's rotating object toward it around the vertical axis only.
 */
using UnityEngine;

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
		Entity target = null;
		if (EntityUtils.GetValidTarget(base.Entity, ref target))
		{
			WeaponComponent weaponComponent = base.Entity.Get<WeaponComponent>(ComponentType.WeaponComponent);
			if (weaponComponent.IsInWeaponRange(target.Position))
			{
				Vector3 direction = (target.Position - base.Entity.Position).normalized;
				Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);
				Vector3 eulerAngles = targetRotation.eulerAngles;
				// Zeroing pitch and roll leaves only the yaw, so the turret never tilts toward
				// targets above or below it.
				eulerAngles.x = (eulerAngles.z = 0f);
				targetRotation = Quaternion.Euler(eulerAngles);
				GameObject rotatingGOForWeapon = EntityUtils.GetRotatingGOForWeapon(base.Entity);
				// Turns at most 180 degrees per second: with dt 0.02 the step is 3.6 degrees.
				rotatingGOForWeapon.transform.rotation = Quaternion.RotateTowards(rotatingGOForWeapon.transform.rotation, targetRotation, 180f * dt);
			}
		}
	}
	public override void Destroy()
	{
		this.TurretGO = null;
		base.Destroy();
	}
}
