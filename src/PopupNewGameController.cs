/*
 * Runs the new-game menu. Each mode button reads the difficulty and resource-limit toggle groups,
 * then stores difficulty, mode and the limitless-resource flag on the gameplay manager and sends
 * UIGameModeChosen. Description texts are filled from localized format strings with values from
 * DebugEngine. They are rebuilt when remote settings or the language change, and the high-score
 * lines are refreshed each time the popup opens. Opening the popup may also show a rating box
 * once. Initialize must run before Show or any click, because it caches the scroll view and both
 * toggle groups.
 */
using Shared;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class PopupNewGameController : PopupControllerBase
{
	private ScrollRect scrollRect;
    private ToggleGroup difficultyToggleGroup;
    private ToggleGroup resourceToggleGroup;

    /// <summary>
    /// Days value last written into the FixedDays texts; -1 or 0 forces the next
    /// RefreshDescriptions to rewrite them.
    /// </summary>
    private int lastDaysLeftSet;


    public PopupNewGameController() : base() { }

    public override void Initialize() {
        
        var scrollViewGO = RegisterGameObject("ScrollView");
        
        scrollRect = scrollViewGO.GetComponent<ScrollRect>();

        lastDaysLeftSet = -1;

        AddButtonHandler("QuickSurvival", OnQuickSurvivalClicked);
        AddButtonHandler("FixedDays", OnFixedDaysClicked);
        AddButtonHandler("VillageVsVillage", OnVillageVsVillageClicked);
        AddButtonHandler("SameDevice1v1", OnSameDevice1v1Clicked);
        AddButtonHandler("Infinite", OnInfiniteClicked);
        AddButtonHandler("NoResource", OnNoResourceClicked);
        AddButtonHandler("Peaceful", OnPeacefulClicked);
        AddButtonHandler("Campaign", OnCampaignClicked);
        AddButtonHandler("Adventure", OnAdventureClicked);
        AddButtonHandler("RogueLite", OnRogueLiteClicked);
        AddButtonHandler("BuildShip", OnBuildShipClicked);
        AddButtonHandler("TowerRush", OnTowerRushClicked);
        // PlayQuickGame starts the same mode as Adventure.
        AddButtonHandler("PlayQuickGame", OnAdventureClicked);

        // Both record texts are looked up under their mode buttons.
        RegisterTextBox("QuickSurvivalHighScoreText", GetButtonGO("QuickSurvival"));
        RegisterTextBox("InfiniteModeMaxDaysText", GetButtonGO("Infinite"));

        var difficultyGO = Utils.FindGameObject(this.ScreenGO, "DifficultyLayout");
        difficultyToggleGroup = difficultyGO.GetComponent<ToggleGroup>();

        var resourceGO = Utils.FindGameObject(this.ScreenGO, "ResourceLimitLayout");
        resourceToggleGroup = resourceGO.GetComponent<ToggleGroup>();
        
        AddButtonHandler("Exit", OnExitClicked);

        RefreshDescriptions();

        // True only when running inside the Unity editor, so SameDevice1v1 and Campaign are hidden
        // in player builds.
        var showMPButtons = Application.isEditor || false;

        ShowButton("SameDevice1v1", showMPButtons);
        ShowButton("Campaign", showMPButtons);
    }

    private void RefreshQuickSurvivalHighScore() {
        // Hidden until a high score above zero exists; the localized format receives the score as
        // its first argument.
        var show = DebugEngine.Instance.QuickSurvivalHighScore > 0;
        ShowTextbox("QuickSurvivalHighScoreText", show);

        if (show) {
            SetText("QuickSurvivalHighScoreText", string.Format(LocalizationManager.Instance.GetString("ng_quicksurvival_highscore"), DebugEngine.Instance.QuickSurvivalHighScore));
        }
    }

    private void RefreshInfiniteModeMaxDays() {
        // Same rule as the high score: hidden until more than zero days have been survived.
        var show = DebugEngine.Instance.InfiniteModeDaysSurvived > 0;
        ShowTextbox("InfiniteModeMaxDaysText", show);

        if (show) {
            SetText("InfiniteModeMaxDaysText", string.Format(LocalizationManager.Instance.GetString("ng_infinite_dayssurvived"), DebugEngine.Instance.InfiniteModeDaysSurvived));
        }
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.UINewGamePopupRequested);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.RemoteSettingsUpdated);
        ObserveEvent(EventId.LanguageChanged);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {

        switch(eventId) {

            case EventId.GameStarted: {
                    ClosePopup();
                } break;

            case EventId.UINewGamePopupRequested: {
                	Show(true);
                } break;

            case EventId.RemoteSettingsUpdated:
            case EventId.LanguageChanged: {
                    // Resetting to 0 forces the days texts to be rebuilt with the new strings even
                    // when the day count is unchanged.
                    lastDaysLeftSet = 0;
                    RefreshDescriptions();
                    RefreshQuickSurvivalHighScore();
                    RefreshInfiniteModeMaxDays();
                } break;
        }
    }

    private void RefreshDescriptions() {

        // Rewrites only when forced or when the days-to-win value has changed. For example, with
        // 30 stored and 30 returned the texts stay as they are, while 0 stored always rewrites
        // them with 30.
        if (lastDaysLeftSet <= 0 || lastDaysLeftSet != DebugEngine.Instance.GetDaysLeftToWin()) {
            lastDaysLeftSet = DebugEngine.Instance.GetDaysLeftToWin();
            //fixed days description
            SetButtonText("FixedDays", string.Format(LocalizationManager.Instance.GetString("ng_fixeddays_title"), lastDaysLeftSet), false);
            var buttonGO = GetButtonGO("FixedDays");
            var textGO = Utils.FindGameObject(buttonGO, "FixedDaysDescription");
            textGO.GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetString("ng_fixeddays_descr"), lastDaysLeftSet);
        }

        // The tower rush text is rewritten on every call with the maximum number of enemy towers.
        var towerButtonGO = GetButtonGO("TowerRush");
        var towerTextGO = Utils.FindGameObject(towerButtonGO, "Description");
        towerTextGO.GetComponent<Text>().text = string.Format(LocalizationManager.Instance.GetString("ng_towerRush_descr"), DebugEngine.Instance.maxNumEnemyTowersTowerRushMode);
    }

    /// <summary>
    /// True if any active toggle in the resource group is named ToggleLimitless; any other name
    /// means limited resources.
    /// </summary>
    private bool IsInfiniteResource() {
        var activeToggles = resourceToggleGroup.ActiveToggles();
        bool infiniteResource = false;
        foreach (var item in activeToggles) {
            if (item != null && item.isOn) {
                switch (item.gameObject.name) {
                    case "ToggleLimitless":
                        infiniteResource = true;
                        break;
                }
            }
        }
        return infiniteResource;
    }

    /// <summary>
    /// Maps the active difficulty toggle by object name: ToggleEasy and ToggleHard give those
    /// levels, and any other name, or no active toggle, gives Normal. If several toggles are on,
    /// the last one iterated wins.
    /// </summary>
    private GameDifficulty GetSelectedDifficulty() {
        GameDifficulty difficulty = GameDifficulty.Normal;
        var activeToggles = difficultyToggleGroup.ActiveToggles();
        foreach (var item in activeToggles) {
            if (item != null && item.isOn) {
                switch (item.gameObject.name) {
                    case "ToggleEasy":
                        difficulty = GameDifficulty.Easy;
                        break;
                    case "ToggleHard":
                        difficulty = GameDifficulty.Hard;
                        break;
                    default:
                        difficulty = GameDifficulty.Normal;
                        break;
                }
            }
        }
        return difficulty;
    }

    /// <summary>
    /// Closes the menu, then sets the difficulty before the mode. GameModeObject is read only after
    /// SetGameMode, and UIGameModeChosen is sent last, once all settings are in place.
    /// </summary>
    private void SetGameDifficultyAndModeAndSendEvent(GameMode gameMode) {
        ClosePopup();

        Context.Me.GameplayManager.SetGameDifficulty(GetSelectedDifficulty());
        Context.Me.GameplayManager.SetGameMode(gameMode);
        Context.Me.GameplayManager.GameModeObject.SetLimitlessResources(IsInfiniteResource());        
        Context.Me.EventManager.SendEvent(EventId.UIGameModeChosen);
    }

    private void OnPeacefulClicked() {        
        SetGameDifficultyAndModeAndSendEvent(GameMode.Zen);
    }

    private void OnInfiniteClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.Infinite);
    }

    private void OnNoResourceClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.NoResource);
    }

	private void OnBuildShipClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.BuildShip);
    }

    private void OnQuickSurvivalClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.QuickSurvival);
    }

    private void OnCampaignClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.Campaign);
    }

    private void OnAdventureClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.Adventure);
    }

    private void OnRogueLiteClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.RogueLite);
    }

    private void OnTowerRushClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.TowerRush);   
    }

    void OnVillageVsVillageClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.VillageVsVillageAI);
    }

    private void OnSameDevice1v1Clicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.SameDevice1v1);
    }
    
    void OnFixedDaysClicked() {
        SetGameDifficultyAndModeAndSendEvent(GameMode.FixedDays);
    }

    /// <summary>
    /// Exit sends UIMainMenuPopupClosed, which the close on game start does not.
    /// </summary>
    private void OnExitClicked() {
        Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
        ClosePopup();
    }

    private void ClosePopup() {
        Show(false);
    }

    public override void Show(bool show) {
        
        if (show) {
            if (scrollRect != null) {
            }
            RefreshQuickSurvivalHighScore();
            RefreshInfiniteModeMaxDays();

            // The rating box opens once at least 3 games have been started and the flag is set;
            // clearing the flag keeps it from opening on later visits.
            if (Context.Me.StatsManager.GetAllTimeStat("stat_gamesStarted") >= 3 &&
                DebugEngine.Instance.ShouldShowRateBoxAtNewGame) {
                PaperPlaneTools.RateBox.Instance.Show();
                DebugEngine.Instance.ShouldShowRateBoxAtNewGame = false;
            }
        }

        base.Show(show);
    }
}
