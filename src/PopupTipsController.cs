/// <summary>
/// Tips and strategies for playing.
/// </summary>
public class PopupTipsController : PopupControllerBase
{
	public override void Initialize()
	{
		base.Initialize();
		RegisterTextBox("TipsText");
		AddButtonHandler("Exit", OnExitClicked);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UITipsStrategiesButtonClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.UITipsStrategiesButtonClicked)
		{
			Show(true);
			// The text is set again from its localized key each time the popup opens, not at
			// initialize.
			SetText("TipsText", LocalizationManager.Instance.GetString("tips_text"));
		}
	}

	private void OnExitClicked()
	{
		Show(false);
		// The popup is hidden first, then UIMainMenuPopupClosed is sent, as the other main-menu
		// popups do on exit.
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
	}
}
