/*
 * Runs the hero selection popup. Fourteen button-name/character-id pairs are fixed in the
 * constructor, and one refresh pass, CheckIfUnlockedVersion, sets each button's visibility, text
 * and color from unlock state, ad-watch progress and three mode flags. Incoming events set those
 * flags before showing the popup, and they also track which local heroes are alive. A click on a
 * character either starts a game, spawns the hero into a running game, or starts a purchase if the
 * character is still locked. Watching rewarded ads counts toward unlocking some characters, and a
 * countdown in the update loop re-enables the ad buttons after each press.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class PopupChooseCharacterController : PopupControllerBase
{
	private Color buyButtonColor = new Color(188,0,89,255); 
	private Color chooseButtonColor = new Color(119,152,65,255);
	
	/// <summary>
	/// Set by the event that opens the popup: true only when it was opened from the in-game HUD,
	/// where a click spawns a hero instead of starting a game.
	/// </summary>
	private bool isInGameMode;
	/// <summary>
	/// When false, the popup is a gallery: choose buttons for free and unlocked characters are
	/// hidden.
	/// </summary>
	private bool showChooseButton;
	/// <summary>
	/// True only in the remove-ads view, which hides the Druid, Gypsy and King entries and every
	/// watch-ad button.
	/// </summary>
	private bool showOnlyCharactersThatRemovesAds;

	private ScrollRect scrollRect;
	
	/// <summary>
	/// Seconds left before EnableDisableWatchAdButtons(true) runs again; 0 or below means no
	/// countdown is running.
	/// </summary>
	private float disableWatchAdButtonsTimer;

	/// <summary>
	/// Reverse lookup used by ShouldShowChooseButtonInGameMode to map a button name to the
	/// character whose spawn flag it checks.
	/// </summary>
	private Dictionary<string, string> buttonToCharIdDict;
	private Dictionary<string, string> charIdToButtonDict;
	private HashSet<string> charIdHashSet;
	private List<string> charIdList;
	/// <summary>
	/// True while a hero of that type on the local team has been initialized and not yet died; keys
	/// are only the mapped character ids.
	/// </summary>
	private Dictionary<string, bool> charIdSpawnCheckDict;
	
	/// <summary>
	/// Every mapping goes through AddButtonToCharacterMapping, so the set, the list and all three
	/// dictionaries hold the same fourteen characters.
	/// </summary>
	public PopupChooseCharacterController()
	{
		charIdToButtonDict = new Dictionary<string, string>();
		buttonToCharIdDict = new Dictionary<string, string>();
		charIdSpawnCheckDict = new Dictionary<string, bool>();
		charIdHashSet = new HashSet<string>();
		charIdList = new List<string>(20);	
		
		AddButtonToCharacterMapping("ChooseChief", "charPlayer");
		AddButtonToCharacterMapping("ChoosePeasant", "charPlayerPeasantWarrior");
		AddButtonToCharacterMapping("ChooseKing", "charPlayerKing");
		AddButtonToCharacterMapping("ChooseDruid", "charPlayerDruid");
		AddButtonToCharacterMapping("ChooseWizard", "charWizard");
		AddButtonToCharacterMapping("ChooseQueen", "charPlayerQueen");
		AddButtonToCharacterMapping("ChooseWitch", "charPlayerWitch");
		AddButtonToCharacterMapping("ChooseSamurai", "charPlayerSamurai");
		AddButtonToCharacterMapping("ChooseCannonWagon", "charCannonVehicle");
		AddButtonToCharacterMapping("ChooseDragon", "charPlayerDragonUnka");
		AddButtonToCharacterMapping("ChooseCopter", "charFlyingDroneVehicle");
		AddButtonToCharacterMapping("ChooseGypsy", "charPlayerGypsy");
		AddButtonToCharacterMapping("ChoosePirateCaptain", "charPlayerPirateCaptainGun");
		AddButtonToCharacterMapping("ChooseNinja", "charPlayerNinja");
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so a duplicate button name or character id makes
	/// construction fail. Every new spawn flag starts false.
	/// </summary>
	private void AddButtonToCharacterMapping(string buttonName, string characterId)
	{
		charIdHashSet.Add(characterId);
		charIdList.Add(characterId);
		charIdSpawnCheckDict.Add(characterId, false);
		charIdToButtonDict.Add(characterId, buttonName);
		buttonToCharIdDict.Add(buttonName, characterId);
	}
	
	
	/// <summary>
	/// Walking charIdList lets the dictionary values be overwritten without enumerating the
	/// dictionary itself.
	/// </summary>
	private void ResetCharacterSpawnDict()
	{
		for (int i=0; i<charIdList.Count; i++)
		{			
			string charId = charIdList[i];
			charIdSpawnCheckDict[charId] = false;
		}
	}

	
	public override void Initialize()
	{
		ResetCharacterSpawnDict();
		
		isInGameMode = false;
		showChooseButton = true;
		showOnlyCharactersThatRemovesAds = false;
		
		disableWatchAdButtonsTimer = 0;
		
		// Replaces the field initializer values with colors parsed from hex strings; these are the
		// colors RefreshPremiumCharButton paints on buy and choose buttons.
		ColorUtility.TryParseHtmlString("#BC0059FF", out buyButtonColor);
		ColorUtility.TryParseHtmlString("#779841FF", out chooseButtonColor);
		
		GameObject scrollViewGo = RegisterGameObject("ScrollView");
		scrollRect = scrollViewGo.GetComponent<ScrollRect>();
		
		// Only Chief and Peasant have plain choose handlers; every other character goes through
		// TrySelectPremiumCharacter, which buys when locked and chooses when unlocked.
		AddButtonHandler("UnlockAllHeroesButton", OnUnlockAllClicked);
		AddButtonHandler("ChooseChief", OnChooseChiefClicked);
		AddButtonHandler("ChoosePeasant", OnChoosePeasantClicked);
		AddButtonHandler("ChooseKing", OnUnlockKingClicked);
		AddButtonHandler("ChooseDruid", OnUnlockDruidClicked);
		AddButtonHandler("ChooseWizard", OnUnlockWizardClicked);
		AddButtonHandler("ChooseQueen", OnUnlockQueenClicked);
		AddButtonHandler("ChooseWitch", OnUnlockWitchClicked);
		AddButtonHandler("ChooseSamurai", OnUnlockSamuraiClicked);
		AddButtonHandler("ChooseCannonWagon", OnUnlockCannonWagonClicked);
		AddButtonHandler("ChooseDragon", OnUnlockDragonClicked);
		AddButtonHandler("ChooseCopter", OnUnlockCopterClicked);
		AddButtonHandler("ChooseGypsy", OnUnlockGypsyClicked);
		AddButtonHandler("ChoosePirateCaptain", OnUnlockPirateCaptainClicked);
		AddButtonHandler("ChooseNinja", OnUnlockNinjaClicked);
		AddButtonHandler("PeasantRateGame", OnPeasantRateButtonClicked);

		// Only six characters have a watch-ad button, and each one needs a matching callback
		// below.
		AddButtonHandler("WatchAdsDruid", OnWatchAdsDruidClicked);
		AddButtonHandler("WatchAdsWizard", OnWatchAdsWizardClicked);
		AddButtonHandler("WatchAdsQueen", OnWatchAdsQueenClicked);
		AddButtonHandler("WatchAdsWitch", OnWatchAdsWitchClicked);
		AddButtonHandler("WatchAdsGypsy", OnWatchAdsGypsyClicked);
		AddButtonHandler("WatchAdsKing", OnWatchAdsKingClicked);

		AddButtonHandler("Exit", ClosePopup);
		
		// These labels are only shown or hidden later, by RefreshAdsTextHelper.
		RegisterGameObject("RemoveAdsTextWizard");
		RegisterGameObject("RemoveAdsTextQueen");
		RegisterGameObject("RemoveAdsTextWitch");
		RegisterGameObject("RemoveAdsTextSamurai");
		RegisterGameObject("RemoveAdsTextCannonWagon");
		RegisterGameObject("RemoveAdsTextDragon");
		RegisterGameObject("RemoveAdsTextPirateCaptain");
		RegisterGameObject("RemoveAdsTextNinja");
		RegisterGameObject("RemoveAdsTextCopter");
		RegisterTextBox("PopupText");

		// Runs last, after every name it refers to has been passed to the registration calls
		// above.
		CheckIfUnlockedVersion();
	}
	
	private void OnUnlockAllClicked()
	{
		DebugEngine.Instance.PurchaseAllIAPCharacters();
	}

	private void OnChooseChiefClicked()
	{
		SetPlayerIdAndSendEvent("charPlayer");
	}

	/// <summary>
	/// The peasant is unlocked before the rating page opens, so the unlock does not depend on what
	/// happens on that page. The rate button is then swapped for the choose button.
	/// </summary>
	private void OnPeasantRateButtonClicked()
	{		
		DebugEngine.Instance.UnlockPeasant();
		Analytics.CustomEvent("Character-Peasant-Rate-To-Unlock");
		Engine.Instance.ManageriOS.OpenRatingPage();
		ShowButton("PeasantRateGame", false);
		ShowFreeCharacter("ChoosePeasant", true);
	}
	
	private void OnChoosePeasantClicked()
	{
		SetPlayerIdAndSendEvent("charPlayerPeasantWarrior");
	}
		
	/// <summary>
	/// In the HUD during a running game, the click spawns a hero; anywhere else, including the HUD
	/// before the game has started, it starts a new game with this character.
	/// </summary>
	private void SetPlayerIdAndSendEvent(string playerId)
	{
		if (isInGameMode && Context.Me.GameplayManager.HasGameStarted())
		{
			SpawnUnit(playerId);	
		}
		else
		{
			StartGame(playerId);
		}
	}

	/// <summary>
	/// The spawn itself happens in whatever handles UnitHeroButtonClicked; this popup only forwards
	/// the character id and closes.
	/// </summary>
	private void SpawnUnit(string playerId)
	{
		Context.Me.EventManager.SendEvent(EventId.UnitHeroButtonClicked, playerId);
		ClosePopup();
	}

	private void StartGame(string playerId)
	{
		// Player contexts must exist before GetPlayer and GetMainPlayer are called below.
		Context.Me.PlayerContextManager.CreatePlayerContexts();   
		
		// An enemy boss is picked only for multi-village, non-multiplayer modes.
		if ( (Context.Me.GameplayManager.GameModeObject.HasMultipleVillages())
			  && (!Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode()))
		{
			string[] bossCharacters = { "charPlayerGreyWizard", "charPlayerDarkQueen" };

			// only in hard mode, Dark queen allowed
			if (!Context.Me.GameplayManager.IsDifficultyHard())
			{
				bossCharacters = new string[] { "charPlayerKnightBoss" };
			}
			
			// Random.Range with ints excludes the upper bound, so the index is always valid: in
			// hard mode 0 or 1 picks one of two bosses, otherwise it is always 0.
			string bossCharacterId = bossCharacters[UnityEngine.Random.Range(0, bossCharacters.Length)];
			Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).PlayerManager.SetPlayerId(bossCharacterId);
		}

		// Stored in both branches, so the multiplayer path can use the choice after connecting.
		Context.Me.PlayerContextManager.SelectedPlayerId = playerId;
		
		// In single-player the popup stays open here; the GameStarted event closes it later.
		if (!Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
		{
			Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.SetPlayerId(playerId);
			Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked);
		}
		else
		{
			// The multiplayer path closes the popup and then reconnects from scratch before asking
			// for the connection popup.
			ClosePopup();
			MultiplayerManager.Instance.Disconnect();
			MultiplayerManager.Instance.Connect();  
			Context.Me.EventManager.SendEvent(EventId.UIMultiplayerConnectionPopupRequested);  
		}

	}

	/// <summary>
	/// Each premium handler pairs a character id with its IAP type; the two strings must agree with
	/// those used in CheckIfUnlockedVersion and RefreshAdsText.
	/// </summary>
	private void OnUnlockKingClicked()
	{
		TrySelectPremiumCharacter("charPlayerKing", "Player_King");
	}

	private void OnUnlockDruidClicked()
	{
		TrySelectPremiumCharacter("charPlayerDruid", "Player_Druid");
	}

	private void OnUnlockGypsyClicked()
	{
		TrySelectPremiumCharacter("charPlayerGypsy", "Player_Gypsy_10");
	}

	private void OnUnlockPirateCaptainClicked()
	{
		TrySelectPremiumCharacter("charPlayerPirateCaptainGun", "Player_PirateCaptain_4441");
	}

	private void OnUnlockNinjaClicked()
	{
		TrySelectPremiumCharacter("charPlayerNinja", "Player_Ninja_555");
	}

	private void OnUnlockWizardClicked()
	{
		TrySelectPremiumCharacter("charWizard", "Player_Wizard");
	}

	private void OnUnlockQueenClicked()
	{
		TrySelectPremiumCharacter("charPlayerQueen", "Player_Queen");
	}

	private void OnUnlockWitchClicked()
	{
		TrySelectPremiumCharacter("charPlayerWitch", "Player_Witch_22");
	}

	private void OnUnlockSamuraiClicked()
	{
		TrySelectPremiumCharacter("charPlayerSamurai", "Player_Samurai_144");
	}

	private void OnUnlockCannonWagonClicked()
	{
		TrySelectPremiumCharacter("charCannonVehicle", "Player_Cannon_Wagon_444");
	}

	private void OnUnlockDragonClicked()
	{
		TrySelectPremiumCharacter("charPlayerDragonUnka", "Player_Dragon_343");
	}

	private void OnUnlockCopterClicked()
	{
		TrySelectPremiumCharacter("charFlyingDroneVehicle", "Player_FlyingCopter_44");
	}

	/// <summary>
	/// A button is enabled only if character ads are switched on, the popup is not in the
	/// remove-ads view, enable is true, and that character is still locked. Calling with false
	/// disables all six regardless of the other conditions.
	/// </summary>
	private void EnableDisableWatchAdButtons(bool enable)
	{
		SetButtonEnabled("WatchAdsDruid", DebugEngine.Instance.showCharacterAdsButton
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false) 
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Druid"));
		
		SetButtonEnabled("WatchAdsGypsy", DebugEngine.Instance.showCharacterAdsButton 
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false) 
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Gypsy_10"));
		
		SetButtonEnabled("WatchAdsKing", DebugEngine.Instance.showCharacterAdsButton 
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false)
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_King"));
		
		SetButtonEnabled("WatchAdsWizard", DebugEngine.Instance.showCharacterAdsButton 
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false) 
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Wizard"));
		
		SetButtonEnabled("WatchAdsQueen", DebugEngine.Instance.showCharacterAdsButton
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false) 
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Queen"));

		SetButtonEnabled("WatchAdsWitch", DebugEngine.Instance.showCharacterAdsButton 
			&& (showOnlyCharactersThatRemovesAds == false) && (enable != false) 
			&& !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Witch_22"));

		// This is also set when called with true, so after the first press DoAlwaysOnUpdate keeps
		// calling this method with true about every 3 seconds.
		disableWatchAdButtonsTimer = 3; // disable button for 3 secs
	}

	/// <summary>
	/// Each ad handler disables all ad buttons first, so a second ad cannot be requested while one
	/// is pending; the callback decides whether the view counts.
	/// </summary>
	private void OnWatchAdsDruidClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-Druid");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackDruid);
	}

	private void OnWatchAdsWizardClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-Wizard");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackWizard);
	}

	private void OnWatchAdsQueenClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-Queen");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackQueen);
	}

	private void OnWatchAdsWitchClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-Witch");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackWitch);
	}

	private void OnWatchAdsGypsyClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-Gypsy");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackGypsy);
	}

	private void OnWatchAdsKingClicked()
	{
		EnableDisableWatchAdButtons(false);
		Analytics.CustomEvent("Character-WatchAd-King");

		DebugEngine.Instance.ShowRewardedAd (AdCallbackKing);
	}

	/// <summary>
	/// Only ShowResult.Finished counts: a skipped or failed ad returns without adding to the
	/// character's ad count.
	/// </summary>
	private void AdCallbackDruid(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_Druid");
	}

	private void AdCallbackWizard(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_Wizard");
	}

	private void AdCallbackQueen(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_Queen");
	}

	private void AdCallbackWitch(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_Witch_22");
	}

	private void AdCallbackGypsy(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_Gypsy_10");
	}

	private void AdCallbackKing(ShowResult result)
	{
		if (result != ShowResult.Finished) 
		{
			return;
		}

		CheckIfWatchingAdUnlockedCharacter("Player_King");
	}

	/// <summary>
	/// The count goes up on every finished ad, even for a character that is already unlocked; the
	/// unlock check happens after the increment.
	/// </summary>
	private void CheckIfWatchingAdUnlockedCharacter(string iapType)
	{
		Analytics.CustomEvent(string.Format("Character-WatchAd-Finished-{0}", iapType));
		
		DebugEngine.Instance.IncrementNumAdsWatchedForUnlockingIAP(iapType);

		// Example: with 4 of 5 required ads counted, this finish makes 5,
		// HasWatchedEnoughAdsToUnlockIAP passes, and the character is marked as unlocked through
		// ads and then unlocked.
		if (!DebugEngine.Instance.IsIAPNonConsumableUnlocked(iapType))
		{
			if (DebugEngine.Instance.HasWatchedEnoughAdsToUnlockIAP(iapType))
			{
				Debug.LogErrorFormat("Watched enough ads: unlocking {0}", iapType);
				DebugEngine.Instance.SetIAPNonConsumableUnlockedThroughAds(iapType);
				DebugEngine.Instance.UnlockIAPNonConsumable(iapType);
			}
		}

		// Refreshes the whole popup, so the ad counter and the character's buy or choose button
		// show the new state right away.
		CheckIfUnlockedVersion();
	}

	private void RefreshWatchAdButton(string iapType, string buttonName)
	{
        int numAdsAlreadyWatched = DebugEngine.Instance.GetNumAdsWatchedForUnlockingIAP(iapType);
        int numAdsForUnlocking = DebugEngine.Instance.GetMaxAdsToWatchToUnlockIAP(iapType);
        // The localized template gets the watched count as {0} and the required count as {1}, for
        // example 2 and 5.
        string text = string.Format(LocalizationManager.Instance.GetString("cc_watch_ad_button"), numAdsAlreadyWatched, numAdsForUnlocking);
        SetButtonText(buttonName, text);
	}

	/// <summary>
	/// A locked character only starts a purchase; this call never selects it. After the unlock is
	/// reported, the buttons refresh and a further click selects the character.
	/// </summary>
	private void TrySelectPremiumCharacter(string charId, string iapType)
	{
		if (!DebugEngine.Instance.IsIAPNonConsumableUnlocked(iapType))
		{
			DebugEngine.Instance.PurchaseIAPNonConsumable(iapType);
		}
		else
		{
			SetPlayerIdAndSendEvent(charId);
		}
	}
		
	/// <summary>
	/// The UI events decide which mode the popup opens in, the entity events track living heroes,
	/// and the remaining ones trigger refreshes or closing.
	/// </summary>
	public override void RegisterEvents()
	{ 
		ObserveEvent(EventId.UIGameModeChosen); 
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.UIHeroesButtonClicked);
		ObserveEvent(EventId.UIGameHUDHeroesButtonClicked); 
		ObserveEvent(EventId.UIRemoveAdsButtonClicked);
		ObserveEvent(EventId.AppFreeVersionUnlocked);
		ObserveEvent(EventId.IAPTypeUnlocked);
		ObserveEvent(EventId.IAPPurchaseSuccess);
		ObserveEvent(EventId.RemoteSettingsUpdated);
		ObserveEvent(EventId.LanguageChanged); 
		ObserveEvent(EventId.EntityInitialized);
		ObserveEvent(EventId.EntityDied);
	}
	
	/// <summary>
	/// Every case that opens the popup sets all three mode flags before Show(true), because Show
	/// refreshes the buttons from those flags.
	/// </summary>
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			// Remove-ads view: no choose buttons and only characters whose unlock affects ads.
			case EventId.UIRemoveAdsButtonClicked:
			{
				isInGameMode = false;
				showChooseButton = false;
				showOnlyCharactersThatRemovesAds = true;
				Show(true);
			}
			break;
			
			// Main-menu gallery: characters are listed but not chosen.
			case EventId.UIHeroesButtonClicked:
			{
				isInGameMode = false;
				showChooseButton = false;
				showOnlyCharactersThatRemovesAds = false;
				Show(true);
			}
			break;
			
			// The only case that sets isInGameMode, which turns clicks into spawns and hides
			// heroes that are already alive.
			case EventId.UIGameHUDHeroesButtonClicked:
			{
				isInGameMode = true;
				showChooseButton = true;
				showOnlyCharactersThatRemovesAds = false;
				Show(true);
			}
			break;
			
			// Before a game starts: choose buttons are shown and a click starts the game.
			case EventId.UIGameModeChosen:		
				isInGameMode = false;
				showChooseButton = true;
				showOnlyCharactersThatRemovesAds = false;
				Show(true);
			break;

			case EventId.EntityDied:
			{
				// The flag is kept per character type, not per unit, so the first death of a type
				// clears it.
				if ( (args.Entity != null)
					&& (args.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)	
				    && charIdHashSet.Contains(args.Entity.TypeId)) 
				{
					charIdSpawnCheckDict[args.Entity.TypeId] = false;
				}
				break;
			}

			// Entities of other teams or unmapped types are ignored, so the spawn dictionary keeps
			// only the mapped ids.
			case EventId.EntityInitialized:
			{
				if ( (args.Entity != null) 
				    && (args.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId)
				    && charIdHashSet.Contains(args.Entity.TypeId)) 
				{
					charIdSpawnCheckDict[args.Entity.TypeId] = true;
				}
				break;
			}

			
			// All four only change unlock state or text, so a full refresh is enough.
			case EventId.AppFreeVersionUnlocked:
			case EventId.IAPPurchaseSuccess:
			case EventId.IAPTypeUnlocked:
			case EventId.LanguageChanged:
			{
				CheckIfUnlockedVersion();
			}
			break;

			// Remote settings can change the ad and peasant conditions, so only those parts are
			// refreshed.
			case EventId.RemoteSettingsUpdated:
			{
				RefreshAdsText();
				RefreshPeasantButton();
			}
			break;

			case EventId.GameStarted:
			{
				ClosePopup();
			}
			break;
			
			default:
			break;
				
		}
	}

	/// <summary>
	/// A true condition still shows nothing while that hero is alive during an in-game HUD session.
	/// </summary>
	private void ShowFreeCharacter(string buttonName, bool condition)
	{
		GameObject go = GetButtonGO(buttonName);
		go.SetActive (condition && ShouldShowChooseButtonInGameMode(buttonName));
	}

	private void RefreshPeasantButton()
	{
		// condition is true while the peasant is still locked. Then the rate button shows and the
		// choose button hides; once unlocked, the two swap. In the gallery both stay hidden.
		bool condition = !DebugEngine.Instance.HasUnlockedPeasant();
		ShowButton("PeasantRateGame", showChooseButton && condition);
		ShowFreeCharacter("ChoosePeasant", showChooseButton && !condition);
	}

	/// <summary>
	/// Free characters are handled first, then premium characters, then the ad buttons and the
	/// title.
	/// </summary>
	private void CheckIfUnlockedVersion()
	{
		ShowFreeCharacter("ChooseChief", showChooseButton);

		RefreshPeasantButton();
		
		SetButtonText("ChooseChief", LocalizationManager.Instance.GetString("cc_choose_button"));
		SetButtonText("ChoosePeasant", LocalizationManager.Instance.GetString("cc_choose_button"));
		
		// Sets a baseline for these three. RefreshPremiumCharButton then overrides it when the
		// character is unlocked, but leaves it unchanged when the character is still locked.
		ShowFreeCharacter("ChooseDruid", !showOnlyCharactersThatRemovesAds);
		ShowFreeCharacter("ChooseGypsy", !showOnlyCharactersThatRemovesAds);
		ShowFreeCharacter("ChooseKing", !showOnlyCharactersThatRemovesAds);

		// An unlocked character's button is hidden whenever showChooseButton is false. A locked
		// character's button keeps its current active state, apart from the three set above.
		RefreshPremiumCharButton("ChooseKing", "Player_King");
		RefreshPremiumCharButton("ChooseDruid", "Player_Druid");
		RefreshPremiumCharButton("ChooseGypsy", "Player_Gypsy_10");
		RefreshPremiumCharButton("ChooseWizard", "Player_Wizard");
		RefreshPremiumCharButton("ChooseQueen", "Player_Queen");
		RefreshPremiumCharButton("ChooseWitch", "Player_Witch_22");
		RefreshPremiumCharButton("ChooseSamurai", "Player_Samurai_144");
		RefreshPremiumCharButton("ChooseCannonWagon", "Player_Cannon_Wagon_444");
		RefreshPremiumCharButton("ChooseDragon", "Player_Dragon_343");
		RefreshPremiumCharButton("ChoosePirateCaptain", "Player_PirateCaptain_4441");
		RefreshPremiumCharButton("ChooseNinja", "Player_Ninja_555");
		RefreshPremiumCharButton("ChooseCopter", "Player_FlyingCopter_44");
		

		// Hidden once every IAP is unlocked or the app is the unlocked version.
		ShowButton("UnlockAllHeroesButton", !DebugEngine.Instance.IsAllIAPUnlocked() && !DebugEngine.Instance.IsUnlockedVersion()); 
		
		// show only those buttons that watch ads
		ShowButton("WatchAdsDruid", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds 
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Druid"));
		
		ShowButton("WatchAdsGypsy", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds 
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Gypsy_10"));
		
		ShowButton("WatchAdsKing", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds 
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_King"));
		
		ShowButton("WatchAdsWizard", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds 
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Wizard"));
		
		ShowButton("WatchAdsQueen", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds 
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Queen"));

		ShowButton("WatchAdsWitch", DebugEngine.Instance.showCharacterAdsButton && !showOnlyCharactersThatRemovesAds
			        && !DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_Witch_22"));

		// Watch-ad buttons use the same conditions as EnableDisableWatchAdButtons except the
		// enable flag, so a button disabled by a pending ad stays visible.
		RefreshAdsText();
		
		// popup title
		string popupTitle = showChooseButton ? LocalizationManager.Instance.GetString("cc_title") : LocalizationManager.Instance.GetString("cc_heroes");
		// The remove-ads title overrides both choices above it.
		if (showOnlyCharactersThatRemovesAds) 
		{
			popupTitle = LocalizationManager.Instance.GetString("cc_removeAdsTitle");
		}
		SetText("PopupText", popupTitle);
	}
	
	/// <summary>
	/// Nine characters have a remove-ads label and six have a watch-ad counter; the lists overlap
	/// only for Wizard, Queen and Witch.
	/// </summary>
	private void RefreshAdsText()
	{
		RefreshAdsTextHelper("RemoveAdsTextWizard", "Player_Wizard");
		RefreshAdsTextHelper("RemoveAdsTextQueen", "Player_Queen");
		RefreshAdsTextHelper("RemoveAdsTextWitch", "Player_Witch_22");
		RefreshAdsTextHelper("RemoveAdsTextSamurai", "Player_Samurai_144");
		
		RefreshAdsTextHelper("RemoveAdsTextCannonWagon", "Player_Cannon_Wagon_444");
		RefreshAdsTextHelper("RemoveAdsTextDragon", "Player_Dragon_343");
		RefreshAdsTextHelper("RemoveAdsTextPirateCaptain", "Player_PirateCaptain_4441");
		RefreshAdsTextHelper("RemoveAdsTextNinja", "Player_Ninja_555");
		RefreshAdsTextHelper("RemoveAdsTextCopter", "Player_FlyingCopter_44");

        RefreshWatchAdButton("Player_Druid", "WatchAdsDruid");
        RefreshWatchAdButton("Player_Gypsy_10", "WatchAdsGypsy");
        RefreshWatchAdButton("Player_King", "WatchAdsKing");
        RefreshWatchAdButton("Player_Wizard", "WatchAdsWizard");
        RefreshWatchAdButton("Player_Queen", "WatchAdsQueen");
        RefreshWatchAdButton("Player_Witch_22", "WatchAdsWitch");
	}

	/// <summary>
	/// Despite its parameter name, this toggles a label object, not a button. The label shows only
	/// in a free version with ads enabled, when the character was not unlocked through ads and ads
	/// were not removed.
	/// </summary>
	private void RefreshAdsTextHelper(string buttonName, string iapType)
	{
		bool enableRemoveAd = DebugEngine.Instance.IsFreeVersion && DebugEngine.Instance.isAdsEnabled 
				&& !DebugEngine.Instance.IsIAPNonConsumableUnlockedThroughAds(iapType) 
				&& !DebugEngine.Instance.HasRemovedAd();
		
		ShowGameObject(buttonName, enableRemoveAd);
	}

	/// <summary>
	/// The button text, and its color when the button has an Image component, change with unlock
	/// state: locked shows the localized price with the buy color, unlocked shows the choose text
	/// with the choose color.
	/// </summary>
	private void RefreshPremiumCharButton(string buttonName, string iapType)
	{
		GameObject buttonGO = GetButtonGO(buttonName);
		
		bool isIAPUnlocked = DebugEngine.Instance.IsIAPNonConsumableUnlocked(iapType);
		
		// select button
		if (!isIAPUnlocked)
		{
			// buy character button
			SetButtonText(buttonName, string.Format(LocalizationManager.Instance.GetString("cc_get_button"), 
			                                        DebugEngine.Instance.GetPriceNonConsumable(iapType)));
			buttonGO.GetComponent<Image>().color = buyButtonColor;
		}
		else
		{
			// choose character
			SetButtonText(buttonName, LocalizationManager.Instance.GetString("cc_choose_button"));
			// Only unlocked characters get their visibility set here.
			buttonGO.SetActive(showChooseButton && ShouldShowChooseButtonInGameMode(buttonName));
			buttonGO.GetComponent<Image>().color = chooseButtonColor;
		}
	}
	
	/// <summary>
	/// Returns true except during a started in-game HUD session, where a character's button is
	/// hidden while that hero is alive.
	/// </summary>
	private bool ShouldShowChooseButtonInGameMode(string buttonName)
	{
		bool result = true;
		
		if (isInGameMode && Context.Me.GameplayManager.HasGameStarted()) 
		{
			// The indexer throws for an unmapped name, so callers must pass one of the mapped
			// Choose button names.
			string charId = buttonToCharIdDict[buttonName];
			result = !charIdSpawnCheckDict[charId];
		}
		
		return result;
	}
	
	/// <summary>
	/// Used for the Exit button, in-game spawns, multiplayer starts and GameStarted.
	/// </summary>
	private void ClosePopup()
	{
		// Send event
		if (!isInGameMode)
		{
			// Sent only for menu sessions; closing from the HUD sends nothing.
			Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
		}
		Show(false);
	}

	public override void Show(bool show)
	{
		if (show) 
		{
			// The refresh runs before base.Show, so the popup appears already matching the current
			// flags and unlock state.
			CheckIfUnlockedVersion();    
		}
		
		base.Show(show);
	}

	public override void DoAlwaysOnUpdate (float dt)
	{
		base.DoAlwaysOnUpdate (dt);

		// Example: with timer 3 and dt about 0.016, the timer crosses 0 after about 188 frames,
		// the buttons are re-enabled, and the timer is set back to 3.
		if (disableWatchAdButtonsTimer > 0) 
		{
			disableWatchAdButtonsTimer -= dt;
			if (disableWatchAdButtonsTimer <= 0) 
			{
				EnableDisableWatchAdButtons(true);
			}
		}
	}
}
