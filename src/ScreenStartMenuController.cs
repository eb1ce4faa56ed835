/*
 * Drives the start menu: wires its buttons, shows or hides them as a group, and asks for
 * confirmation before a new game overwrites an existing save. Most handlers close the popup, hide
 * the menu buttons and send a UI event so another screen takes over; that screen's closed event
 * brings the buttons back. Button visibility depends on platform, save file, purchase and remote
 * settings state, and is recomputed when the related events arrive. A debug text box collects
 * recent lines, but only in editor, debug, test or IAP-verification builds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScreenStartMenuController : ScreenControllerBase
{
	private Sequence overwritePopupSequence;

	private GameObject overwritePopupGo;

	/// <summary>
	/// Last value passed to ShowButtons; RefreshAdsButton reads it so the remove-ads button only
	/// appears while the rest of the menu is shown.
	/// </summary>
	private bool lastShowSet;

	/// <summary>
	/// Rolling buffer of debug lines, capped at ten by ShowDebugText.
	/// </summary>
	private List<string> debugTextList = new List<string>();

	/// <summary>
	/// Makes the delayed support popup open at most once per controller instance.
	/// </summary>
	private bool hasShownSupportPopupAutomatically;

	public override void Initialize()
	{
		overwritePopupSequence = null;
		lastShowSet = false;
		AddButtonHandler("UnlockAllHeroesButton", OnUnlockAllClicked);
		AddButtonHandler("AvailableOniOS", OnAvailableOniOSClicked);
		AddButtonHandler("ContinueGame", OnContinueGameClicked);
		AddButtonHandler("Start", OnStartClicked);
		AddButtonHandler("Options", OnOptionsClicked);
		AddButtonHandler("Language", OnLanguageClicked);
		AddButtonHandler("LeaderBoard", OnLeaderboardClicked);
		AddButtonHandler("RateGame", OnRateGameClicked);
		AddButtonHandler("QuitGame", OnQuitGameClicked);
		AddButtonHandler("Achievements", OnAchievementsClicked);
		AddButtonHandler("FacebookButton", OnFacebookButton);
		AddButtonHandler("TwitterButton", OnTwitterButton);
		AddButtonHandler("WeGamerIconButton", OnWegamerIconButton);
		AddButtonHandler("YesNewGame", OnYesNewGameClicked);
		AddButtonHandler("CancelOverwriteGamePopupButton", OnCancelOverwriteGamePopupClicked);
		AddButtonHandler("SupportButton", OnSupportButtonClicked);
		AddButtonHandler("HeroesButton", OnHeroesButtonClicked);
		AddButtonHandler("ShowTipsButton", OnShowTipsButtonClicked);
		AddButtonHandler("RemoveAdsButton", OnRemoveAdsButtonClicked);
		RegisterTextBox("DebugText");
		// Passing null adds no line but still writes the current buffer into the text box.
		ShowDebugText(null);
		overwritePopupGo = RegisterGameObject("OverwriteGamePopup");
		// RegisterGameObject must come first, since ShowOverwritePopup uses the stored object; the
		// popup starts hidden.
		ShowOverwritePopup(false);
		ShowButtons(true);
		RefreshGameCenterButtonsVisibility();
		CheckIfUnlockedVersion();
	}

	private void OnUnlockAllClicked()
	{
		DebugEngine.Instance.PurchaseAllIAPCharacters();
	}

	private void OnAvailableOniOSClicked()
	{
		string url = "https://app.example/ios";
		Application.OpenURL(url);
	}

	private void OnShowTipsButtonClicked()
	{
		// Closing the popup and hiding the menu buttons before sending the event leaves the next
		// screen alone on top; UIMainMenuPopupClosed restores the buttons.
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UITipsStrategiesButtonClicked);
	}

	private void OnRemoveAdsButtonClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UIRemoveAdsButtonClicked);
	}

	private void OnTwitterButton()
	{
		string url = "https://twitter.com/example_studio";
		// iPhone players get an app-scheme link in place of the web address.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = "twitter:///user?screen_name=example_studio";
		}
		Application.OpenURL(url);
	}

	private void OnWegamerIconButton()
	{
		string url = "http://links.example/wegamers";
		Application.OpenURL(url);
	}

	private void OnFacebookButton()
	{
		string url = "https://www.facebook.com/examplegamepage/";
		Application.OpenURL(url);
	}

	private void OnHeroesButtonClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UIHeroesButtonClicked);
	}

	private void RefreshGameCenterButtonsVisibility()
	{
		ShowButton("Achievements", ShouldShowGameCenterAchievementButton());
		ShowButton("LeaderBoard", ShouldShowGameCenterLeaderboardButton());
	}

	private void OnUnlockFullVersionIAPClicked()
	{
		if (!DebugEngine.Instance.IsUnlockedVersion())
		{
			DebugEngine.Instance.PurchaseFullVersion();
			SetUnlockFullVersionIAPButtonState("unlocking...", false);
		}
	}

	private void SetUnlockFullVersionIAPButtonState(string text, bool enabled)
	{
	}

	private void OnSupportButtonClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UISupportButtonClicked);
	}

	public override void Show(bool show)
	{
		base.Show(show);
		if (show)
		{
			// Each time the menu is shown, the unlock button state is refreshed from the current
			// purchase status.
			bool isUnlocked = DebugEngine.Instance.IsUnlockedVersion();
			SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !isUnlocked);
		}
	}

	private IEnumerator ShowSupportPopupAutomatically()
	{
		// Waits one second, then opens the support screen through the same path as its button,
		// unless this already ran.
		yield return new WaitForSeconds(1f);
		if (!hasShownSupportPopupAutomatically)
		{
			hasShownSupportPopupAutomatically = true;
			OnSupportButtonClicked();
		}
		yield return null;
	}

	private void OnQuitGameClicked()
	{
		Application.Quit();
	}

	private void OnRateGameClicked()
	{
		Engine.Instance.ManageriOS.OpenRatingPage();
	}

	private void OnAchievementsClicked()
	{
		Engine.Instance.ManageriOS.ShowAchievements();
	}

	private void OnLeaderboardClicked()
	{
		Engine.Instance.ManageriOS.ShowLeaderBoard();
	}

	private void OnYesNewGameClicked()
	{
		// Fades out the confirmation first, then hides the buttons and requests the
		// single/multiplayer popup.
		AnimateOverwritePopup(false);
		ShowNewGamePopup();
	}

	private void ShowNewGamePopup()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UISingleMultiplayerPopupRequested);
	}

	private void OnCancelOverwriteGamePopupClicked()
	{
		AnimateOverwritePopup(false);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.AllManagersInitialized);
		ObserveEvent(EventId.UIMainMenuPopupClosed);
		ObserveEvent(EventId.UIMainMenuPopupShown);
		ObserveEvent(EventId.RemoteSettingsUpdated);
		ObserveEvent(EventId.AppFreeVersionUnlocked);
		ObserveEvent(EventId.IAPTypeUnlocked);
		ObserveEvent(EventId.IAPPurchaseInProgress);
		ObserveEvent(EventId.IAPPurchaseSuccess);
		ObserveEvent(EventId.ShowDebugText);
	}

	private void ShowDebugText(string text)
	{
		// Lines are accepted only in the editor, in debug builds, in builds ManageriOS reports as
		// test builds, or while IAP verification testing is on; elsewhere the call returns without
		// touching the text box.
		if (!Application.isEditor && !Engine.Instance.ManageriOS.IsATestflightBuild() && !Debug.isDebugBuild && !DebugEngine.Instance.isTestingIAPVerification)
		{
			return;
		}
		if (!string.IsNullOrEmpty(text))
		{
			debugTextList.Add(text);
		}
		// Adding an eleventh line drops the oldest, keeping the last ten; with a null text nothing
		// is added, so at most one line is removed per call.
		if (debugTextList.Count > 10)
		{
			debugTextList.RemoveAt(0);
		}
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string debugText in debugTextList)
		{
			stringBuilder.AppendLine(debugText);
		}
		SetText("DebugText", stringBuilder.ToString());
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
		case EventId.AppFreeVersionUnlocked:
		case EventId.IAPTypeUnlocked:
			CheckIfUnlockedVersion();
			break;
		case EventId.IAPPurchaseInProgress:
			CheckIfUnlockedVersion();
			break;
		case EventId.IAPPurchaseSuccess:
			CheckIfUnlockedVersion();
			break;
		case EventId.UIMainMenuPopupClosed:
			ShowButtons(true);
			break;
		case EventId.UIMainMenuPopupShown:
			ShowButtons(false);
			break;
		case EventId.AllManagersInitialized:
		{
			// Here ContinueGame follows only the save file, not whether the menu buttons are
			// currently shown.
			bool show = Context.Me.SaveGameManager.DoesSaveFileExist();
			ShowButton("ContinueGame", show);
			break;
		}
		case EventId.ShowDebugText:
			ShowDebugText(args.StringValue);
			break;
		case EventId.RemoteSettingsUpdated:
			// Remote settings can change the ads and achievement/leaderboard flags, so those
			// buttons are recomputed.
			RefreshAdsButton();
			RefreshGameCenterButtonsVisibility();
			break;
		}
	}

	private void CheckIfIAPNonConsumableUnlocked()
	{
	}

	private void CheckIfUnlockedVersion()
	{
		// The unlock-all button needs a mobile free version that still lacks some IAP characters.
		ShowButton("UnlockAllHeroesButton", !DebugEngine.Instance.IsAllIAPUnlocked() && Utils.IsMobilePlatform() && DebugEngine.Instance.IsFreeVersion);
		bool isUnlocked = DebugEngine.Instance.IsUnlockedVersion();
		SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !isUnlocked);
	}

	private string GetUnlockButtonText()
	{
		return string.Format("unlock {0}", DebugEngine.Instance.GetUnlockIAPPriceString());
	}

	private void RefreshAdsButton()
	{
		bool isAdsEnabled = DebugEngine.Instance.isAdsEnabled;
		// Remove-ads needs a mobile free version with ads enabled and not yet removed, and the
		// menu buttons currently shown.
		ShowButton("RemoveAdsButton", DebugEngine.Instance.IsFreeVersion && Utils.IsMobilePlatform() && !DebugEngine.Instance.HasRemovedAd() && lastShowSet && isAdsEnabled);
	}

	private void OnContinueGameClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIResumeGameClicked);
	}

	private void OnLanguageClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuLanguageClicked);
	}

	private void OnOptionsClicked()
	{
		ClosePopups();
		ShowButtons(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuOptionsClicked);
	}

	private void ShowButtons(bool show)
	{
		lastShowSet = show;
		bool saveFileExists = Context.Me.SaveGameManager.DoesSaveFileExist();
		// Continue only appears when a save file exists.
		ShowButton("ContinueGame", show && saveFileExists);
		ShowButton("Start", show);
		ShowButton("Options", show);
		ShowButton("Language", show);
		ShowButton("RateGame", show);
		ShowButton("SupportButton", show);
		ShowButton("HeroesButton", show);
		ShowButton("ShowTipsButton", show);
		ShowButton("TwitterButton", show);
		ShowButton("FacebookButton", show);
		ShowButton("WeGamerIconButton", show && Utils.IsMobilePlatform());
		RefreshAdsButton();
		bool showAvailableOniOS = true;
		ShowButton("AvailableOniOS", show && Utils.IsMobilePlatform() && showAvailableOniOS);
		// Quit is shown on non-mobile platforms only.
		ShowButton("QuitGame", show && Utils.IsNonMobilePlatform());
		ShowButton("UnlockAllHeroesButton", show && Utils.IsMobilePlatform() && !DebugEngine.Instance.IsAllIAPUnlocked() && DebugEngine.Instance.IsFreeVersion);
		// These later calls override the earlier ones for SupportButton and RateGame, so both end
		// up visible only on mobile platforms.
		ShowButton("SupportButton", show && Utils.IsMobilePlatform());
		ShowButton("RateGame", show && Utils.IsMobilePlatform());
		// Achievements and LeaderBoard combine the menu state with the same checks
		// RefreshGameCenterButtonsVisibility uses.
		ShowButton("Achievements", show && ShouldShowGameCenterAchievementButton());
		ShowButton("LeaderBoard", show && ShouldShowGameCenterLeaderboardButton());
	}

	private bool ShouldShowGameCenterAchievementButton()
	{
		// Android always hides the button; elsewhere it needs a mobile platform and either the
		// remote flag or a test build.
		if (Application.platform == RuntimePlatform.Android)
		{
			return false;
		}
		return (DebugEngine.Instance.showAchievementsButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();
	}

	private bool ShouldShowGameCenterLeaderboardButton()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return false;
		}
		return (DebugEngine.Instance.showLeaderboardButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();
	}

	private void ClosePopups()
	{
		// Only an open popup is animated out, so any handler can call ClosePopups without checking
		// first.
		if (overwritePopupGo.activeSelf)
		{
			AnimateOverwritePopup(false);
		}
	}

	private void OnStartClicked()
	{
		bool saveFileExists = Context.Me.SaveGameManager.DoesSaveFileExist();
		// With an existing save the player must confirm overwriting it; otherwise the new-game
		// popup opens directly.
		if (saveFileExists)
		{
			AnimateOverwritePopup(true);
		}
		else
		{
			ShowNewGamePopup();
		}
	}

	private void AnimateOverwritePopup(bool show)
	{
		if (show)
		{
			// Other popups are closed before this one fades in.
			ClosePopups();
		}
		// The sequence field is passed by reference so the tween helper can update the stored
		// sequence; ShowOverwritePopup is the callback it receives for toggling the object.
		TweenUtils.AnimateFadeInOut(show, ref overwritePopupSequence, overwritePopupGo, ShowOverwritePopup);
	}

	private void ShowOverwritePopup(bool show)
	{
		overwritePopupGo.SetActive(show);
	}
}
