/// <summary>
/// What to build on the selected empty site, with the prices.
/// </summary>
public class PopupBuildingCreateController : PopupControllerBase
{
	/// <summary>
	/// Column 0 is the button name in the view and column 1 is the EntityVO id that button builds.
	/// </summary>
	private static readonly string[,] BUILDINGS =
	{
		{ "House", "buildingHouse" },
		{ "Barracks", "buildingBarracks" },
		{ "Turret", "buildingTurret" },
		{ "Statue", "buildingStatue" },
		{ "Farm", "buildingFarm" },
		{ "Granary", "buildingGranary" },
		{ "LumberMill", "buildingLumberMill" },
		{ "StoneStorage", "buildingStoneStorage" },
		{ "MageHouse", "buildingMageHouse" },
		{ "SiegeShop", "buildingSiegeShop" },
	};

	public override void Initialize()
	{
		base.Initialize();
		for (int i = 0; i < BUILDINGS.GetLength(0); i++)
		{
			// Copying into a local gives each lambda its own id. A lambda capturing the loop's i
			// would see 10, the row count, by the time it is clicked.
			string buildingId = BUILDINGS[i, 1];
			AddButtonHandler(BUILDINGS[i, 0], () => Build(buildingId));
			// Prices are drawn once, from each building's CostId, when the popup initializes.
			UIUtils.ShowCosts(GetButtonGO(BUILDINGS[i, 0]), BaseVO.GetVO<EntityVO>(buildingId).CostId);
		}
		AddButtonHandler("Close", OnCloseClicked);
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.BuildingButtonClicked);
		ObserveEvent(EventId.GameOver);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.BuildingButtonClicked:
				// Without a selected site, the popup stays closed and a localized hint is shown
				// instead.
				if (IsSiteSelected())
				{
					Show(true);
				}
				else
				{
					Context.Me.EventManager.SendEvent(EventId.ShowNotificationText, LocalizationManager.Instance.GetString("hud_notif_select_site"), false);
				}
				break;
			case EventId.GameOver:
				Show(false);
				break;
		}
	}

	private static bool IsSiteSelected()
	{
		Entity site = Context.Me.SelectionManager.SelectedBuildingEntity;
		// Only an entity whose TypeId is the building site id qualifies; any other selected
		// building fails.
		return EntityUtils.IsValid(site) && site.TypeId == BuildingManager.BUILDING_SITE_ID;
	}

	private void Build(string buildingId)
	{
		Entity site = Context.Me.SelectionManager.SelectedBuildingEntity;
		// The site is checked again at click time, because the selection may have changed after
		// the popup opened. The popup stays open when BuildAtSite returns null, and building
		// always goes to the main player.
		if (IsSiteSelected() && Context.Me.PlayerContextManager.GetMainPlayer().BuildingManager.BuildAtSite(site, buildingId) != null)
		{
			Show(false);
		}
	}

	private void OnCloseClicked()
	{
		Show(false);
		Context.Me.EventManager.SendEvent(EventId.UIBuildingCreatePopupCloseClicked);
	}
}
