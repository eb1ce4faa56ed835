/// <summary>
/// Holds the entity's data record, which other components read for flags such as capturable and
/// hireable.
/// </summary>
public class EntityComponent : EntityComponentBase {
    public EntityVO VO { get; set; }

    public EntityComponent () {

    }
}
