/*
 * Managers bind themselves to the GameObject they're added to.
 */
using UnityEngine;

public abstract class ManagerBase : GameComponentBase
{
    public override void OnAddedToContainer(GameObject parentGO)
    {
        base.OnAddedToContainer(parentGO);
        SetGO(parentGO);
    }
}
