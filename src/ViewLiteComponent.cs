/*
 * A lighter view holder that instantiates the named entity prefab once and parents it at the
 * entity's origin. It has no distance culling, no event handling and no Rigidbody.
 */
using System;
using UnityEngine;

public class ViewLiteComponent : EntityComponentBase
{
    public GameObject ViewGO { get; private set; }

    public string AssetId { get; private set; }

    public void SetView(string assetId)
    {
        this.AssetId = assetId;
        // Later calls keep the first instance, update AssetId and only re-parent it.
        if (this.ViewGO == null)
        {
            GameObject prefab = Context.Me.AssetManager.GetPrefab("Prefabs/Entities/", assetId);
            this.ViewGO = UnityEngine.Object.Instantiate<GameObject>(prefab);
            this.ViewGO.name = assetId;
        }
        this.ViewGO.transform.parent = base.Entity.GO.transform;
        this.ViewGO.transform.localPosition = Vector3.zero;
        this.ViewGO.transform.localRotation = Quaternion.identity;
    }
}
