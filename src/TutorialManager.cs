/// <summary>
/// The first steps shown to a new player: train a villager, build, then try the other view. Each
/// step's text stays until the player has done it.
/// </summary>
public class TutorialManager : ManagerBase, ISaveable
{
	/// <summary>
	/// Preference key marking the tutorial as finished; Advance writes it on reaching Done and
	/// Initialize reads it, so a player who has finished once starts every later game at Done.
	/// </summary>
	private const string DONE_PREF = "pref_tutorial_done";

	/// <summary>
	/// Advance moves on by incrementing, so the declared order is the order shown and Done must
	/// stay last.
	/// </summary>
	private enum Step
	{
		TrainVillager,
		Build,
		ToggleView,
		Done,
	}

	private Step step;
	private bool isVillagerRequested;

	public override void Initialize()
	{
		// The && stops before Load when the flag was never saved, so a new player starts at
		// TrainVillager.
		step = ES2.Exists(Utils.GetPrefTag(DONE_PREF)) && ES2.Load<bool>(Utils.GetPrefTag(DONE_PREF)) ? Step.Done : Step.TrainVillager;
		isVillagerRequested = false;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.VillagerButtonClicked);
		ObserveEvent(EventId.EntityInitialized);
		ObserveEvent(EventId.BuildingSpawned);
		ObserveEvent(EventId.GameViewToggled);
		ObserveEvent(EventId.GameOver);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.GameStarted:
				ShowStep();
				break;
			case EventId.VillagerButtonClicked:
				// Only Initialize clears this flag, so villagers spawned before the first click
				// never end the first step.
				isVillagerRequested = true;
				break;
			case EventId.EntityInitialized:
				// A villager the player trained, not one of the village's first.
				if (step == Step.TrainVillager && isVillagerRequested && IsLocal(args.Entity) && EntityUtils.IsVillager(args.Entity))
				{
					Advance();
				}
				break;
			case EventId.BuildingSpawned:
				if (step == Step.Build && IsLocal(args.Entity))
				{
					Advance();
				}
				break;
			case EventId.GameViewToggled:
				if (step == Step.ToggleView)
				{
					Advance();
				}
				break;
			case EventId.GameOver:
				HideStep();
				break;
		}
	}

	private bool IsLocal(Entity entity)
	{
		return entity != null && entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
	}

	private void Advance()
	{
		HideStep();
		step++;
		// When no view toggle is offered, this step is skipped: from Build, step goes to
		// ToggleView and then straight on to Done.
		if (step == Step.ToggleView && !Context.Me.GameHUD.IsViewToggleOffered())
		{
			step++;
		}
		if (step == Step.Done)
		{
			ES2.Save(true, Utils.GetPrefTag(DONE_PREF));
		}
		ShowStep();
	}

	private void ShowStep()
	{
		switch (step)
		{
			case Step.TrainVillager:
				Context.Me.EventManager.SendEvent(EventId.TutorialVillagerStepShown, true);
				break;
			case Step.ToggleView:
				Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, true);
				break;
		}
		// The text key is the step's name in lower case; for example, Build gives tutorial_build.
		if (step != Step.Done)
		{
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, LocalizationManager.Instance.GetString("tutorial_" + step.ToString().ToLower()), true);
		}
	}

	private void HideStep()
	{
		switch (step)
		{
			case Step.TrainVillager:
				Context.Me.EventManager.SendEvent(EventId.TutorialVillagerStepShown, false);
				break;
			case Step.ToggleView:
				Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, false);
				break;
		}
		// The text is cleared on every call, even at Done, where none was shown.
		Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, (string)null, false);
	}

	public void Load(ES2Reader reader)
	{
		// The saved number is cast back without a check and follows the enum order, so reordering
		// Step changes what saved games hold.
		step = (Step)reader.Read<int>();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>((int)step);
	}
}
