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
}
