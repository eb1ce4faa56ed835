/// <summary>
/// An entity component with no state or behavior of its own.
/// </summary>
public class EntityDebugInfoComponent : EntityComponentBase {
    public EntityDebugInfoComponent () {

    }
}
