using UnityEngine;

public class AchievementsManager : ManagerBase 
{
	public AchievementsManager() : base()
	{
	}

	/// <summary>
	/// Registers the day-survival achievement ids once at startup.
	/// </summary>
	public override void Initialize()
	{
		Engine.Instance.ManageriOS.RegisterAchievement ("vikingvillage.achievement.survived.days.1");
		Engine.Instance.ManageriOS.RegisterAchievement("vikingvillage.achievement.survived.days.5");
		Engine.Instance.ManageriOS.RegisterAchievement("vikingvillage.achievement.survived.days.10");
	}

	public override void RegisterEvents()
	{
		ObserveEvent (EventId.DaysSurvivedChanged);
	}
	         
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
		case EventId.DaysSurvivedChanged:
			HandleDaysSurvivedAchievements (args.IntValue);
			break;
		}
	}

	/// <summary>
	/// Receives the new day count carried in the DaysSurvivedChanged event and unlocks the
	/// day-survival achievement on the day it is reached.
	/// </summary>
	void HandleDaysSurvivedAchievements(int daysSurvived)
	{
		if (daysSurvived == 1 || daysSurvived == 5 || daysSurvived == 10)
		{
			Engine.Instance.ManageriOS.UnlockAchievement("vikingvillage.achievement.survived.days." + daysSurvived);
		}
	}
}
