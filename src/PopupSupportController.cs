/*
 * Opens on UISupportButtonClicked and fills in a title, localized text and a donate button priced
 * by DebugEngine. The ad button is shown only when DebugEngine enables ads for this popup.
 * Watching an ad replaces the text with thanks when the ad finished and with a skipped message
 * otherwise. Donating passes consumable number DONATION to DebugEngine. Exit hides the popup and
 * sends UIMainMenuPopupClosed.
 */
using UnityEngine.Advertisements;

/// <summary>
/// Support the developer: watch a rewarded ad, or buy a donation.
/// </summary>
public class PopupSupportController : PopupControllerBase
{
	/// <summary>
	/// The same consumable number is used for both the shown price and the purchase, so both refer
	/// to one product.
	/// </summary>
	private const int DONATION = 1;

	public override void Initialize()
	{
		base.Initialize();
		RegisterTextBox("Title");
		RegisterTextBox("SupportText");
		AddButtonHandler("WatchAdButton", OnWatchAdClicked);
		AddButtonHandler("DonateButton", OnDonateClicked);
		AddButtonHandler("Exit", OnExitClicked);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UISupportButtonClicked);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.UISupportButtonClicked)
		{
			Show(true);
			SetText("Title", DebugEngine.Instance.developerPopupTitle);
			SetText("SupportText", LocalizationManager.Instance.GetString("support_text"));
			ShowButton("WatchAdButton", DebugEngine.Instance.isAdsOnDeveloperPopupEnabled);
			// The price string is already display text rather than a string key, so localize is
			// false.
			SetButtonText("DonateButton", string.Format("{0} {1}", LocalizationManager.Instance.GetString("support_donate"), DebugEngine.Instance.GetConsumablePriceString(DONATION)), false);
		}
	}

	private void OnWatchAdClicked()
	{
		DebugEngine.Instance.ShowRewardedAd(OnAdShown);
	}

	private void OnAdShown(ShowResult result)
	{
		// Only ShowResult.Finished counts as watched; any other result shows the skipped text.
		SetText("SupportText", LocalizationManager.Instance.GetString(result == ShowResult.Finished ? "support_thanks" : "support_ad_skipped"));
	}

	private void OnDonateClicked()
	{
		DebugEngine.Instance.PurchaseConsumable(DONATION);
	}

	private void OnExitClicked()
	{
		Show(false);
		Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
	}
}
