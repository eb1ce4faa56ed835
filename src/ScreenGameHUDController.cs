/*
 * Drives the in-game HUD: buttons and stance toggles turn clicks into EventManager events, and
 * observed game events update texts, the day bar, notifications and which buttons are visible.
 * OnEvent and the helpers look up elements by the names Initialize registers, so Initialize must
 * run before any event is handled. State is shared across these paths: lastHireableEntity and
 * lastTriggerZoneTriggered hold what the next hire or zone-button click acts on, and
 * isSettingStanceToggles keeps toggle updates made in code from sending stance requests. DoUpdate
 * refreshes the day bar about once a second and keeps the unit options panel over its entity.
 * HandleDrag and HandleRelease draw the drag rectangle and pass its viewport corners to the
 * SelectionManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.Analytics;
using DG.Tweening;


public class ScreenGameHUDController : ScreenControllerBase
{
    /// <summary>
    /// Alpha of the view-toggle image as read in Initialize, before any tween runs;
    /// TutorialToggleViewShown restores it after stopping the blinking fade.
    /// </summary>
    private float toggleButtonAlpha;

    /// <summary>
    /// Alpha a revived character portrait fades back to, while a dead one fades to 0.1.
    /// </summary>
    private const float UNSELECTED_ALPHA = 0.5f;
    /// <summary>
    /// Seconds for each portrait cross-fade in DisableCharacter and ReviveCharacter.
    /// </summary>
    private const float ALPHA_DURATION = 0.2f;
    /// <summary>
    /// One flag per character slot; Initialize creates three, and its Length sets how many
    /// ImageCharacter images get registered.
    /// </summary>
    private bool[] disabledCharacterButtons;
    private int lastDisabledCharacterButtonClicked = -1;

    /// <summary>
    /// Id of the last trigger zone the player's hero entered or left; OnTriggerZoneButtonClicked
    /// sends it and then clears it.
    /// </summary>
    private string lastTriggerZoneTriggered;
    /// <summary>
    /// Entity that HireTargetButton acts on. It is set only when HireableTargetChanged reports a
    /// valid, hireable character, and it is cleared whenever the button is hidden for it.
    /// </summary>
    private Entity lastHireableEntity;
    private Sequence divMainBuildSequence;

    public ScreenGameHUDController()
    {
    }

    /// <summary>
    /// Registers the HUD elements by name and wires their handlers; the rest of the class looks
    /// them up by the same names, so a rename must be matched everywhere.
    /// </summary>
    public override void Initialize()
    {
        // Created before the portrait loop further down, which reads its Length.
        disabledCharacterButtons = new bool[] { false, false, false };

        // Cached zone, hire target, options panel and timer are reset so a repeated Initialize
        // starts with no leftover state.
        lastTriggerZoneTriggered = null;

        lastDisabledCharacterButtonClicked = -1;
        lastHireableEntity = null;

        selectedUnitOptions = null;

        // Starting at 0 makes the first DoUpdate refresh the day bar at once: 0 minus dt is below
        // zero, so the refresh fires and the timer reloads to 1 second.
        dayProgressUpdateTimer = 0;

        AddButtonHandler("Reset", OnResetClicked);
        AddButtonHandler("PauseButton", OnPauseClicked);
        AddButtonHandler("InfoButton", OnInfoClicked);

        AddButtonHandler("TriggerZoneButton", OnTriggerZoneButtonClicked);
        // Hidden until TriggerZoneTriggered shows it for a known zone id.
        buttonDictionary["TriggerZoneButton"].gameObject.SetActive(false);

        AddButtonHandler("HireTargetButton", OnHireButtonClicked);
        // Hidden until HireableTargetChanged supplies a hireable character.
        buttonDictionary["HireTargetButton"].gameObject.SetActive(false);


        AddButtonHandler("PlayerViewToggle", OnViewToggleClicked);
        // Read now, from the value set on the image, so the tutorial blink can later be undone to
        // exactly this alpha.
        toggleButtonAlpha = GetButtonGO("PlayerViewToggle").GetComponent<Image>().color.a;

        GameObject stanceLayout = RegisterGameObject("SelectedUnitStanceLayout");
        GameObject toggleAggressive = Utils.FindGameObject(stanceLayout, "ToggleAggressive");
        GameObject toggleStandGround = Utils.FindGameObject(stanceLayout, "ToggleStandGround");
        GameObject toggleFollow = Utils.FindGameObject(stanceLayout, "ToggleFollow");
        toggleStanceAggressive = toggleAggressive.GetComponent<Toggle>();
        toggleStanceStandGround = toggleStandGround.GetComponent<Toggle>();
        toggleStanceFollow = toggleFollow.GetComponent<Toggle>();

        // Clearing first means a second Initialize does not leave two copies of each listener,
        // which would send every stance request twice.
        toggleStanceAggressive.onValueChanged.RemoveAllListeners();
        toggleStanceStandGround.onValueChanged.RemoveAllListeners();
        toggleStanceFollow.onValueChanged.RemoveAllListeners();

        // Each toggle maps to one stance: Aggressive to DefaultWander, StandGround to StandGround,
        // Follow to FollowTeamLeader.
        toggleStanceAggressive.onValueChanged.AddListener(OnStanceAggressiveChanged);
        toggleStanceStandGround.onValueChanged.AddListener(OnStanceStandGroundChanged);
        toggleStanceFollow.onValueChanged.AddListener(OnStanceFollowChanged);


        AddButtonHandler("AttackButton", OnAttackButtonClicked);
        AddButtonHandler("SpecialAttackButton", OnSpecialAttackButtonClicked);

        // Show contextual info
        RegisterTextBox("GameTimeSecs");

        selectedUnitOptions = RegisterGameObject("SelectedUnitOptions");
        selectedUnitOptionsRect = selectedUnitOptions.GetComponent<RectTransform>();
        // Stays hidden until a mass-selectable entity is selected; see ShowSelectedUnitOptions.
        selectedUnitOptions.SetActive(false);

        AddButtonHandler("SelectSimilar", OnSelectSimilarButtonClicked);
        AddButtonHandler("CloseSelectedUnitContainer", OnCloseSelectedUnitOptionsClicked);

        // village info
        RegisterGameObject("ScoreContainer");
        RegisterTextBox("ScoreText");        

        RegisterGameObject("GoalContainer");
        RegisterTextBox("GoalText");
        RegisterTextBox("GoalTitle");

        // clock
        RegisterGameObject("ShipProgressBarButton");
        AddButtonHandler("ShipProgressBarButton", OnShipProgressButtonClicked);
        RegisterImage("ShipProgressBar");
        RegisterTextBox("ShipProgressText");

        // population
        RegisterGameObject("PopulationContainer");
        RegisterTextBox("PopulationValue");

        // days
        RegisterTextBox("DaysLeft");

        RegisterTextBox("NotificationText");
        RegisterTextBox("TutorialText");

        // One-based loop. With three slots it registers ImageCharacter1 to ImageCharacter3, which
        // matches the +1 used by DisableCharacter and ReviveCharacter.
        for (int i = 1; i <= disabledCharacterButtons.Length; i++)
        {
            RegisterImage("ImageCharacter" + i);
        }

        RegisterGameObject("ReviveCharacterSlideInPopup");
        // Both revive popups start hidden; RevivableGameEnded opens the game popup later.
        ShowReviveCharacterSlideInPopup(false);

        RegisterGameObject("ReviveGamePopup");
        ShowGameObject("ReviveGamePopup", false);

        AddButtonHandler("ReviveGameButton", OnReviveYesButtonClicked);
        AddButtonHandler("CancelReviveButton", OnReviveNoButtonClicked);

        // The thumbstick parts are found under the container; OnEvent moves innerRect and
        // outerRect on press, drag and release.
        thumbstickContainer = Utils.FindGameObject(ScreenGO, "ThumbstickContainer");
        thumbstickOuter = Utils.FindGameObject(thumbstickContainer, "Outer");
        thumbstickInner = Utils.FindGameObject(thumbstickContainer, "Inner");

        innerRect = thumbstickInner.GetComponent<RectTransform>();
        outerRect = thumbstickOuter.GetComponent<RectTransform>();

        // Shows the special attack's cost from the costWarriorSpecialAttack id.
        UIUtils.ShowCosts(GetButtonGO("SpecialAttackButton"), "costWarriorSpecialAttack");

        selectionRectangle = RegisterGameObject("SelectionRectangle").GetComponent<RectTransform>();

        RefreshDebugStates();

        // Shown last, after every element it uses is registered and set.
        Show(true);
    }

    private void OnCloseSelectedUnitOptionsClicked() {
        ShowSelectedUnitOptions(false);
    }

    /// <summary>
    /// The request goes out before the panel hides; the panel closes either way.
    /// </summary>
    private void OnSelectSimilarButtonClicked() {
        Context.Me.EventManager.SendEvent(EventId.UIHUDSelectSimilarUnitsButtonClicked);
        ShowSelectedUnitOptions(false);
    }

    /// <summary>
    /// Only the switch to on sends a request. When a toggle turns off, nothing is sent, so a single
    /// choice produces a single request.
    /// </summary>
    void OnStanceAggressiveChanged(bool isSelected) {
        if (isSelected) {
            SendStanceChangedEvent(StanceType.DefaultWander);
        }
    }

    void OnStanceStandGroundChanged(bool isSelected) {
        if (isSelected) {
            SendStanceChangedEvent(StanceType.StandGround);
        }
    }

    void OnStanceFollowChanged(bool isSelected) {
        if (isSelected) {
            SendStanceChangedEvent(StanceType.FollowTeamLeader);
        }
    }

    /// <summary>
    /// Sends a stance request for the primary selection, and is skipped when that selection is not
    /// valid. The event object comes from CookieManager and is refilled with SetParams before each
    /// send rather than created anew.
    /// </summary>
    private void SendStanceChangedEvent(StanceType stanceType) {
        Entity selectedEntity = Context.Me.SelectionManager.SelectedEntity;
        if (!isSettingStanceToggles && EntityUtils.IsValid(selectedEntity)) {
            StanceChangeEvent stanceChangeEvent = Context.Me.CookieManager.StanceChangeEvent;
            stanceChangeEvent.SetParams(stanceType, selectedEntity);
            Context.Me.EventManager.SendEvent(EventId.StanceChangeRequested, stanceChangeEvent);
        }
    }

    /// <summary>
    /// Requests a hire of the cached target. The button is hidden when the cache is empty or
    /// invalid, or when the request throws.
    /// </summary>
    void OnHireButtonClicked()
    {
        if (lastHireableEntity != null && EntityUtils.IsValid(lastHireableEntity))
        {
            try
            {
                Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, lastHireableEntity);

                // The cache is checked again after the request, because this class clears it on
                // EntityHired, EntityCaptured and EntityDied. The button stays only while the
                // target is still uncaptured.
                if (lastHireableEntity != null && EntityUtils.IsValid(lastHireableEntity) && lastHireableEntity.Has<CapturableComponent>(ComponentType.CapturableComponent))
                {
                    CapturableComponent capturableComponent = lastHireableEntity.Get<CapturableComponent>(ComponentType.CapturableComponent);
                    if (capturableComponent != null)
                    {
                        ShowButton("HireTargetButton", !capturableComponent.IsCaptured);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the request hides the button, so the HUD stops offering a
                // hire that just failed.
                Debug.LogErrorFormat("[OnHireButtonClicked] Exception: {0}", e.Message);
                ShowButton("HireTargetButton", false);
            }
        }
        else
        {
            // A cached entity that is no longer valid is dropped and its button hidden.
            lastHireableEntity = null;
            ShowButton("HireTargetButton", false);
        }
    }

    void OnInfoClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIInfoClicked);
    }

    void OnShipProgressButtonClicked()
    {
    }

    /// <summary>
    /// Each id observed here reaches OnEvent's switch.
    /// </summary>
    public override void RegisterEvents()
    {
        ObserveEvent(EventId.MovementThumbstickPressed);
        ObserveEvent(EventId.MovementThumbstickDragged);
        ObserveEvent(EventId.MovementThumbstickReleased);
        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.RemoteSettingsUpdated);
        ObserveEvent(EventId.ButtonUnityInputFire1Pressed);
        ObserveEvent(EventId.ButtonUnityInputFire2Pressed);
        ObserveEvent(EventId.GameTimeChanged);
        ObserveEvent(EventId.DaysSurvivedChanged);
        ObserveEvent(EventId.EnemyTeamScoreChanged);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.QuickSurvivalScoreUpdated);
        ObserveEvent(EventId.QuickSurvivalWaveStarted);
        ObserveEvent(EventId.GoalStatusUpdated);
        ObserveEvent(EventId.DayStarted);
        ObserveEvent(EventId.NightStarted);
        ObserveEvent(EventId.BuildingBuffGranted);
        ObserveEvent(EventId.ResearchCompleted);
        ObserveEvent(EventId.SelectedEntitySet);
        ObserveEvent(EventId.SelectedSecondaryEntitiesSet);
        ObserveEvent(EventId.SelectedSecondaryEntitiesReset);
        ObserveEvent(EventId.EntityStanceSet);
        ObserveEvent(EventId.PopulationValueChanged);
        ObserveEvent(EventId.PopulationLimitReached);
        ObserveEvent(EventId.ShowTutorialText);
        ObserveEvent(EventId.ShowNotificationText);
        ObserveEvent(EventId.NeedMoreResources);
        ObserveEvent(EventId.NextWaveSecondsChanged);
        ObserveEvent(EventId.PlayerCharacterDied);
        ObserveEvent(EventId.PlayerCharacterRevived);
        ObserveEvent(EventId.BountyHunterHired);
        ObserveEvent(EventId.EntityCaptured);
        ObserveEvent(EventId.EntityHired);
        ObserveEvent(EventId.CrystalMineCaptured);
        ObserveEvent(EventId.FinalShipBuildPercent);
        ObserveEvent(EventId.DebugAutoSpawnMinionsSet);
        ObserveEvent(EventId.HireableTargetChanged);
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.EntityDamaged);
        ObserveEvent(EventId.TutorialToggleViewShown);
        ObserveEvent(EventId.RevivableGameEnded);
        ObserveEvent(EventId.TriggerZoneEntered);
        ObserveEvent(EventId.TriggerZoneExited);
    }
        
    private void ShowReviveCharacterSlideInPopup(bool show)
    {
        gameObjectDictionary["ReviveCharacterSlideInPopup"].SetActive(show);
    }

    /// <summary>
    /// Logs an analytics event tagged with the game mode, then shows a rewarded ad whose result
    /// goes to AdCallback.
    /// </summary>
    private void OnReviveYesButtonClicked()
    {
        // analytics
        Analytics.CustomEvent(string.Format("ReviveGame-Ad-Watched-{0}", Context.Me.GameplayManager.GetGameModeString()));

        DebugEngine.Instance.ShowRewardedAd(AdCallback);
    }

    private void OnReviveNoButtonClicked()
    {
        HandleReviveCancelled();
    }

    /// <summary>
    /// Declining the revive closes the popup and ends the game through EndGame(false).
    /// </summary>
    void HandleReviveCancelled()
    {
        HideRevivePopup();

        // just end the game for now
        Context.Me.GameplayManager.EndGame(false);
    }

    void HideRevivePopup()
    {
        ShowGameObject("ReviveGamePopup", false);
        // The closure is announced after the popup is hidden, so listeners see it already gone.
        Context.Me.EventManager.SendEvent(EventId.UIReviveGameUIClosed);
    }

    /// <summary>
    /// Any result other than Finished, such as a skipped or failed ad, counts as declining. A
    /// finished ad logs its analytics event, asks the game mode to revive, broadcasts
    /// ReviveGameRequested and only then closes the popup.
    /// </summary>
    private void AdCallback(ShowResult result)
    {
        if (result != ShowResult.Finished)
        {
            HandleReviveCancelled();
            return;
        }

        // analytics
        Analytics.CustomEvent(string.Format("ReviveGame-Ad-Finished-{0}", Context.Me.GameplayManager.GetGameModeString()));
        
        // issuing commands for game mode to attempt to revive
        Context.Me.GameplayManager.GameModeObject.ReviveGame();
        Context.Me.EventManager.SendEvent(EventId.ReviveGameRequested);

        HideRevivePopup();
    }

    void SetShipBuildProgress(int progressPercent)
    {
        SetText("ShipProgressText", string.Format("ship: {0}%", progressPercent));
        SetImageFillAmount("ShipProgressBar", progressPercent <= 0 ? 0 : progressPercent / 100f);
    }

    void SetScore(int score)
    {
        SetText("ScoreText", (score).ToString());
    }

    void SetGoalText(string text)
    {
        SetText("GoalText", text);
    }

    /// <summary>
    /// Writes the day count into ShipProgressText, led by the localized hud_days label. With finite
    /// days it reads label: days/target, so 3 days and a GetDaysLeftToWin of 10 give label: 3/10;
    /// otherwise it is just label: days.
    /// </summary>
    void SetDaysSurvived(int days)
    {
        int daysLeft = DebugEngine.Instance.GetDaysLeftToWin();
        string text = string.Empty;
        string daysString = LocalizationManager.Instance.GetString("hud_days");

        if (Context.Me.GameplayManager.GameModeObject.HasFiniteDaysLeft())
        {
            text = string.Format("{2}: {0}/{1}", days, daysLeft, daysString);
        }
        else
        {
            text = string.Format("{1}: {0}", days, daysString);
        }

        SetText("ShipProgressText", text);
    }

    /// <summary>
    /// Fills the bar with the share of the current day or night period that has passed. A total of
    /// 0 is replaced by 1 so nothing divides by zero, and the result is clamped to 0..1; for
    /// example, 30 of 120 seconds gives 0.25.
    /// </summary>
    void SetDayProgressPercent()
    {
        float total = Context.Me.DayNightManager.GetTotalSecondsInCurrentPeriod();
        float elapsed = Context.Me.DayNightManager.GetElapsedSecondsInCurrentPeriod();
        float normalizedProgress = elapsed / (total > 0 ? total : 1);
        normalizedProgress = Mathf.Clamp01(normalizedProgress);

        SetImageFillAmount("ShipProgressBar", normalizedProgress);
    }

    /// <summary>
    /// Whether the settings offer the view toggle at all; the button also needs a selection.
    /// </summary>
    public bool IsViewToggleOffered()
    {
        // On mobile the platform check alone passes; elsewhere
        // showToggleViewButtonOnNonMobilePlatform must be set. Both cases also need
        // show3rdPersonControls and a mode that is not multiplayer.
        bool onMobile = Utils.IsMobilePlatform();
        bool showViewToggle =
            (onMobile) ||
            (
                !onMobile &&
                DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform);

        return showViewToggle && DebugEngine.Instance.show3rdPersonControls && !Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode();
    }

    /// <summary>
    /// Refreshes every control that depends on the selection; it runs on selection changes, remote
    /// settings, game start and stance changes of the selected entity.
    /// </summary>
    void ShowSelectedEntityButtons()
    {
        Entity selectedEntity = Context.Me.SelectionManager.SelectedEntity;
        bool isSelectedEntityValid = EntityUtils.IsValid(selectedEntity);
        // A unit here is a valid selection that is neither the player nor a villager; only such
        // units get stance controls from the primary selection.
        bool isSelectedEntityUnit = isSelectedEntityValid && !EntityUtils.IsPlayer(selectedEntity) && !EntityUtils.IsVillager(selectedEntity);

        // ui
        ShowButton("PlayerViewToggle", isSelectedEntityValid && IsViewToggleOffered());
        ShowButton("SpecialAttackButton", DebugEngine.Instance.showHealButton && isSelectedEntityValid);
        // The stance layout also appears while a secondary selection is on, even if the primary
        // entity is not a unit.
        ShowGameObject("SelectedUnitStanceLayout", DebugEngine.Instance.showStanceOptions && (isSelectedEntityUnit || Context.Me.SelectionManager.IsSecondarySelectionOn));

        SetStanceToggle(isSelectedEntityUnit);
        // This always asks to show, but ShowSelectedUnitOptions still hides the panel unless the
        // entity is mass-selectable.
        ShowSelectedUnitOptions(true);
    }

    /// <summary>
    /// The panel shows only when asked and when the selected entity is mass-selectable. It is then
    /// placed at the entity's screen position, which DoUpdate keeps updating each frame.
    /// </summary>
    void ShowSelectedUnitOptions(bool show) {
        Entity selectedEntity = Context.Me.SelectionManager.SelectedEntity;

        bool isSelectedEntityMassSelectable = Context.Me.SelectionManager.IsEntityMassSelectable(selectedEntity, true);

        bool showSelectedUnitOptions = show && isSelectedEntityMassSelectable;
        selectedUnitOptions.SetActive(showSelectedUnitOptions);

        if (showSelectedUnitOptions)
        {
            Vector3 selectedUnitPos = Camera.main.WorldToScreenPoint(selectedEntity.Position);
            selectedUnitOptionsRect.position = selectedUnitPos;
        }
    }

    /// <summary>
    /// Receives the unit check from ShowSelectedEntityButtons. When it is false and a secondary
    /// selection is on, the first secondary entity's stance is shown instead. When no valid entity
    /// results, the toggles keep their last values.
    /// </summary>
    void SetStanceToggle(bool isSelectedEntityValid)
    {
        Entity selectedEntity = isSelectedEntityValid ? Context.Me.SelectionManager.SelectedEntity : null;

        if (!isSelectedEntityValid && Context.Me.SelectionManager.IsSecondarySelectionOn)
        {
            List<Entity> secondaries = Context.Me.SelectionManager.SecondarySelectedEntities;
            if (secondaries != null && secondaries.Count > 0)
            {
                selectedEntity = secondaries[0];
            }
        }

        if (EntityUtils.IsValid(selectedEntity))
        {
            StanceComponent stanceComponent = selectedEntity.Get<StanceComponent>(ComponentType.StanceComponent);
            StanceType stanceType = stanceComponent.StanceType;

            // Setting isOn through code raises onValueChanged; the handlers send no request then.
            isSettingStanceToggles = true;
            toggleStanceAggressive.isOn = stanceType == StanceType.DefaultWander;
            toggleStanceStandGround.isOn = stanceType == StanceType.StandGround;
            toggleStanceFollow.isOn = stanceType == StanceType.FollowTeamLeader;
            isSettingStanceToggles = false;
        }
    }

    /// <summary>
    /// Runs each frame: counts the day-bar timer down and keeps the options panel over the selected
    /// entity.
    /// </summary>
    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        // count down for the ui update check
        if (dayProgressUpdateTimer >= 0)
        {
            // The timer reloads to 1 second each time it drops below zero, so the bar refreshes
            // about once a second; at a dt of 0.0167 that is every 60 frames.
            dayProgressUpdateTimer -= dt;
            if (dayProgressUpdateTimer < 0)
            {
                dayProgressUpdateTimer = 1f;
                SetDayProgressPercent();
            }
        }

        Entity selectedEntity = Context.Me.SelectionManager.SelectedEntity;

        // Follows the entity only while the panel is open; ShowSelectedUnitOptions decides when it
        // opens.
        if (selectedEntity != null && selectedUnitOptions != null && selectedUnitOptions.activeSelf)
        {
            selectedUnitOptionsRect.position = Camera.main.WorldToScreenPoint(selectedEntity.Position);
        }
    }

    /// <summary>
    /// Handles every observed event. Ids that need no HUD change here fall into empty cases.
    /// </summary>
    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.RevivableGameEnded:
                // Opens the revive popup, whose buttons lead to OnReviveYesButtonClicked or
                // OnReviveNoButtonClicked.
                ShowGameObject("ReviveGamePopup", true);
                break;

            case EventId.MovementThumbstickPressed:
                // The outer ring jumps to where the press landed.
                outerRect.position = args.Vector3Value;
                break;

            case EventId.MovementThumbstickDragged:
                innerRect.position = args.Vector3Value;

                // clamp
                Vector3 movement = innerRect.position - outerRect.position;
                // The knob may sit at most 15% of the screen height from the ring's center. On a
                // 1080-pixel-high screen that is 162 pixels, so a 200-pixel drag is pulled back to
                // 162 pixels in the same direction.
                float dist = INNER_CIRLCE_DIST * Screen.height;
                if(movement.magnitude > dist)
                {
                    innerRect.position = outerRect.position + movement.normalized * dist;
                }
                break;

            case EventId.MovementThumbstickReleased:
                // Releasing recenters the knob inside the ring.
                innerRect.localPosition = Vector3.zero;
                break;

            case EventId.GameViewToggled:
                buttonDictionary["AttackButton"].gameObject.SetActive(Context.Me.GameplayManager.IsThirdPersonView());

                // The special attack button sits at x -201 in third person, where the attack
                // button is also shown, and at -58 otherwise.
                bool isThirdPersonView = Context.Me.GameplayManager.IsThirdPersonView();
                float specialAttackButtonX = isThirdPersonView ? -201f : -58f;
                buttonDictionary["SpecialAttackButton"].GetComponent<RectTransform>().anchoredPosition = new Vector3(specialAttackButtonX, 47.6f, 0);

                // The thumbstick appears only in third-person view and only when
                // IsEditorOrNonMobilePlatform is true. When it is shown, the ring returns to its
                // default spot and the knob to the ring's center.
                bool onMobile = !Utils.IsEditorOrNonMobilePlatform();
                thumbstickContainer.SetActive(Context.Me.GameplayManager.IsThirdPersonView() && !onMobile);

                if (thumbstickContainer.activeSelf)
                {
                    outerRect.anchoredPosition = new Vector2(230, 215);
                    innerRect.anchoredPosition = Vector2.zero;
                }

                break;

            case EventId.QuickSurvivalScoreUpdated:
                SetScore(args.IntValue);
                break;

            case EventId.GoalStatusUpdated:
                SetGoalText(args.StringValue);
                break;

            case EventId.QuickSurvivalWaveStarted:
                // IntValue is the wave number and FloatValue the enemy count, cut to an int: 3 and
                // 12.7 show as wave 3, enemies 12, in red.
                ShowNotificationText(string.Format("{2}: {0}, {3}: {1}",
                                                   args.IntValue,
                                                   (int)args.FloatValue,
                                                   LocalizationManager.Instance.GetString("hud_wave"),
                                                   LocalizationManager.Instance.GetString("hud_enemies")), Color.red);
                break;

            case EventId.DayStarted:
                SetImageColor("ShipProgressBar", DebugEngine.Instance.dayProgressBarColor);
                break;

            case EventId.NightStarted: 
                SetImageColor("ShipProgressBar", DebugEngine.Instance.nightProgressBarColor);

                // The wave notice uses the day count and WaveNumEnemies, and appears only in modes
                // that spawn enemies at night.
                if (Context.Me.GameplayManager.GameModeObject.ShouldSpawnEnemiesAtNight())
                {
                    ShowNotificationText(string.Format("{2}: {0}, {3}: {1}",
                                                       Context.Me.GameplayManager.Days,
                                                       Context.Me.EnemyWaveManager.WaveNumEnemies,
                                                       LocalizationManager.Instance.GetString("hud_wave"),
                                                       LocalizationManager.Instance.GetString("hud_enemies")), Color.red);
                }
                break;

            case EventId.BuildingBuffGranted:
            {
                // show an alert UI
                ShowNotificationText(args.StringValue);
                break;
            }

            case EventId.EntityStanceSet:
                Entity selectedEntity = Context.Me.SelectionManager.SelectedEntity;
                bool isSelectedEntityValid = EntityUtils.IsValid(selectedEntity);
                // Only a stance change on the primary selection refreshes the controls, which also
                // resyncs the toggles through SetStanceToggle.
                if (args.Entity != null && args.Entity == selectedEntity)
                {
                    if (isSelectedEntityValid)
                    {
                        ShowSelectedEntityButtons();
                    }
                }
                break;

            case EventId.PopulationValueChanged:
            {
                if (Context.Me.PlayerContextManager.GetMainPlayer() != null)
                {
                    // Shows current over maximum population, for example 12/20, and is skipped
                    // when there is no main player.
                    SetText("PopulationValue", string.Format("{0}/{1}", args.IntValue, Context.Me.PlayerContextManager.GetMainPlayer().PopulationManager.PopulationMax));
                }
                break;
            }

            case EventId.NextWaveSecondsChanged:
                break;

            case EventId.PopulationLimitReached:
                ShowNotificationText(LocalizationManager.Instance.GetString("hud_notif_buildMoreHouses"));
                break;

            case EventId.NeedMoreResources:
            {
                int childWaveLevel = args.IntValue;
                string need = LocalizationManager.Instance.GetString("hud_notif_need");
                // Reads as the localized hud_notif_need text, then IntValue and the resource type,
                // shown in red.
                ShowNotificationText(string.Format("{2} {0} {1}!", childWaveLevel, args.ResourceType, need), Color.red);
                break;
            }

            case EventId.CrystalMineCaptured:
                // BoolValue true means the mine was gained, false that it was lost.
                ShowNotificationText(args.BoolValue ? "Crystal Mine Captured!" : "Lost Crystal Mine!");
                break;

            case EventId.ButtonUnityInputFire1Pressed:
                // Fire1 attacks only in third-person view, while Fire2 below triggers the special
                // attack in any view.
                if (Context.Me.GameplayManager.IsThirdPersonView())
                {
                    OnAttackButtonClicked();
                }
                break;

            case EventId.ButtonUnityInputFire2Pressed:
                OnSpecialAttackButtonClicked();
                break;

            case EventId.RemoteSettingsUpdated:
                ShowSelectedEntityButtons();
                break;

            case EventId.GameStarted:
            {
                // Sets up the widgets that depend on the mode once the game starts: the day count,
                // the selection controls, the day or night bar color, and which containers and
                // info button the game mode wants.
                SetDaysSurvived(Context.Me.GameplayManager.Days);
                ShowSelectedEntityButtons();
                SetImageColor("ShipProgressBar", Context.Me.DayNightManager.IsDay ? DebugEngine.Instance.dayProgressBarColor : DebugEngine.Instance.nightProgressBarColor);

                ShowGameObject("PopulationContainer", Context.Me.GameplayManager.GameModeObject.HasLimitedPopulationSpace());
                ShowGameObject("ShipProgressBarButton", Context.Me.GameplayManager.GameModeObject.ShouldShowDays());
                ShowGameObject("ScoreContainer", Context.Me.GameplayManager.GameModeObject.ShouldShowScore());
                ShowGameObject("GoalContainer", Context.Me.GameplayManager.GameModeObject.ShouldShowGoal());

                SetText("GoalTitle", Context.Me.GameplayManager.GameModeObject.GetGoalText());

                ShowButton("InfoButton", Context.Me.GameplayManager.GameModeObject.IsGameModeClassicGameplay());
                break;
            }

            case EventId.PlayerCharacterRevived:
            {
                ReviveCharacter(args.IntValue);
                break;
            }

            case EventId.EntityDied:
            {
                Entity entity = args.Entity;
                HideHireButtonIfCachedEntity(entity);
                break;
            }
                    
            case EventId.BountyHunterHired:
                ShowNotificationText("Hired Bounty Hunter!");
                break;

            case EventId.EntityCaptured:
            {
                Entity entity = args.Entity;
                if (EntityUtils.IsValid(entity))
                {
                    EntityVO vo = entity.Get<EntityComponent>(ComponentType.EntityComponent).VO;

                    string notificationText = string.Empty;
                    Color color = Color.white;

                    // When the captured entity's team is neither the local player's team nor
                    // FriendlyNeutral, the enemy text is shown in red; otherwise the captured text
                    // is shown in white.
                    if (entity.TeamId != Context.Me.PlayerContextManager.LocalPlayerTeamId && entity.TeamId != TeamID.FriendlyNeutral)
                    {
                        notificationText = string.Format("{1} {0}!", vo.Name, LocalizationManager.Instance.GetString("hud_enemiesCaptured"));
                        color = Color.red;
                    }
                    else
                    {
                        notificationText = string.Format("{0} {1}!", LocalizationManager.Instance.GetString("hud_button_captured"), vo.Name);
                    }

                    ShowNotificationText(notificationText, color);
                    // Clears the hire button if this entity was the cached target.
                    HideHireButtonIfCachedEntity(entity);
                }
                break;
            }

            case EventId.HireableTargetChanged:
            {
                Entity entity = args.Entity;

                // Only a valid, hireable character becomes the hire target; any other value, null
                // included, clears the cache and hides the button.
                if (entity != null && EntityUtils.IsValid(entity) && EntityUtils.IsCharacter(entity) && EntityUtils.IsHireable(entity))
                {
                    EntityVO entityVO = entity.Get<EntityComponent>(ComponentType.EntityComponent).VO;

                    // The label is the localized capture text followed by the lowercased name, and
                    // the cost comes from the entity's HireCostId.
                    SetButtonText("HireTargetButton", string.Format("{0} {1}", LocalizationManager.Instance.GetString("hud_button_capture"), entityVO.Name.ToLower()), false);
                    UIUtils.ShowCosts(GetButtonGO("HireTargetButton"), entityVO.HireCostId);
                    
                    lastHireableEntity = entity;

                    ShowButton("HireTargetButton", true);
                }
                else
                {
                    lastHireableEntity = null;
                    ShowButton("HireTargetButton", false);
                }
                break;
            }

            case EventId.EntityHired:
            {
                Entity entity = args.Entity;
                if (EntityUtils.IsValid(entity) && EntityUtils.IsCharacter(entity))
                {
                    EntityVO entityVO = entity.Get<EntityComponent>(ComponentType.EntityComponent).VO;
                    string notificationText = string.Format("{0} {1}!", LocalizationManager.Instance.GetString("hud_button_captured"), entityVO.Name);
                    ShowNotificationText(notificationText);

                    HideHireButtonIfCachedEntity(entity);
                }
                break;
            }
                    
            case EventId.DebugAutoSpawnMinionsSet:
                RefreshDebugStates();
                break;

            case EventId.SelectedEntitySet:
            case EventId.SelectedSecondaryEntitiesSet:
            case EventId.SelectedSecondaryEntitiesReset:
                ShowSelectedEntityButtons();
                break;

            case EventId.TutorialToggleViewShown:
            {
                bool shown = args.BoolValue;
                GameObject viewToggleButton = GetButtonGO("PlayerViewToggle");

                // Blinking is only started or stopped while the view toggle is visible.
                if (viewToggleButton.activeSelf)
                {
                    if (shown)
                    {
                        // Fades alpha to 0.1 over 0.5 seconds and back, looping without end (-1)
                        // until DOKill stops it.
                        viewToggleButton.GetComponent<Image>().DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                    }
                    else
                    {
                        Image image = viewToggleButton.GetComponent<Image>();

                        // stop tweening alpha value to its end value
                        image.DOKill();

                        // now set its alpha value manually back to its orig value (which should be set in the inspector)
                        Color color = image.color;
                        color.a = toggleButtonAlpha;
                        image.color = color;
                    }
                }

                break;
            }

            case EventId.FinalShipBuildPercent:
                break;

            case EventId.ResearchCompleted:
            {
                if (args.Entity != null && args.Entity.Has<ResearchComponent>(ComponentType.ResearchComponent))
                {
                    ResearchComponent rc = args.Entity.Get<ResearchComponent>(ComponentType.ResearchComponent);
                    // Description is a format string whose {0} receives TotalBuffValue.
                    string description = string.Format(rc.Description, rc.TotalBuffValue);
                    ShowNotificationText(string.Format("research completed: {0}", description));
                }
                break;
            }

            case EventId.EnemyTeamScoreChanged:
                break;

            case EventId.DaysSurvivedChanged:
                SetDaysSurvived(args.IntValue);
                break;

            case EventId.GameTimeChanged:
                break;

            case EventId.PlayerCharacterDied:
            {
                DisableCharacter(args.IntValue);
                break;
            }

            case EventId.EntityDamaged:
            {
                Entity entity = args.Entity;
                // Warns only when the damaged entity is the local team's TownCenter.
                if (EntityUtils.IsBuildingType(entity, BuildingType.TownCenter, Context.Me.PlayerContextManager.LocalPlayerTeamId))
                {
                    ShowNotificationText(string.Format("{0}!", LocalizationManager.Instance.GetString("hud_notif_villageFireAttack")), Color.red);
                }
                break;
            }

            case EventId.ShowTutorialText:
            {
                bool show = args.BoolValue;

                if (show)
                {
                    ShowTutorialText(args.StringValue);
                }
                else
                {
                    HideTutorialText();
                }
                break;
            }

            case EventId.TriggerZoneEntered:
            case EventId.TriggerZoneExited:
                // The zone's offer is for the player's own hero.
                if (args.Entity != null && args.Entity == Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player)
                {
                    // Entering shows the zone's button, and leaving hides it.
                    TriggerZoneTriggered(args.StringValue, eventid == EventId.TriggerZoneEntered);
                }
                break;

            case EventId.ShowNotificationText:
                string text = args.StringValue;
                bool isParsingStringTable = args.BoolValue;
                // BoolValue picks red when true and white otherwise.
                ShowNotificationText(text,  isParsingStringTable ? Color.red : Color.white);
                break;
        }
    }

    /// <summary>
    /// Hire state is cleared only for the cached target, so events about other entities leave the
    /// button as it is.
    /// </summary>
    void HideHireButtonIfCachedEntity(Entity entity)
    {
        if (entity == lastHireableEntity)
        {
            ShowButton("HireTargetButton", false);
            lastHireableEntity = null;
        }
    }

    /// <summary>
    /// Null or empty text is ignored, with no animation or sound.
    /// </summary>
    void ShowTutorialText(string text)
    {
        if (String.IsNullOrEmpty(text))
            return;

        Text textBox = SetText("TutorialText", text);
        // Hide is reset before Show fires, so a Hide set earlier is not left pending beside the
        // new Show.
        ResetTrigger("Hide", textBox);
        TriggerAnimation("Show", textBox);

        Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UITutorialText");
    }

    void HideTutorialText()
    {
        Text textBox = textBoxDictionary["TutorialText"];
        TriggerAnimation("Hide", textBox);
    }

    void ShowNotificationText(string text)
    {
        ShowNotificationText(text, Color.white);
    }

    /// <summary>
    /// Sets the text and its color, plays the popup animation and asks for the popup sound. Null or
    /// empty text does nothing at all.
    /// </summary>
    void ShowNotificationText(string text, Color color)
    {
        if (String.IsNullOrEmpty(text))
            return;

        Text textBox = SetText("NotificationText", text);
        textBox.color = color;
        TriggerAnimation("TriggerAction", textBox);

        Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIMessagePopup");
    }

    void OnAttackButtonClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIAttackButtonClicked);
    }

    void OnSpecialAttackButtonClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UISpecialAttackButtonClicked);
    }

    void OnViewToggleClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIViewToggleButtonClicked);
    }

    /// <summary>
    /// The zone id is stored for the button click even for unknown ids, but only bountyHunter and
    /// monster change the button's label and visibility, with fixed prices of 50 and 80.
    /// </summary>
    void TriggerZoneTriggered(string triggerZoneId, bool entered)
    {
        lastTriggerZoneTriggered = triggerZoneId;

        if (triggerZoneId == "bountyHunter")
        {
            int bHunterPrice = 50;
            this.SetButtonText(buttonDictionary["TriggerZoneButton"], string.Format("Hire Bounty Hunter ({0})", bHunterPrice));
            buttonDictionary["TriggerZoneButton"].gameObject.SetActive(entered);
        }
        else if (triggerZoneId == "monster")
        {
            int monsterPrice = 80;
            this.SetButtonText(buttonDictionary["TriggerZoneButton"], string.Format("Capture Monster ({0})", monsterPrice));
            buttonDictionary["TriggerZoneButton"].gameObject.SetActive(entered);
        }
    }

    void DisableCharacter(int characterIndex)
    {
        // characterIndex is zero-based and limited to 0..2 by the three-slot array, while the image
        // names are one-based, so slot 0 maps to "ImageCharacter1".
        disabledCharacterButtons[characterIndex] = true;
        imageDictionary["ImageCharacter" + (characterIndex + 1)].CrossFadeAlpha(0.1f, ALPHA_DURATION, true);
    }

    /// <summary>
    /// Marks the slot active again and fades its portrait back to UNSELECTED_ALPHA, using the same
    /// zero-based index as DisableCharacter.
    /// </summary>
    void ReviveCharacter(int characterIndex)
    {
        disabledCharacterButtons[characterIndex] = false;
        imageDictionary["ImageCharacter" + (characterIndex + 1)].CrossFadeAlpha(UNSELECTED_ALPHA, ALPHA_DURATION, true);
    }

    void OnResetClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIResetClicked);
    }

    void OnPauseClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIPauseClicked);
    }

    void OnTriggerZoneButtonClicked()
    {
        // The stored zone id is sent before it is cleared. The button then hides until the next
        // zone entry.
        Context.Me.EventManager.SendEvent(EventId.TriggerZoneActionPerformed, lastTriggerZoneTriggered);

        buttonDictionary["TriggerZoneButton"].gameObject.SetActive(false);
        lastTriggerZoneTriggered = null;
    }

    void RefreshDebugStates()
    {
    }

    /// <summary>
    /// Filled in Initialize by searching the screen for ThumbstickContainer and its Outer and Inner
    /// children.
    /// </summary>
    public GameObject thumbstickInner = null;
    public GameObject thumbstickOuter = null;
    public GameObject thumbstickContainer = null;

    private Toggle toggleStanceAggressive;
    private Toggle toggleStanceStandGround;
    private Toggle toggleStanceFollow;
    private bool isSettingStanceToggles;

    /// <summary>
    /// Largest distance of the knob from the ring, as a fraction of Screen.height.
    /// </summary>
    const float INNER_CIRLCE_DIST = 0.15f;

    private RectTransform innerRect;
    private RectTransform outerRect;

    /// <summary>
    /// Seconds left until the next day-bar refresh; see DoUpdate.
    /// </summary>
    float dayProgressUpdateTimer;

    GameObject selectedUnitOptions;
    RectTransform selectedUnitOptionsRect;

    /// <summary>
    /// Draws the drag rectangle, anchored at the press point and sized toward the current drag
    /// point.
    /// </summary>
    public void HandleDrag(Vector3 tapPressedPos, Vector3 tapDragStartedPos)
    {
        if (!selectionRectangle.gameObject.activeSelf)
            selectionRectangle.gameObject.SetActive(true);

        selectionRectangle.position = tapPressedPos;

        // the selection rectangle is stretched based off of the rect transform scale
        // so we must account for the scaling by converting this rect into units of
        // '1024 by X', the same units our rect transform will be using to size itself.

        float scaleFactor = Screen.width / 1024f;

        // On a 2048-pixel-wide screen the factor is 2, so a drag 300 pixels right and 200 down
        // becomes width 150 and height 100. The y difference is negated because screen y grows
        // upward.
        float adjustedWidth = (tapDragStartedPos.x - tapPressedPos.x) / scaleFactor;
        float adjustedHeight = (tapDragStartedPos.y - tapPressedPos.y) / scaleFactor;
        selectionRectangle.sizeDelta = new Vector2(adjustedWidth, -adjustedHeight);
    }

    /// <summary>
    /// Hides the rectangle and passes both corners to the SelectionManager as viewport coordinates,
    /// in which the screen spans 0..1 on each axis.
    /// </summary>
    public void HandleRelease(Vector3 tapPressedPos, Vector3 tapReleasedPos)
    {
        if (selectionRectangle.gameObject.activeSelf)
            selectionRectangle.gameObject.SetActive(false);

        // convert screen coordinates to relative viewport coordinates
        Vector3 start = Camera.main.ScreenToViewportPoint(tapPressedPos);
        Vector3 end = Camera.main.ScreenToViewportPoint(tapReleasedPos);

        Context.Me.SelectionManager.SelectSecondaryEntitiesWithRect(start, end);
    }

    private RectTransform selectionRectangle;

}
