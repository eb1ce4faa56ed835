using UnityEngine.UI;

/// <summary>
/// Music, sound and shadows on or off, kept as preferences by the managers that own them.
/// </summary>
public class PopupOptionsController : PopupControllerBase
{
	private Toggle musicToggle;
	private Toggle sfxToggle;
	private Toggle shadowsToggle;

	public override void Initialize()
	{
		base.Initialize();
		AddButtonHandler("Exit", OnExitClicked);
		musicToggle = RegisterGameObject("MusicToggle").GetComponent<Toggle>();
		sfxToggle = RegisterGameObject("SFXToggle").GetComponent<Toggle>();
		shadowsToggle = RegisterGameObject("ShadowsToggle").GetComponent<Toggle>();
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UIMainMenuOptionsClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.UIMainMenuOptionsClicked)
		{
			Show(true);
		}
	}

	/// <summary>
	/// The toggles show the current settings; flipping one asks its manager to switch.
	/// </summary>
	public override void Show(bool show)
	{
		base.Show(show);
		if (!show)
		{
			return;
		}
		SetToggle(musicToggle, Context.Me.FXManager.IsMusicOn, EventId.ToggleMusicOnOff);
		SetToggle(sfxToggle, Context.Me.FXManager.IsSFXOn, EventId.ToggleSFXOnOff);
		SetToggle(shadowsToggle, Context.Me.DayNightManager.IsShadowsOn, EventId.ToggleShadowsOnOff);
	}

	private void SetToggle(Toggle toggle, bool isOn, EventId toggleEvent)
	{
		toggle.onValueChanged.RemoveAllListeners();
		toggle.isOn = isOn;
		toggle.onValueChanged.AddListener(value => Context.Me.EventManager.SendEvent(toggleEvent));
	}

	private void OnExitClicked()
	{
		Show(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
	}
}
