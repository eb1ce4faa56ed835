/// <summary>
/// A popup: hidden until something opens it.
/// </summary>
public abstract class PopupControllerBase : ScreenControllerBase
{
	protected PopupControllerBase() : base()
	{
	}

	public override void Initialize()
	{
		Show(false);
	}

	/// <summary>
	/// Opening a popup plays its sound.
	/// </summary>
	public override void Show(bool show)
	{
		if (show && !IsVisible)
		{
			Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIPopup");
		}
		base.Show(show);
	}
}
