using UnityEngine;

/// <summary>
/// Skeleton of the overrides a manager provides. Every body here is empty except Destroy.
/// </summary>
public class ManagerTemplate : ManagerBase
{
    public override void Initialize()
    {
        
    }

    /// <summary>
    /// Register events here, not in initialize function.
    /// Should call base.RegisterEvents() first.
    /// </summary>
    public override void RegisterEvents()
    {
        
    }

    /// <summary>
    /// Handle the event according the event id.
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="args"></param>
    public override void OnEvent(EventId eventId, GameEvent args)
    {

    }

    /// <summary>
    /// Called at Unity's Update
    /// </summary>
    public override void DoUpdate(float dt)
    {
        
    }

    /// <summary>
    /// Called at Unity's LateUpdate
    /// </summary>
    public override void DoLateUpdate(float dt)
    {
        
    }

    /// <summary>
    /// When unloading the scene, we should clear all the data, just as the constructor.
    /// </summary>
    public override void Destroy()
    {
        // Overriding Destroy methods end with base.Destroy(), as LevelManager does after releasing
        // its own data.
        base.Destroy();
    }
}
