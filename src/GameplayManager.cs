using Shared;
using UnityEngine;

/// <summary>
/// The match: its mode and difficulty, the view, the days, and how it starts and ends.
/// </summary>
public class GameplayManager : ManagerBase
{
	private GameDifficulty difficulty = GameDifficulty.Normal;
	private GameViewType viewType = GameViewType.TopDownView;
	private bool hasGameStarted;

	public GameModeBase GameModeObject { get; private set; }

	/// <summary>
	/// Set while a saved match is being restored.
	/// </summary>
	public bool IsSavedGame { get; set; }

	/// <summary>
	/// Days survived; the first day is day 0.
	/// </summary>
	public int Days { get; private set; }

	/// <summary>
	/// The classic mode stands until the player picks one; the managers that run in the main menu
	/// read it.
	/// </summary>
	public override void Initialize()
	{
		SetGameMode(GameMode.FixedDays);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.UIStartNewGameClicked);
		ObserveEvent(EventId.UIViewToggleButtonClicked);
		ObserveEvent(EventId.GamePaused);
		ObserveEvent(EventId.DayStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.UIStartNewGameClicked:
				StartGame();
				break;
			case EventId.UIViewToggleButtonClicked:
				viewType = viewType == GameViewType.TopDownView ? GameViewType.FirstPersonView : GameViewType.TopDownView;
				Context.Me.EventManager.SendEvent(EventId.GameViewToggled, viewType);
				break;
			case EventId.GamePaused:
				Time.timeScale = args.BoolValue ? 0f : 1f;
				break;
			case EventId.DayStarted:
				if (hasGameStarted)
				{
					Days++;
					Context.Me.EventManager.SendEvent(EventId.DaysSurvivedChanged, Days);
				}
				break;
		}
	}

	public void SetGameDifficulty(GameDifficulty difficulty)
	{
		this.difficulty = difficulty;
	}

	public bool IsDifficultyHard()
	{
		return difficulty == GameDifficulty.Hard;
	}

	public void SetGameMode(GameMode mode)
	{
		switch (mode)
		{
			case GameMode.Zen: GameModeObject = new ZenGameMode(); break;
			case GameMode.Infinite: GameModeObject = new InfiniteGameMode(); break;
			case GameMode.NoResource: GameModeObject = new NoResourceGameMode(); break;
			case GameMode.BuildShip: GameModeObject = new BuildShipGameMode(); break;
			case GameMode.QuickSurvival: GameModeObject = new QuickSurvivalGameMode(); break;
			case GameMode.Campaign: GameModeObject = new CampaignGameMode(); break;
			case GameMode.Adventure: GameModeObject = new AdventureGameMode(); break;
			case GameMode.RogueLite: GameModeObject = new RogueLiteGameMode(); break;
			case GameMode.TowerRush: GameModeObject = new TowerRushGameMode(); break;
			case GameMode.VillageVsVillageAI: GameModeObject = new VillageVsVillageAIGameMode(); break;
			case GameMode.SameDevice1v1: GameModeObject = new SameDevice1v1GameMode(); break;
			default: GameModeObject = new FixedDaysGameMode(); break;
		}
	}

	public string GetGameModeString()
	{
		return GameModeObject == null ? "none" : GameModeObject.Mode.ToString();
	}

	public bool HasGameStarted()
	{
		return hasGameStarted;
	}

	public bool IsTopDownView()
	{
		return viewType == GameViewType.TopDownView;
	}

	public bool IsThirdPersonView()
	{
		return viewType == GameViewType.FirstPersonView;
	}

	private void StartGame()
	{
		hasGameStarted = true;
		Days = 0;
		viewType = GameViewType.TopDownView;
		Time.timeScale = 1f;
		Context.Me.EventManager.SendEvent(EventId.GameStarted);
	}

	/// <summary>
	/// The match is over; GameOver tells whether the local player's side won.
	/// </summary>
	public void EndGame(bool friendlyTeamWon)
	{
		if (!hasGameStarted)
		{
			return;
		}
		hasGameStarted = false;
		Context.Me.EventManager.SendEvent(EventId.GameOver, friendlyTeamWon);
	}
}
