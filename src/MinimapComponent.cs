/*
 * Attaches a minimap marker to the entity by instantiating the named prefab under the entity's
 * GameObject at its local origin, replacing any marker created before; a null or empty id leaves
 * the current marker in place.
 */
using UnityEngine;

public class MinimapComponent : EntityComponentBase
{
    #region Getters / Setters

    public GameObject MinimapGO { get; private set; }

    #endregion

    #region Public Methods

    public void SetMinimap(string prefabId)
    {
        if (string.IsNullOrEmpty(prefabId))
        {
	        return;
        }

        if (MinimapGO != null)
        {
	        GameObject.Destroy(MinimapGO);
        }

        GameObject goPrefab = Context.Me.AssetManager.GetPrefab("Prefabs/Entities/", prefabId);
        MinimapGO = GameObject.Instantiate(goPrefab);
        MinimapGO.name = prefabId;
        MinimapGO.transform.parent = Entity.GO.transform;
        MinimapGO.transform.localPosition = Vector3.zero;
    }

    #endregion
}
