/// <summary>
/// Research at a selected statue of the local player: choose a research, pay, and watch it
/// progress.
/// </summary>
public class PopupStatueController : PopupControllerBase
{
	/// <summary>
	/// Column 0 is the button name in the view and column 1 is the ResearchVO id that button
	/// starts.
	/// </summary>
	private static readonly string[,] RESEARCH =
	{
		{ "ResearchUnitHealth", "researchUnitHealth" },
		{ "ResearchUnitSpeed", "researchUnitSpeed" },
		{ "ResearchBuildingHitPoints", "researchBuildingHitPoints" },
	};

	private Entity statue;

	public override void Initialize()
	{
		base.Initialize();
		statue = null;
		RegisterTextBox("ResearchTitle");
		RegisterTextBox("ResearchDescription");
		RegisterTextBox("ResearchProgress");
		for (int i = 0; i < RESEARCH.GetLength(0); i++)
		{
			// Copying into a local gives each lambda its own id instead of the loop variable's
			// final value.
			string researchId = RESEARCH[i, 1];
			AddButtonHandler(RESEARCH[i, 0], () => StartResearch(researchId));
			UIUtils.ShowCosts(GetButtonGO(RESEARCH[i, 0]), BaseVO.GetVO<ResearchVO>(researchId).CostId);
		}
		AddButtonHandler("Close", OnCloseClicked);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.SelectedBuildingEntitySet);
		ObserveEvent(EventId.GameOver);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.SelectedBuildingEntitySet:
				// Any building selection reaches here. The popup shows only for an entity with a
				// ResearchComponent on the local team, and any other selection hides it and clears
				// statue.
				bool isStatue = args.Entity != null && args.Entity.Has<ResearchComponent>(ComponentType.ResearchComponent) &&
					args.Entity.TeamId == Context.Me.PlayerContextManager.LocalPlayerTeamId;
				statue = isStatue ? args.Entity : null;
				Show(isStatue);
				break;
			case EventId.GameOver:
				Show(false);
				break;
		}
	}

	private void StartResearch(string researchId)
	{
		// This class shows the popup only while setting statue, so the buttons act on the statue
		// that opened it.
		ResearchComponent research = statue.Get<ResearchComponent>(ComponentType.ResearchComponent);
		// A statue keeps to the one kind it has researched.
		if (research.IsResearchInProgress || (research.HasResearched && research.ResearchId != researchId))
		{
			return;
		}
		// SetResearchId runs only when the id differs, so choosing the research already set starts
		// it again without setting it anew.
		if (research.ResearchId != researchId)
		{
			research.SetResearchId(researchId);
		}
		research.StartResearch();
	}

	public override void DoUpdate(float dt)
	{
		// Nothing is drawn while there is no valid statue, for example after Close has cleared it.
		if (!EntityUtils.IsValid(statue))
		{
			return;
		}
		ResearchComponent research = statue.Get<ResearchComponent>(ComponentType.ResearchComponent);
		SetText("ResearchTitle", research.HasResearchIdSet ? research.Title : string.Empty);
		// The description is a format string whose {0} is filled with TotalBuffValue.
		SetText("ResearchDescription", research.HasResearchIdSet ? string.Format(research.Description, research.TotalBuffValue) : string.Empty);
		// The cast truncates, so a PercentComplete of 0.456 shows as 45%.
		SetText("ResearchProgress", string.Format("{0} {1} - {2}%", LocalizationManager.Instance.GetString("research_level"), research.ResearchLevel, (int)(research.PercentComplete * 100)));
	}

	private void OnCloseClicked()
	{
		Show(false);
		// Clearing statue makes DoUpdate stop drawing until the next statue selection.
		statue = null;
		Context.Me.EventManager.SendEvent(EventId.UIStatuePopupCloseClicked);
	}
}
