/*
 * Shows the end-of-match popup when a GameOver event arrives. It decides which buttons appear,
 * builds a title from the game mode, fills the stat lines from the stats manager and reports the
 * same numbers to Unity Analytics. The text box names registered in Initialize must match the
 * strings later passed to SetText and textBoxDictionary, because they are looked up by name. Exit
 * and NextLevel leave by sending UI events rather than acting here.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupGameOverController : PopupControllerBase
{
    public override void Initialize()
    {
        base.Initialize();

        AddButtonHandler("Exit", OnGameExitClicked);
        AddButtonHandler("RateGame", OnRateGameClicked);
        // Hidden until the GameOver handler finds enough days have passed, and then shown only on
        // mobile.
        ShowButton("RateGame", false);

        AddButtonHandler("NextLevel", OnNextLevelClicked);
        ShowButton("NextLevel", false);

        
        // TitleText is indexed directly from textBoxDictionary in OnEvent, so this registration
        // must stay or that lookup throws.
        RegisterTextBox("TitleText");
        RegisterTextBox("StatusText");
        RegisterTextBox("DaysSurvivedText");
        RegisterTextBox("VillagersTrainedText");
        RegisterTextBox("WarriorsTrainedText");
        RegisterTextBox("EnemiesDefeatedText");
        RegisterTextBox("GameOverFoodText");
        RegisterTextBox("GameOverWoodText");
        RegisterTextBox("GameOverStoneText");
        RegisterGameObject("VillagersTrainedContainer");

    }

    private void OnNextLevelClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIGameOverNextLevelClicked);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameOver);
    }

    private void OnRateGameClicked()
    {
		Engine.Instance.ManageriOS.OpenRatingPage();
   }

    /// <summary>
    /// The checks run in order, so a winnable mode gets a victory or defeat title even if it also
    /// shows a score. Example: a non-winnable scoring mode with a high score of 120 yields the
    /// localized score label, a colon and 120.
    /// </summary>
    private string GetTitleText(bool friendlyTeamWon)
    {
        string titleText = string.Empty;
        if (Context.Me.GameplayManager.GameModeObject.IsWinnableGameMode())
        {
            titleText = friendlyTeamWon ? LocalizationManager.Instance.GetString("hud_victory") + "!" : LocalizationManager.Instance.GetString("hud_defeat");
        }
        else if (Context.Me.GameplayManager.GameModeObject.ShouldShowScore())
        {
            titleText = string.Format("{1}: {0}", DebugEngine.Instance.QuickSurvivalHighScore, LocalizationManager.Instance.GetString("hud_score"));
        }
        else
        {
            titleText = LocalizationManager.Instance.GetString("hud_gameOver");
        }
       
        
        return titleText;
    }
    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);
        switch (eventId)
        {
            case EventId.GameOver:

                // The comparison is inclusive: with a threshold of 3, a game ending on day 3
                // already shows the rating prompt, while the button itself appears only where
                // Utils.IsMobilePlatform is true.
                if (Context.Me.GameplayManager.Days >= DebugEngine.Instance.daysAfterRateGameButtonShown)
                {
                    ShowButton("RateGame", Utils.IsMobilePlatform());
                    PaperPlaneTools.RateBox.Instance.Show();
                }

                if (Context.Me.GameplayManager.GameModeObject.ShouldMoveOnToNextLevel())
                {
                    ShowButton("NextLevel", true);
                }

                this.Show(true);

                // The event's BoolValue is taken as team 1 having won, and that result drives both
                // the title and the analytics victory flag.
                bool team1Won = args.BoolValue;

                textBoxDictionary["TitleText"].text = string.Format("{0}", GetTitleText(team1Won));

                this.FillStats(team1Won);

                ShowGameObject("VillagersTrainedContainer",
                    Context.Me.GameplayManager.GameModeObject.CanTrainVillagers());

                // The status line is visible only in multiplayer when the opponent disconnected;
                // otherwise it is hidden.
                ShowTextbox("StatusText",
                    Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode() &&
                    Context.Me.GameplayManager.GameModeObject.DidMultiplayerOpponentDisconnect());
                break;
        }
    }

    /// <summary>
    /// Each counter is read once and reused for the text and the analytics event, so both show the
    /// same values; days survived is displayed but not sent.
    /// </summary>
    private void FillStats(bool friendlyTeamWon)
    {

        int numDays = Context.Me.StatsManager.GetCurrentStat("stat_daysSurvived");
        SetText("DaysSurvivedText", numDays.ToString());

        int numVillagersTrained = Context.Me.StatsManager.GetCurrentStat("stat_villagersTrained");
        SetText("VillagersTrainedText", numVillagersTrained.ToString());

        int numWarriorsTrained = Context.Me.StatsManager.GetCurrentStat("stat_warriorsTrained");
        SetText("WarriorsTrainedText", numWarriorsTrained.ToString());

        int numEnemiesDefeated = Context.Me.StatsManager.GetCurrentStat("stat_enemiesDefeated");
        SetText("EnemiesDefeatedText", numEnemiesDefeated.ToString());


        int resFoodCollected = Context.Me.StatsManager.GetCurrentStat("stat_resFoodCollected");
        SetText("GameOverFoodText", resFoodCollected.ToString());

        int resWoodCollected = Context.Me.StatsManager.GetCurrentStat("stat_resWoodCollected");
        SetText("GameOverWoodText", resWoodCollected.ToString());

        int resStoneCollected = Context.Me.StatsManager.GetCurrentStat("stat_resStoneCollected");
        SetText("GameOverStoneText", resStoneCollected.ToString());

        UnityEngine.Analytics.Analytics.CustomEvent("gameOverPopup", new Dictionary<string, object>
        {
            { "victory", friendlyTeamWon },
            { "numVillagersTrained", numVillagersTrained},
            { "numWarriorsTrained", numWarriorsTrained},
            { "numEnemiesDefeated", numEnemiesDefeated},
            { "resFoodCollected", resFoodCollected},
            { "resWoodCollected", resWoodCollected},
            { "resStoneCollected", resStoneCollected},
        });

    }

    private void OnGameExitClicked()
    {
        // The disconnect is requested before the exit event goes out, so it happens before any
        // listener of that event runs.
        MultiplayerManager.Instance.Disconnect();
        Context.Me.EventManager.SendEvent(EventId.UIGameExitClicked);
    }
}
