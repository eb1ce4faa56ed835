/*
 * Holds the game's tunable settings in a single scene component and decides who sees ads and which
 * characters are unlocked. Awake publishes the instance and works out from the application
 * identifier whether this is the free build. It then reads the saved unlock flag and local prefs,
 * and subscribes HandleRemoteUpdate so remote values overwrite the inspector defaults when they
 * arrive. Unlock, trial and ad-count state for each IAP type is saved through ES2 under keys built
 * from GetIAPPrefTag and Utils. The HasRemovedAd answer is cached in a nullable field that
 * UnlockIAPNonConsumable clears. Purchases and prices are handed to a PurchaserIAP component on
 * the same GameObject when one is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

/// <summary>
/// Each Awake overwrites Instance, so if more than one of these components exists, the last one to
/// wake is the one other code reaches.
/// </summary>
public class DebugEngine : MonoBehaviour
{
	/// <summary>
	/// Stays null until Awake has run, so other scripts reading it in their own Awake depend on
	/// script execution order.
	/// </summary>
	public static DebugEngine Instance { get; private set; }

	public bool isTestingIAPVerification;
	public bool skipStartMenu;
	/// <summary>
	/// Set to true in Awake; callers can clear it afterwards.
	/// </summary>
	public bool ShouldPlayAppIntro { get; set; }
	public bool overrideRemoteSettingsInEditor;
	public bool editorOnlyShortDaysNights;
	public Color dayProgressBarColor;
	public Color nightProgressBarColor;

	[Header("Unit Stats Remote Settings")]
	public float enemyHealthIncrease;
	public float enemyAttackIncrease;
	public bool creepFightUseRandomPos;
	public bool showAchievementsButton;

	/// <summary>
	/// Loaded in LoadPrefs from the saved value; stays 0 when nothing was saved.
	/// </summary>
	public int QuickSurvivalHighScore { get; set; }
	/// <summary>
	/// Loaded in LoadPrefs the same way; 0 when no value was saved.
	/// </summary>
	public int InfiniteModeDaysSurvived { get; set; }
	public bool incrementEnemyDifficultyInAllModes;
	public bool showToggleViewButtonOnNonMobilePlatform;
	public bool showCharacterTryButton;
	public bool show3rdPersonControls;
	public bool show3rdPersonControlsTutorial;
	public bool showDepthOfField;
	public bool showHealButton;
	public bool showStanceOptions;
	public bool showStanceUIOptionsButton;
	public bool isCaptureEnabled;
	public Material mapGeneratorLand;
	public Material mapGeneratorUnderground;

	public bool ShouldShowRateBoxAtNewGame { get; set; }

	[Header("Game Time & Days")]
	public int daysLeftToWin = 5; // config for debug, release
	public int daysLeftToWinFreeVersion = 5;
	public int gameSecsInDay = 10; // go to  Inspector Time > Time Scale > Increase for debugging
	public int extraGameSecsInFirstDay = 10;
	public int gameSecsInNight = 10;
	public int editorOnlyShortDayNightLength = 10;

	[Header("Enemies")]
	public bool spawnEnemies = true;

	[Header("Day/Night")]
	public bool isDayNightEnabled = true; // to not change day night
	public float debugDayNightTime = 0.25f;

	[Header("Resources")]
	public int resourceMultiplier = 1; // double to test upgrading materials and properties
	public int resourceFoodMax = 100;
	public int resourceWoodMax = 100;
	public int resourceGoldMax = 100;
	/// <summary>
	/// Starting amounts for the normal modes; the Gold value is read from the remote key named for
	/// stone.
	/// </summary>
	public int resourceFood = 30;
	public int resourceWood = 30;
	public int resourceGold = 30;
	/// <summary>
	/// Separate starting amounts for quick survival, each with its own remote key.
	/// </summary>
	public int resourceFoodQuickSurvival = 20;
	public int resourceWoodQuickSurvival = 20;
	public int resourceGoldQuickSurvival = 20;

	[Header("3rd Person Camera")]
	public float thirdPersonCamFollowDistance = 4f;
	public float thirdPersonCamHeight = 3f;

	// Remote Settings
	// Units
	public float enemyMaxHealth = -1;
	public float enemyMaxAttack = -1;

	public float enemyMaxHealthHard = -1;
	public float enemyMaxAttackHard = -1;	

	/// <summary>
	/// Per-mode increments with separate Hard variants; each pair has its own remote key, so normal
	/// and hard can be tuned independently.
	/// </summary>
	public float enemyHealthIncreaseInInfiniteMode = 0.1f;
	public float enemyAttackIncreaseInInfiniteMode = 0.1f;
	public float enemyHealthIncreaseInInfiniteModeHard = 0.2f;
	public float enemyAttackIncreaseInInfiniteModeHard = 0.2f;

	public float enemyNumIncrementPerDay = 1f;
	public float enemyNumIncrementPerDayHard = 1.3f;

	public int maxEnemies = 10;
	public int maxEnemiesHard = 15;

	/// <summary>
	/// Min and max for creep respawn and creep fight timing come from separate remote keys, so
	/// nothing here keeps min below max.
	/// </summary>
	public float creepRespawnTimeMin = 10;
	public float creepRespawnTimeMax = 40;
	public bool creepFightEnabled = true;
	public float creepsFightTimeMin = 10;
	public float creepsFightTimeMax = 40;
	public bool showLeaderboardButton = true;

	/// <summary>
	/// Stat multipliers applied to captured units; all four can be overridden remotely.
	/// </summary>
	public float capturedHealthStatMultiplier = 1.2f;
	public float capturedAttackStatMultiplier = 1.2f;
	public float capturedVisionRangeMultiplier = 1.5f;
	public float closestTeammateAttackerVisionMultiplier = 2f;
	public float heroRespawnTime = 10f;

	public int daysAfterRateGameButtonShown = 5;

	public int numSFXPerFrame = 2;

	public int researchMaxLevel = 5;

	public int shipCost = 300;

	public int modForShowingSupportPopup = 2;

	public bool rateButtonRedirectToAppStorePage = true;

	// Ads
	public bool isAdsEnabled = true;
	public bool isAdThrottlingEnabled = true;
	/// <summary>
	/// Time.time before which ShowAd refuses another interstitial. The value 0 means no ad has been
	/// shown since Awake, and ShowAd's check lets that case through.
	/// </summary>
	private float nextAdShowTime = 0;

	public bool isAdsOnDeveloperPopupEnabled = true;
	public bool showAdsBeforeFirstGame = true;
	public bool showCharacterAdsButton = true;

	/// <summary>
	/// Thresholds read by GetMaxAdsToWatchToUnlockIAP for the six characters that have one; each
	/// can be replaced remotely.
	/// </summary>
	public int numAdsToWatchToUnlockDruid = 3;
	public int numAdsToWatchToUnlockGypsy = 8;
	public int numAdsToWatchToUnlockKing = 9;
	public int numAdsToWatchToUnlockWizard = 15;
	public int numAdsToWatchToUnlockQueen = 19;
	public int numAdsToWatchToUnlockWitch = 22;

	public bool show3rdPersonControlsOptionsButton = true;
	public bool showAdvancedGraphics = true;

	public float quickSurvivalNumResourcesPerSec = 0.1f;
	public float quickSurvivalNumEnemiesIncreasePerWave = 1f;
	public int quickSurvivalMaxEnemiesPerWave = 20;

	public bool canReviveFailedGames = true;

	public bool isMultiplayerEnabled = true;

	public float standaloneZoomAmountMouseWheel = 0.5f;
	public bool followPlayerTopDownView = true;

	/// <summary>
	/// IAP type ids, used as switch labels in GetMaxAdsToWatchToUnlockIAP and as the suffix of the
	/// "pref_" keys built by GetIAPPrefTag.
	/// </summary>
	public const string IAP_TYPE_PLAYER_KING = "Player_King";
	public const string IAP_TYPE_PLAYER_QUEEN = "Player_Queen";
	public const string IAP_TYPE_PLAYER_WITCH = "Player_Witch_22";
	public const string IAP_TYPE_PLAYER_SAMURAI = "Player_Samurai_144";
	public const string IAP_TYPE_PLAYER_CANNON_WAGON = "Player_Cannon_Wagon_444";
	public const string IAP_TYPE_PLAYER_DRAGON = "Player_Dragon_343";
	public const string IAP_TYPE_PLAYER_PIRATECAPTAIN = "Player_PirateCaptain_4441";
	public const string IAP_TYPE_PLAYER_NINJA = "Player_Ninja_555";
	public const string IAP_TYPE_PLAYER_COPTER = "Player_FlyingCopter_44";
	public const string IAP_TYPE_PLAYER_GYPSY = "Player_Gypsy_10";
	public const string IAP_TYPE_PLAYER_WIZARD = "Player_Wizard";
	public const string IAP_TYPE_PLAYER_DRUID = "Player_Druid";

	/// <summary>
	/// Owning any of these nine, unless it was unlocked by watching ads, makes HasRemovedAd true.
	/// King, Gypsy and Druid are not in the list, so unlocking only those leaves ads on.
	/// </summary>
	private List<string> iapListThatRemovesAds = new List<string>()
	{
		IAP_TYPE_PLAYER_WIZARD,
		IAP_TYPE_PLAYER_QUEEN,
		IAP_TYPE_PLAYER_DRAGON ,
		IAP_TYPE_PLAYER_PIRATECAPTAIN,
		IAP_TYPE_PLAYER_NINJA,
		IAP_TYPE_PLAYER_COPTER,
		IAP_TYPE_PLAYER_CANNON_WAGON,
		IAP_TYPE_PLAYER_WITCH,
		IAP_TYPE_PLAYER_SAMURAI
	};

	/// <summary>
	/// All twelve types, walked by UnlockAllIAP and IsAllIAPUnlocked.
	/// </summary>
	private List<string> allIap = new List<string>()
	{
		IAP_TYPE_PLAYER_KING,
		IAP_TYPE_PLAYER_QUEEN,
		IAP_TYPE_PLAYER_WITCH,
		IAP_TYPE_PLAYER_SAMURAI,
		IAP_TYPE_PLAYER_CANNON_WAGON ,
		IAP_TYPE_PLAYER_DRAGON ,
		IAP_TYPE_PLAYER_PIRATECAPTAIN,
		IAP_TYPE_PLAYER_NINJA,
		IAP_TYPE_PLAYER_COPTER,
		IAP_TYPE_PLAYER_GYPSY,
		IAP_TYPE_PLAYER_WIZARD,
		IAP_TYPE_PLAYER_DRUID
	};

	public bool useIAPLocalVerificationOnAndroid = true;

	/// <summary>
	/// Cache for HasRemovedAd: null means not yet computed for the current unlock state;
	/// UnlockIAPNonConsumable sets it back to null.
	/// </summary>
	private bool? hasRemovedAd = null;

	public bool IsRectSelectionOn { get; set; }

	/// <summary>
	/// Set once in Awake from the application identifier and read by nearly every unlock check
	/// below.
	/// </summary>
	public bool IsFreeVersion { get; private set; }
	public bool IsFreeVersionUnlocked { get; private set; }
	/// <summary>
	/// While true, IsUnlockedVersion reports the free build as unlocked even without a purchase;
	/// HandleRemoteUpdate does not touch it.
	/// </summary>
	public bool areGameModesUnlockedInFreeVersion = true;

	/// <summary>
	/// Replaced by the remote "prop_developer_popup_title" string when that key exists.
	/// </summary>
	public string developerPopupTitle = "developer support";

	public void Awake()
	{
		Instance = this;

		ShouldPlayAppIntro = true;
		ShouldShowRateBoxAtNewGame = true;

		// Clearing the throttle here lets the first ad after load show without waiting.
		nextAdShowTime = 0;

		if (!Application.isEditor && resourceMultiplier != 1)
		{
			resourceMultiplier = 1;
		}

		var appIdentifier = Application.identifier;
		// A non-empty identifier ending in "free" or "mac" marks the free build. A null or empty
		// identifier counts as the full build.
		IsFreeVersion = !string.IsNullOrEmpty(appIdentifier) && (appIdentifier.EndsWith("free") || appIdentifier.EndsWith("mac"));
		Debug.LogFormat("Application Identifier: {0}", appIdentifier);
		// Reset before the check below, which only overwrites it in the free build and only when a
		// saved flag exists.
		IsFreeVersionUnlocked = false;
		TryCheckingIfFreeVersionUnlocked();

		// Until the first update arrives, every remotely tunable field holds its inspector value.
		RemoteSettings.Updated += HandleRemoteUpdate;
		// Runs after the subscription; a later remote update can overwrite the
		// showAdvancedGraphics value loaded here.
		LoadPrefs();

		// Logged only; returns an empty string when no PurchaserIAP is attached.
		var priceString = GetUnlockIAPPriceString();
		Debug.LogFormat("IAP Price: {0}", priceString);
	}

	public int followHeroNumLimit = 20;

	public bool isUnlockingPeasantThroughRatingEnabled = true;

	public int maxNumEnemyTowersTowerRushMode = 20;

	public void Start()
	{
		// Runs after Awake, so showAdvancedGraphics already includes the saved pref from
		// LoadPrefs.
		AdjustResolution();
	}

	/// <summary>
	/// Picks the widest entry in Screen.resolutions, and its height comes with it. Because the
	/// comparison is strict, equal widths keep the first one found: for 1280x720, 1920x1080,
	/// 1920x1200 it returns 1920x1080. A null or empty list returns the current resolution.
	/// </summary>
	private void GetMaxResolution(out Resolution maxResolution)
	{
		var resolutions = Screen.resolutions;

		maxResolution = Screen.currentResolution;
		int maxWidth = 0;

		if (resolutions != null && resolutions.Length > 0)
		{
			// Starting from the first entry means a list whose widths are all 0 still yields one
			// of its own entries.
			maxResolution = resolutions[0];
			for (int i = 0; i < resolutions.Length; i++)
			{
				var res = resolutions[i];
				if (res.width > maxWidth)
				{
					maxWidth = res.width;
					maxResolution = res;
				}
			}
		}
	}

	/// <summary>
	/// Goes fullscreen at the widest resolution when advanced graphics is on, otherwise at half of
	/// it. Only widths are compared, so a mismatch in height alone does not trigger SetResolution.
	/// </summary>
	public void AdjustResolution()
	{
		var currResolution = Screen.currentResolution;
		Resolution maxResolution;
		GetMaxResolution(out maxResolution);

		if (showAdvancedGraphics)
		{
			if (maxResolution.width != currResolution.width)
			{
				Screen.SetResolution(maxResolution.width, maxResolution.height, true);
			}
		}
		else
		{
			// Integer division: a widest mode of 1920x1080 gives 960x540, and SetResolution is
			// skipped when the current width is already 960.
			if (maxResolution.width / 2 != currResolution.width)
			{
				Screen.SetResolution(maxResolution.width / 2, maxResolution.height / 2, true);
			}
		}
    }

	/// <summary>
	/// Computed on first call and cached until an unlock clears the cache. In the full build every
	/// type reads as unlocked, so the result is false only when all nine listed types carry the
	/// unlocked-by-ads flag.
	/// </summary>
	public bool HasRemovedAd()
	{
		if (hasRemovedAd == null)
		{
			hasRemovedAd = false;

			for (int i = 0; i < iapListThatRemovesAds.Count; i++)
			{
				string iap = iapListThatRemovesAds[i];
				if (IsIAPNonConsumableUnlocked(iap))
				{
					// don't count characters unlocked through ads
					bool isIAPUnlockedThroughAds = IsIAPNonConsumableUnlockedThroughAds(iap);
					if (!isIAPUnlockedThroughAds)
					{
						hasRemovedAd = true;
						break;
					}
				}
			}
		}

		// hasRemovedAd is always set by this point; the null check only guards the Value access.
		return hasRemovedAd != null && hasRemovedAd.Value == true;
	}

	/// <summary>
	/// Shows an interstitial only when ads are enabled and HasRemovedAd is false. With throttling
	/// on, a shown ad moves the next allowed time 300 seconds ahead: an ad at Time.time 100 blocks
	/// further ads until 400. When no ad is ready, nothing is shown and the throttle time stays as
	/// it was.
	/// </summary>
	public void ShowAd(bool isGameStart)
	{
		if (isAdsEnabled && !HasRemovedAd())
		{
			// The nextAdShowTime > 0 term lets the first ad after Awake through regardless of
			// Time.time.
			if (isAdThrottlingEnabled && nextAdShowTime > 0 && Time.time < nextAdShowTime)
			{
				Debug.LogErrorFormat("AD - Next Ad show time not reached. Time.time: {0}, nextAdShowTime: {1}", Time.time, nextAdShowTime);
				return;
			}

			if (Advertisement.IsReady())
			{
				// isGameStart only selects the analytics event names; it does not change which ad
				// is shown.
				Analytics.CustomEvent(string.Format("before-adShown-{0}", isGameStart ? "gameStart" : "gameEnd"));

				Advertisement.Show();

				Analytics.CustomEvent(string.Format("adShown-{0}", isGameStart ? "gameStart" : "gameEnd"));

				if (isAdThrottlingEnabled)
				{
					nextAdShowTime = Time.time + (5 * 60f);
					Debug.LogErrorFormat("AD - Next Ad show time set. Time.time: {0}, nextAdShowTime: {1}", Time.time, nextAdShowTime);
				}
			}
		}
	}

	/// <summary>
	/// Uses the "rewardedVideo" placement. When rewarded ads are disabled or none is ready, it
	/// returns without calling the callback, so callers get no result in those cases.
	/// </summary>
	public void ShowRewardedAd (Action<ShowResult> callback)
	{
		if (!isAdsOnDeveloperPopupEnabled)
			return;

		if (Advertisement.IsReady("rewardedVideo"))
		{
			var options = new ShowOptions { resultCallback = callback };
			Advertisement.Show("rewardedVideo", options);
		}
	}

	/// <summary>
	/// Each call to UnlockIAPNonConsumable saves the flag, clears the HasRemovedAd cache and may
	/// send an unlock event, so this sends one event per type.
	/// </summary>
	public void UnlockAllIAP()
	{
		for (int i = 0; i < allIap.Count; i++)
		{
			Instance.UnlockIAPNonConsumable(allIap[i]);
		}
	}

	/// <summary>
	/// Stops at the first locked type. Always true in the full build, because
	/// IsIAPNonConsumableUnlocked returns true there.
	/// </summary>
	public bool IsAllIAPUnlocked()
	{
		bool isAllUnlocked = true;
		for (int i = 0; i < allIap.Count; i++)
		{
			bool isUnlocked = Instance.IsIAPNonConsumableUnlocked(allIap[i]);
			if (!isUnlocked)
			{
				isAllUnlocked = false;
				break;
			}
		}

		return isAllUnlocked;
	}

	/// <summary>
	/// Does nothing when no PurchaserIAP is on this GameObject.
	/// </summary>
	public void PurchaseAllIAPCharacters()
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null)
		{
			purchaser.BuyAllCharacters();
		}
	}

	/// <summary>
	/// The full build treats every type as unlocked. The free build reads a bool saved under the
	/// free-version key for "pref_" plus the type, and a missing key means locked.
	/// </summary>
	public bool IsIAPNonConsumableUnlocked(string iapType)
	{
		if (!IsFreeVersion)
			return true;

		// free version
		bool isUnlocked = false;
		string unlockPref = Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType));
		if (ES2.Exists(unlockPref))
		{
			isUnlocked = ES2.Load<bool>(unlockPref);
		}
		return isUnlocked;
	}

	/// <summary>
	/// Unlike the unlock and trial checks, this one reads the flag in the full build too; a missing
	/// key gives false.
	/// </summary>
	public bool IsIAPNonConsumableUnlockedThroughAds(string iapType)
	{
		bool isUnlocked = false;
		string unlockPref = Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_unlocked_by_ads");
		if (ES2.Exists(unlockPref))
		{
			isUnlocked = ES2.Load<bool>(unlockPref);
		}
		return isUnlocked;

	}

	/// <summary>
	/// Saves only the by-ads marker that HasRemovedAd uses to ignore this unlock; the unlock flag
	/// itself and the HasRemovedAd cache are not touched here.
	/// </summary>
	public void SetIAPNonConsumableUnlockedThroughAds(string iapType)
	{
		Analytics.CustomEvent(string.Format("iap_UnlockedThroughAds-{0}", !string.IsNullOrEmpty(iapType) ? iapType : "none"));
		ES2.Save(true, Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_unlocked_by_ads"));
	}

	/// <summary>
	/// The full build reports every type as tried; in the free build a missing key means not tried.
	/// </summary>
	public bool IsIAPNonConsumableTried(string iapType)
	{
		if (!IsFreeVersion)
			return true;

		bool isTried = false;
		string tryPref = Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_trial");
		if (ES2.Exists (tryPref)) 
		{
			isTried = ES2.Load<bool>(tryPref);
		}
		return isTried;
	}

	public void SetIAPNonConsumableTried(string iapType)
	{
		Analytics.CustomEvent(string.Format("iapTried-{0}", !string.IsNullOrEmpty(iapType) ? iapType : "none"));
		ES2.Save(true, Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_trial"));
	}

	/// <summary>
	/// Compares the saved count with the type's threshold. For example, with
	/// numAdsToWatchToUnlockDruid at 3 and no saved count, Druid turns true after the third
	/// IncrementNumAdsWatchedForUnlockingIAP call.
	/// </summary>
	public bool HasWatchedEnoughAdsToUnlockIAP(string iapType)
	{
		if (!IsFreeVersion)
			return true;
		
		bool hasWatchedEnoughAds = false;
		int maxAdsToWatch = GetMaxAdsToWatchToUnlockIAP(iapType);
		int numAdsWatched = GetNumAdsWatchedForUnlockingIAP(iapType);
		hasWatchedEnoughAds = numAdsWatched >= maxAdsToWatch;

		return hasWatchedEnoughAds;
	}

	/// <summary>
	/// Six types have tunable thresholds, and any other type, such as Samurai or Dragon, needs 12.
	/// Every switch branch assigns, so the starting 20 is never returned.
	/// </summary>
	public int GetMaxAdsToWatchToUnlockIAP(string iapType)
	{
		int maxAdsToWatch = 20;

		switch (iapType)
		{
			case IAP_TYPE_PLAYER_DRUID:
				maxAdsToWatch = numAdsToWatchToUnlockDruid;
				break;
			case IAP_TYPE_PLAYER_GYPSY:
				maxAdsToWatch = numAdsToWatchToUnlockGypsy;
				break;
			case IAP_TYPE_PLAYER_WIZARD:
				maxAdsToWatch = numAdsToWatchToUnlockWizard;
				break;
			case IAP_TYPE_PLAYER_QUEEN:
				maxAdsToWatch = numAdsToWatchToUnlockQueen;
				break;
			case IAP_TYPE_PLAYER_WITCH:
				maxAdsToWatch = numAdsToWatchToUnlockWitch;
				break;
			case IAP_TYPE_PLAYER_KING:
				maxAdsToWatch = numAdsToWatchToUnlockKing;
				break;
			default:
				maxAdsToWatch = 12;
				break;
		}

		return maxAdsToWatch;
	}

	/// <summary>
	/// A missing key counts as 0 watched.
	/// </summary>
	public int GetNumAdsWatchedForUnlockingIAP(string iapType)
	{
		int numAdsWatched = 0;
		string numAdsWatchedPref = Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_ads_watched");
		if (ES2.Exists(numAdsWatchedPref))
		{
			numAdsWatched = ES2.Load<int>(numAdsWatchedPref);
		}
		return numAdsWatched;
	}

	/// <summary>
	/// Loads the current count, adds one and saves it under the same key
	/// GetNumAdsWatchedForUnlockingIAP reads, so a saved 2 becomes 3. The count is kept in the full
	/// build as well.
	/// </summary>
	public void IncrementNumAdsWatchedForUnlockingIAP(string iapType)
	{
		Analytics.CustomEvent(string.Format("adsWatchedForIAP-{0}", !string.IsNullOrEmpty(iapType) ? iapType : "none"));
		int numAdsWatchedBefore = GetNumAdsWatchedForUnlockingIAP(iapType);
		int numAdsWatchedNow = numAdsWatchedBefore + 1;
		Debug.LogErrorFormat("Num times ads watched for IAP: {0} is {1}. Incrementing to {2}", iapType, numAdsWatchedBefore, numAdsWatchedNow);
		ES2.Save(numAdsWatchedNow, Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType) + "_ads_watched"));
	}

	/// <summary>
	/// Base of every per-type key. The suffixes "_unlocked_by_ads", "_trial" and "_ads_watched" are
	/// appended before Utils.GetUnlockFreeVersionTag, so Player_King's trial key starts from
	/// "pref_Player_King_trial".
	/// </summary>
	private string GetIAPPrefTag(string iapType)
	{
		string prefTag = string.Format("pref_{0}", iapType);
		return prefTag;
	}

	/// <summary>
	/// Clears the cache first so the next HasRemovedAd call sees this unlock. The flag is saved in
	/// either build, and the event is sent only when Context.Me and its EventManager are non-null;
	/// otherwise the unlock is saved without notice.
	/// </summary>
	public void UnlockIAPNonConsumable(string iapType)
	{
		hasRemovedAd = null;
		string prefTag = Utils.GetUnlockFreeVersionTag(GetIAPPrefTag(iapType));
		ES2.Save(true, prefTag);
		Analytics.CustomEvent(string.Format("iapUnlocked-{0}", !string.IsNullOrEmpty(iapType) ? iapType : "none"));

		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent(EventId.IAPTypeUnlocked, iapType);
		}
	}

	/// <summary>
	/// Empty when no purchaser exists or the type is already unlocked. In the full build every type
	/// reads as unlocked, so this always returns an empty string there.
	/// </summary>
	public string GetPriceNonConsumable(string iapType)
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null && !IsIAPNonConsumableUnlocked(iapType))
		{
			string priceString = purchaser.GetPriceStringForNonConsumable(iapType);
			return priceString;
		}

		return string.Empty;
	}

	/// <summary>
	/// Passes on whatever BuyIAPNonConsumable returns. Returns false without calling it when there
	/// is no purchaser or the type already reads as unlocked, which covers every call in the full
	/// build.
	/// </summary>
	public bool PurchaseIAPNonConsumable(string iapType)
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null && !IsIAPNonConsumableUnlocked(iapType))
		{
			bool purchasePrevented = purchaser.BuyIAPNonConsumable(iapType);
			return purchasePrevented;
		}

		return false;
	}
	
	/// <summary>
	/// True for the full build, for a free build with the saved unlock, or for any free build while
	/// areGameModesUnlockedInFreeVersion is true. With that field at its default true, every build
	/// reads as unlocked.
	/// </summary>
	public bool IsUnlockedVersion()
	{
		return !IsFreeVersion || 
			(IsFreeVersion && IsFreeVersionUnlocked) ||
			(IsFreeVersion && areGameModesUnlockedInFreeVersion) ;
	}

	/// <summary>
	/// Only the free build reads the flag. A saved false leaves it locked, and a missing key keeps
	/// the false set in Awake.
	/// </summary>
	public void TryCheckingIfFreeVersionUnlocked()
	{
		if (!IsFreeVersion)
			return;

		string freeVersionFlagKey = Utils.GetUnlockFreeVersionTag("pref_is_done");
		if (ES2.Exists(freeVersionFlagKey))
		{
			IsFreeVersionUnlocked = ES2.Load<bool>(freeVersionFlagKey);
		}
	}

	/// <summary>
	/// Uses Utils.GetPrefTag rather than the free-version tag, so the same key is read in both
	/// builds. Returns true without a saved flag whenever unlocking through rating is turned off
	/// remotely.
	/// </summary>
	public bool HasUnlockedPeasant()
	{
		bool hasUnlocked = false;
		string unlockPref = Utils.GetPrefTag("pref_has_unlocked_peasant");
		if (ES2.Exists(unlockPref))
		{
			hasUnlocked = ES2.Load<bool>(unlockPref);
		}

		return hasUnlocked || !isUnlockingPeasantThroughRatingEnabled;
	}

	public void UnlockPeasant()
	{
		ES2.Save(true, Utils.GetPrefTag("pref_has_unlocked_peasant"));
	}

	/// <summary>
	/// Skipped once IsUnlockedVersion is true, which includes any free build while
	/// areGameModesUnlockedInFreeVersion is set.
	/// </summary>
	public void PurchaseFullVersion()
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null && !IsUnlockedVersion())
		{
			purchaser.BuyFullGame();
		}
	}
	
	/// <summary>
	/// Uses the same gate as PurchaseFullVersion: no restore is attempted once the version reads as
	/// unlocked.
	/// </summary>
	public void RestorePurchases()
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null && !IsUnlockedVersion())
		{
			purchaser.RestorePurchases();
		}
	}

	/// <summary>
	/// No unlock check here; any consumable request goes straight to the purchaser when one is
	/// attached.
	/// </summary>
	public void PurchaseConsumable(int consumableNum)
	{
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null)
		{
			purchaser.BuyConsumable(consumableNum);
		}
	}

	/// <summary>
	/// Empty string when no PurchaserIAP is attached.
	/// </summary>
	public string GetConsumablePriceString(int consumableNum)
	{
		string priceString = string.Empty;
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null)
		{
			priceString = purchaser.GetIAPConsumablePrice(consumableNum);
		}

		return priceString;
	}

	/// <summary>
	/// Empty string when no PurchaserIAP is attached; Awake logs this value.
	/// </summary>
	public string GetUnlockIAPPriceString()
	{
		string priceString = string.Empty;
		var purchaser = this.gameObject.GetComponent<PurchaserIAP>();
		if (purchaser != null)
		{
			priceString = purchaser.GetPriceStringForGameUnlock();
		}

		return priceString;
	}

	/// <summary>
	/// Sets the in-memory property and the saved flag together: IsUnlockedVersion changes at once,
	/// and TryCheckingIfFreeVersionUnlocked restores the unlock on the next launch. Does nothing in
	/// the full build.
	/// </summary>
	public void UnlockFreeVersion()
	{
		if (!IsFreeVersion)
			return;

		IsFreeVersionUnlocked = true;
		ES2.Save(true, Utils.GetUnlockFreeVersionTag("pref_is_done"));

		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent (EventId.AppFreeVersionUnlocked);
		}
	}

	/// <summary>
	/// Each field keeps its current value when its key is absent. Runs from Awake, so Start's
	/// AdjustResolution already sees the saved graphics choice.
	/// </summary>
	private void LoadPrefs()
	{
		string prefTag = Utils.GetPrefTag("pref_advanced_graphics_on");
		if (ES2.Exists(prefTag))
		{
			var showAdvanced = ES2.Load<bool>(prefTag);
			showAdvancedGraphics = showAdvanced;
		}

		prefTag = Utils.GetPrefTag("pref_high_score_quick_survival");
		if (ES2.Exists(prefTag))
		{
			QuickSurvivalHighScore = ES2.Load<int>(prefTag);
		}

		prefTag = Utils.GetPrefTag("pref_max_days_infinite_mode");
		if (ES2.Exists(prefTag))
		{
			InfiniteModeDaysSurvived = ES2.Load<int>(prefTag);
		}
	}

	public bool HasAdvancedGraphics()
	{
		bool hasAdvancedGraphics = true;

		return hasAdvancedGraphics;
	}

	#region Remote Settings
	/// <summary>
	/// Handler for RemoteSettings.Updated. Every GetInt, GetFloat, GetBool and GetString call
	/// passes the current field as the fallback, so keys missing from the remote set leave fields
	/// as they were. Nothing here calls AdjustResolution, so a remote change to
	/// showAdvancedGraphics applies at the next AdjustResolution call.
	/// </summary>
	private void HandleRemoteUpdate()
	{
		daysLeftToWin = RemoteSettings.GetInt("prop_days_total", daysLeftToWin);
		daysLeftToWinFreeVersion = RemoteSettings.GetInt("prop_days_total_free_version", daysLeftToWinFreeVersion);

		gameSecsInDay = RemoteSettings.GetInt("prop_day_duration_secs", gameSecsInDay);
		extraGameSecsInFirstDay = RemoteSettings.GetInt("prop_extra_game_secs_first_day", extraGameSecsInFirstDay);
		gameSecsInNight = RemoteSettings.GetInt("prop_night_duration_secs", gameSecsInNight);

		enemyNumIncrementPerDay = RemoteSettings.GetFloat("prop_enemy_increment_per_day", enemyNumIncrementPerDay);
		enemyNumIncrementPerDayHard = RemoteSettings.GetFloat("prop_enemy_increment_per_day_hard", enemyNumIncrementPerDayHard);

		maxEnemies = RemoteSettings.GetInt("prop_max_enemies", maxEnemies);
		maxEnemiesHard = RemoteSettings.GetInt("prop_max_enemies_hard", maxEnemiesHard);

		resourceFood = RemoteSettings.GetInt("prop_res_food_initial", resourceFood);
		resourceWood = RemoteSettings.GetInt("prop_res_wood_initial", resourceWood);
		resourceGold = RemoteSettings.GetInt("prop_res_stone_initial", resourceGold);
		resourceFoodQuickSurvival = RemoteSettings.GetInt("prop_res_food_initial_quicksurvival", resourceFoodQuickSurvival);
		resourceWoodQuickSurvival = RemoteSettings.GetInt("prop_res_wood_initial_quicksurvival", resourceWoodQuickSurvival);
		resourceGoldQuickSurvival = RemoteSettings.GetInt("prop_res_stone_initial_quicksurvival", resourceGoldQuickSurvival);

		resourceFoodMax = RemoteSettings.GetInt("prop_res_food_max", resourceFoodMax);
		resourceWoodMax = RemoteSettings.GetInt("prop_res_wood_max", resourceWoodMax);
		resourceGoldMax = RemoteSettings.GetInt("prop_res_gold_max", resourceGoldMax);

		thirdPersonCamFollowDistance = RemoteSettings.GetFloat("prop_3rd_cam_follow_distance", thirdPersonCamFollowDistance);
		thirdPersonCamHeight = RemoteSettings.GetFloat("prop_3rd_cam_follow_height", thirdPersonCamHeight);


		enemyMaxHealth = RemoteSettings.GetFloat("prop_unit_enemy_health_max", enemyMaxHealth);
		enemyMaxAttack = RemoteSettings.GetFloat("prop_unit_enemy_attack_max", enemyMaxAttack);

		enemyMaxHealthHard = RemoteSettings.GetFloat("prop_unit_enemy_health_max_hard", enemyMaxHealthHard);
		enemyMaxAttackHard = RemoteSettings.GetFloat("prop_unit_enemy_attack_max_hard", enemyMaxAttackHard);

		enemyHealthIncreaseInInfiniteMode = RemoteSettings.GetFloat("prop_unit_enemy_health_inc_infinite_mode", enemyHealthIncreaseInInfiniteMode);
		enemyAttackIncreaseInInfiniteMode = RemoteSettings.GetFloat("prop_unit_enemy_attack_inc_infinite_mode", enemyAttackIncreaseInInfiniteMode);

		enemyHealthIncreaseInInfiniteModeHard = RemoteSettings.GetFloat("prop_unit_enemy_health_inc_infinite_mode_hard", enemyHealthIncreaseInInfiniteModeHard);
		enemyAttackIncreaseInInfiniteModeHard = RemoteSettings.GetFloat("prop_unit_enemy_attack_inc_infinite_mode_hard", enemyAttackIncreaseInInfiniteModeHard);

		showLeaderboardButton = RemoteSettings.GetBool ("prop_ui_show_leaderboard_button", showLeaderboardButton);
		showAchievementsButton = RemoteSettings.GetBool ("prop_ui_show_achievements_button", showAchievementsButton);

		incrementEnemyDifficultyInAllModes = RemoteSettings.GetBool("prop_should_increase_enemy_difficulty_all_modes", incrementEnemyDifficultyInAllModes);

		creepRespawnTimeMin = RemoteSettings.GetFloat ("prop_creep_respawn_time_min", creepRespawnTimeMin);
		creepRespawnTimeMax = RemoteSettings.GetFloat ("prop_creep_respawn_time_max", creepRespawnTimeMax);
		creepFightEnabled = RemoteSettings.GetBool ("prop_creep_fight_enabled", creepFightEnabled);
		creepFightUseRandomPos = RemoteSettings.GetBool ("prop_creep_fight_use_random_pos", creepFightUseRandomPos);
		creepsFightTimeMin = RemoteSettings.GetFloat ("prop_creep_fight_time_min", creepsFightTimeMin);
		creepsFightTimeMax = RemoteSettings.GetFloat ("prop_creep_fight_time_max", creepsFightTimeMax);

		capturedAttackStatMultiplier = RemoteSettings.GetFloat ("prop_capturable_attack_stat_multiplier", capturedAttackStatMultiplier);
		capturedHealthStatMultiplier = RemoteSettings.GetFloat ("prop_capturable_health_stat_multiplier", capturedHealthStatMultiplier);
		capturedVisionRangeMultiplier = RemoteSettings.GetFloat ("prop_capturable_vision_stat_multiplier", capturedVisionRangeMultiplier);
		closestTeammateAttackerVisionMultiplier = RemoteSettings.GetFloat ("prop_closest_teammate_attacker_vision_multiplier", closestTeammateAttackerVisionMultiplier);

		heroRespawnTime = RemoteSettings.GetFloat ("prop_hero_respawn_time", heroRespawnTime);

		daysAfterRateGameButtonShown = RemoteSettings.GetInt ("prop_days_rate_game_button_shown", daysAfterRateGameButtonShown);
		numSFXPerFrame = RemoteSettings.GetInt ("prop_num_sfx_per_frame", numSFXPerFrame);

		researchMaxLevel = RemoteSettings.GetInt ("prop_research_max_level", researchMaxLevel);

		shipCost = RemoteSettings.GetInt ("prop_ship_cost", shipCost);

		modForShowingSupportPopup = RemoteSettings.GetInt("prop_mod_show_support_popup", modForShowingSupportPopup);

		showToggleViewButtonOnNonMobilePlatform = RemoteSettings.GetBool("prop_show_toggle_view_button_on_non_mobile_platform", showToggleViewButtonOnNonMobilePlatform);

		rateButtonRedirectToAppStorePage = RemoteSettings.GetBool("prop_rate_button_redirect_appstore_page", rateButtonRedirectToAppStorePage);

		isAdsEnabled = RemoteSettings.GetBool("prop_is_ads_enabled", isAdsEnabled);
		isAdThrottlingEnabled = RemoteSettings.GetBool("prop_is_ad_throttling_enabled", isAdThrottlingEnabled);
		isAdsOnDeveloperPopupEnabled = RemoteSettings.GetBool("prop_is_ads_on_developer_popup_enabled", isAdsOnDeveloperPopupEnabled);
		showAdsBeforeFirstGame = RemoteSettings.GetBool("prop_show_ads_before_first_game", showAdsBeforeFirstGame);

		showCharacterTryButton = RemoteSettings.GetBool("prop_show_character_try_button", showCharacterTryButton);
		showCharacterAdsButton = RemoteSettings.GetBool("prop_show_character_ads_button", showCharacterAdsButton);

		numAdsToWatchToUnlockDruid = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_druid", numAdsToWatchToUnlockDruid);
		numAdsToWatchToUnlockGypsy = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_gypsy", numAdsToWatchToUnlockGypsy);
		numAdsToWatchToUnlockKing = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_king", numAdsToWatchToUnlockKing);
		numAdsToWatchToUnlockWizard = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_wizard", numAdsToWatchToUnlockWizard);
		numAdsToWatchToUnlockQueen = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_queen", numAdsToWatchToUnlockQueen);
		numAdsToWatchToUnlockWitch = RemoteSettings.GetInt("prop_num_ads_to_watch_to_unlock_witch", numAdsToWatchToUnlockWitch);

		show3rdPersonControls = RemoteSettings.GetBool("prop_show_3rd_person_controls", show3rdPersonControls);
		show3rdPersonControlsTutorial = RemoteSettings.GetBool("prop_show_3rd_person_controls_tutorial", show3rdPersonControlsTutorial);
		show3rdPersonControlsOptionsButton = RemoteSettings.GetBool("prop_show_3rd_person_controls_options_button", show3rdPersonControlsOptionsButton);
		// When this key exists remotely, it replaces the value LoadPrefs read from the saved pref.
		showAdvancedGraphics = RemoteSettings.GetBool("prop_show_advanced_graphics", showAdvancedGraphics);
		showDepthOfField = RemoteSettings.GetBool("prop_show_depth_of_field", showDepthOfField);
		showHealButton = RemoteSettings.GetBool("prop_show_heal_button", showHealButton);
		showStanceOptions = RemoteSettings.GetBool("prop_show_stance_options", showStanceOptions);
		showStanceUIOptionsButton = RemoteSettings.GetBool("prop_show_stance_UI_options_popup_button", showStanceUIOptionsButton);

		canReviveFailedGames = RemoteSettings.GetBool ("prop_can_revive_failed_games", canReviveFailedGames);

		isMultiplayerEnabled = RemoteSettings.GetBool ("prop_is_multiplayer_enabled", isMultiplayerEnabled);

		followHeroNumLimit = RemoteSettings.GetInt("prop_num_warriors_follow_hero_limit", followHeroNumLimit);

        isCaptureEnabled = RemoteSettings.GetBool("prop_is_capture_enabled", isCaptureEnabled);

		isUnlockingPeasantThroughRatingEnabled = RemoteSettings.GetBool("prop_is_unlocking_peasant_enabled", isUnlockingPeasantThroughRatingEnabled);

		maxNumEnemyTowersTowerRushMode = RemoteSettings.GetInt("prop_num_enemy_towers_in_tower_rush_mode", maxNumEnemyTowersTowerRushMode);

		quickSurvivalNumResourcesPerSec = RemoteSettings.GetFloat("prop_quick_survival_resources_per_sec", quickSurvivalNumResourcesPerSec);
		quickSurvivalNumEnemiesIncreasePerWave = RemoteSettings.GetFloat("prop_quick_survival_enemies_increase_per_wave", quickSurvivalNumEnemiesIncreasePerWave);
		quickSurvivalMaxEnemiesPerWave = RemoteSettings.GetInt("prop_quick_survival_enemies_max_per_wave", quickSurvivalMaxEnemiesPerWave);

		standaloneZoomAmountMouseWheel = RemoteSettings.GetFloat("prop_standalone_mouse_wheel_zoom_amount", standaloneZoomAmountMouseWheel);
		developerPopupTitle = RemoteSettings.GetString("prop_developer_popup_title", developerPopupTitle);

		// Sent after every field has been written, so listeners read the complete updated set;
		// nothing is sent when Context.Me or its EventManager is null.
		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent(EventId.RemoteSettingsUpdated);
		}
	}

	/// <summary>
	/// In the full build this returns daysLeftToWin. In a free build that is neither purchased nor
	/// unlocked through areGameModesUnlockedInFreeVersion, it returns daysLeftToWinFreeVersion.
	/// </summary>
	public int GetDaysLeftToWin()
	{
		int daysLeft = IsUnlockedVersion() ? daysLeftToWin : daysLeftToWinFreeVersion;
		return daysLeft;
	}
	#endregion

	public void Update()
	{
		
	}
}
