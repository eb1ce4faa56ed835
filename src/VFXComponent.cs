/*
 * Attaches a VFX prefab, chosen by a VfxVO id, under the entity and deactivates the entity once
 * the VO's duration has passed. The instance is created only once and reused on later Setup calls.
 */
using System;
using UnityEngine;

public class VFXComponent : EntityComponentBase
{
	public float LifeDuration
	{
		get;
		set;
	}
	private float durationTimer;
	public GameObject ViewGO
	{
		get;
		private set;
	}
	public override void Initialize()
	{
		this.durationTimer = 0f;
	}
	public override void DoUpdate(float dt)
	{
		if (!base.Entity.IsActive)
		{
			return;
		}
		// A negative duration keeps the effect alive indefinitely.
		if (this.LifeDuration < 0f)
		{
			return;
		}
		this.durationTimer += dt;
		if (this.durationTimer > this.LifeDuration)
		{
			// Resetting the timer lets a reused entity run its full duration again.
			this.durationTimer = 0f;
			base.Entity.DeactivateLite();
		}
	}
	public void Setup(string uid)
	{
		VfxVO vfxVO = BaseVO.GetVO<VfxVO>(uid);
		// Only the first Setup instantiates; later calls reparent and reset the same object with
		// the new duration.
		if (null == this.ViewGO)
		{
			GameObject prefab = Context.Me.AssetManager.GetPrefab("Prefabs/VFX/", vfxVO.Prefab);
			this.ViewGO = UnityEngine.Object.Instantiate<GameObject>(prefab);
			this.ViewGO.name = vfxVO.Id;
		}
		this.LifeDuration = vfxVO.Duration;
		this.ViewGO.transform.parent = base.Entity.GO.transform;
		this.ViewGO.transform.localPosition = Vector3.zero;
		this.ViewGO.transform.localRotation = Quaternion.identity;
	}
}
