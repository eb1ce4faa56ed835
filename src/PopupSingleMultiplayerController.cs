/// <summary>
/// After Start: play alone, choosing the mode next, or online against another player.
/// </summary>
public class PopupSingleMultiplayerController : PopupControllerBase
{
	public override void Initialize()
	{
		base.Initialize();
		AddButtonHandler("SinglePlayer", OnSinglePlayerClicked);
		AddButtonHandler("Multiplayer", OnMultiplayerClicked);
		AddButtonHandler("Exit", OnExitClicked);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UISingleMultiplayerPopupRequested);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.UISingleMultiplayerPopupRequested)
		{
			Show(true);
			ShowButton("Multiplayer", DebugEngine.Instance.isMultiplayerEnabled);
		}
	}

	private void OnSinglePlayerClicked()
	{
		Show(false);
		// A connection left open by an earlier Multiplayer would make the match an online one.
		MultiplayerManager.Instance.Disconnect();
		Context.Me.EventManager.SendEvent(EventId.UINewGamePopupRequested);
	}

	private void OnMultiplayerClicked()
	{
		Show(false);
		// Online the mode is village against village; the hero is chosen next, and choosing it
		// opens the connection.
		MultiplayerManager.Instance.Connect();
		Context.Me.EventManager.SendEvent(EventId.UIGameModeChosen);
	}

	private void OnExitClicked()
	{
		Show(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
	}
}
