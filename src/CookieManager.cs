/// <summary>
/// Creates one instance each of five event objects in its constructor and exposes them as
/// properties; only ResourceEvent can be replaced afterwards.
/// </summary>
public class CookieManager : ManagerBase
{
	public CookieManager()
    {
        AnimationVFXReceivedEvent = new AnimationVFXReceivedEvent();
        DamageReceivedEvent = new DamageReceivedEvent();
        StanceChangeEvent = new StanceChangeEvent();
        TargetSetEvent = new TargetSetEvent();
        ResourceEvent = new ResourceEvent();
    }

    public AnimationVFXReceivedEvent AnimationVFXReceivedEvent { get; private set; }
    public DamageReceivedEvent DamageReceivedEvent { get; private set; }
    public StanceChangeEvent StanceChangeEvent { get; private set; }
    public TargetSetEvent TargetSetEvent { get; private set; }
    /// <summary>
    /// Unlike the other four properties, this setter is public.
    /// </summary>
    public ResourceEvent ResourceEvent { get; set; }
}
