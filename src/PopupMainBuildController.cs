/*
 * Drives the in-game HUD panel: unit training, building, hero and item buttons, the building
 * sell/upgrade panel, the minimap and the selection helpers. Most button clicks only forward to
 * the event manager, either with a unit id or with no payload, while OnEvent reacts to game events
 * by updating the HUD. The Mage, ShieldWarrior and Catapult buttons start locked. They are
 * unlocked or relocked as the local team's matching buildings are initialized or die, and
 * unitButtonVisibilityStatus records each button's state. Hero death empties the SelectHero fill,
 * and DoUpdate refills it each frame from the respawn percentage.
 */
using Shared;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupMainBuildController : PopupControllerBase {

    /// <summary>
    /// Alpha of the Unit button image, captured in Initialize before any fade tween runs, and
    /// restored when the tutorial pulse on that button stops.
    /// </summary>
    private float buttonAlpha;
    private bool isArcherFirstTap;
    /// <summary>
    /// True from the hero's death until the respawn percentage reaches 1; while it is true,
    /// UpdateHeroButton rewrites the SelectHero fill every frame.
    /// </summary>
    private bool shouldFillSelectHeroButton;
    /// <summary>
    /// Locked (false) or unlocked (true) state per unit button name, written only by
    /// LockOrUnlockButton; CheckUnitLockStatus changes only names already present here.
    /// </summary>
    private Dictionary<string, bool> unitButtonVisibilityStatus;
    /// <summary>
    /// Building type of the latest building passed to CheckUnitLockStatus, read by the
    /// IsFriendlyBuilding predicate while counting buildings.
    /// </summary>
    private BuildingType lastBuildingType;
    private Color selectedButtonColor;
    private MinimapController minimapController;

    public PopupMainBuildController()
        : base() {
    }

    public override void Initialize() {

        lastBuildingType = BuildingType.Nothing;
        isArcherFirstTap = true;
        shouldFillSelectHeroButton = false;
        ColorUtility.TryParseHtmlString("#7D984FFF", out selectedButtonColor);
        unitButtonVisibilityStatus = new Dictionary<string, bool>();
        
        AddButtonHandler("Unit", OnUnitButtonClicked);
        AddButtonHandler("Building", OnBuildingClicked);
        AddButtonHandler("HeroButton", OnHeroButtonClicked);
        AddButtonHandler("Items", OnItemsButtonClicked);
        
        RegisterGameObject("UnitsContainer");
        AddButtonHandler("Villager", OnVillagerClicked);
        AddButtonHandler("Warrior", OnWarriorClicked);
        AddButtonHandler("ShieldWarrior", OnShieldWarriorClicked);
        AddButtonHandler("Archer", OnArcherClicked);
        AddButtonHandler("Mage", OnMageClicked);
        AddButtonHandler("Catapult", OnCatapultClicked);
        AddButtonHandler("CloseUnitContainer", OnCloseUnitContainerClicked);

        // Locking the three unlockable buttons here also adds their names to
        // unitButtonVisibilityStatus, which CheckUnitLockStatus needs before it will ever unlock
        // them.
        ShowUnlockableUnitButtons(false);
        ShowGameObject("UnitsContainer", false);
        
        RegisterGameObject("MinimapSystem");
        var minimapImageGO = RegisterGameObject("MinimapImage");
        // The null check keeps a repeated Initialize from creating a second minimap controller.
        if (minimapController == null) {
            minimapController = new MinimapController();
            minimapController.Setup(minimapImageGO);
        }

        // Each training button shows the cost found through its entity data's cost id; the hero
        // button uses a fixed cost id.
        UIUtils.ShowCosts(GetButtonGO("HeroButton"), "costHero");

        UIUtils.ShowCosts(GetButtonGO("Villager"),
            BaseVO.GetVO<EntityVO>("charVillager").CostId);

        UIUtils.ShowCosts(GetButtonGO("Warrior"),
            BaseVO.GetVO<EntityVO>("charWarrior").CostId);

        UIUtils.ShowCosts(GetButtonGO("Archer"),
            BaseVO.GetVO<EntityVO>("charArcherWoman").CostId);

        UIUtils.ShowCosts(GetButtonGO("ShieldWarrior"),
            BaseVO.GetVO<EntityVO>("charShieldWarrior").CostId);

        UIUtils.ShowCosts(GetButtonGO("Mage"),
            BaseVO.GetVO<EntityVO>("charMage").CostId);

        UIUtils.ShowCosts(GetButtonGO("Catapult"),
            BaseVO.GetVO<EntityVO>("charCatapult").CostId);

        buttonAlpha = GetButtonGO("Unit").GetComponent<Image>().color.a;
        
        RegisterGameObject("BuildingOptions");        
        AddButtonHandler("Upgrade", OnUpgradeClicked);
        AddButtonHandler("Sell", OnSellClicked);
        ShowGameObject("BuildingOptions", false);

        ShowButton("Upgrade", true);

        AddButtonHandler("SelectHero", OnSelectHeroClicked);
        RegisterImage("SelectHero");

        AddButtonHandler("SelectAll", OnSelectAllClicked);

        AddButtonHandler("SelectRectToggle", OnSelectRectToggleButtonClicked);
        RegisterImage("SelectRectToggle");

        RefreshSelectRectButton();
    }

    private void RefreshSelectRectButton() {
        // Shows the selected colour shared from PopupItemsController while rectangle selection is
        // on and black otherwise, always fully opaque.
        var buttonColor = DebugEngine.Instance.IsRectSelectionOn ? PopupItemsController.selectedButtonColor : Color.black;
        buttonColor.a = 1.0f;
        SetImageColor("SelectRectToggle", buttonColor);
    }

    private void OnSelectRectToggleButtonClicked() {
        DebugEngine.Instance.IsRectSelectionOn = !DebugEngine.Instance.IsRectSelectionOn;
        RefreshSelectRectButton();
    }

    private void OnItemsButtonClicked() {
        Context.Me.EventManager.SendEvent(EventId.UICollectibleItemClicked);
    }
    
    /// <summary>
    /// Passing true unlocks all three buttons and passing false locks all three.
    /// </summary>
    private void ShowUnlockableUnitButtons(bool show) {
        LockOrUnlockButton("Mage", show);
        LockOrUnlockButton("ShieldWarrior", show);
        LockOrUnlockButton("Catapult", show);
    }

    private void OnMageClicked() {
        Context.Me.EventManager.SendEvent(EventId.UnitButtonClicked, "charMage");
    }

    private void OnCatapultClicked() {
        Context.Me.EventManager.SendEvent(EventId.UnitButtonClicked, "charCatapult");
    }

    private void OnCloseUnitContainerClicked() {
        ShowGameObject("UnitsContainer", false);
    }

    private void OnUnitButtonClicked() {
        ToggleGameObject("UnitsContainer");
    }

    private void OnSelectAllClicked() {
        Context.Me.EventManager.SendEvent(EventId.UISelectAllHUDButtonClicked);
    }

    private void OnSelectHeroClicked() {
        Context.Me.EventManager.SendEvent(EventId.UIHeroHUDSelectButtonClicked);
    }

    /// <summary>
    /// Showing the button also resets its fill to full and stops the per-frame respawn refill.
    /// </summary>
    private void ShowHeroSelectionButton(bool show) {
        ShowButton("SelectHero", show);
        if (show) {
            SetImageFillAmount("SelectHero", 1);
            shouldFillSelectHeroButton = false;
        }
    }

    private void OnUpgradeClicked() {
        // The current selection is sent as the payload without any validity check.
        var selectedBuilding = Context.Me.SelectionManager.SelectedBuildingEntity;
        Context.Me.EventManager.SendEvent(EventId.UIUpgradeBuildingClicked, selectedBuilding);
    }

    /// <summary>
    /// Refunds half of each resource in the building's cost to the main player, then kills the
    /// building through its health component. For example, a cost of 100 food and 50 wood refunds
    /// 50 food and 25 wood. Nothing happens if the selection is invalid, the building has no cost
    /// id or no cost entry is found.
    /// </summary>
    private void OnSellClicked() {
        
        var selectedBuilding = Context.Me.SelectionManager.SelectedBuildingEntity;

        if(EntityUtils.IsValid(selectedBuilding)) {

            var entityVO = selectedBuilding.Get<BuildingComponent>(
                ComponentType.BuildingComponent).DataVO as EntityVO;

            if(!string.IsNullOrEmpty(entityVO.CostId)) {
                
                var costVO = BaseVO.GetVO<CostVO>(entityVO.CostId);
                if (costVO != null) {
                    Context.Me.PlayerContextManager.GetMainPlayer().
                        ResourceManager.RewardResources(
                        costVO.Food / 2, costVO.Wood / 2, costVO.Gold / 2, 
                        selectedBuilding);

                    selectedBuilding.Get<HealthComponent>(
                    ComponentType.HealthComponent).Die(false, false);
                }
            }
        }
    }
    
    public override void RegisterEvents() {
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.SelectedBuildingEntitySet);
        ObserveEvent(EventId.BuildingEntityAboutToBeDeselected);
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.PlayerEntitySet);
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.TutorialVillagerStepShown);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
        ObserveEvent(EventId.IAPPurchaseSuccess);
        ObserveEvent(EventId.IAPTypeUnlocked);      
    }

    public override void OnEvent(EventId eventId, GameEvent args) {

        switch(eventId) {

            case EventId.SelectedBuildingEntitySet: {
                    // A null entity means the selection was cleared, so the options panel is
                    // hidden.
                    var show = (args.Entity != null);
                    ShowBuildingOptions(show, args.Entity);
                } break;

            case EventId.BuildingEntityAboutToBeDeselected: {
                } break;

			case EventId.GameStarted: {
                    // Modes that unlock every unit by default unlock all three buttons as soon as
                    // the game starts.
                    if(Context.Me.GameplayManager.GameModeObject.AreAllUnitsUnlockedByDefault()) {
                        ShowUnlockableUnitButtons(true);
                    }
                } break;

            case EventId.PlayerEntitySet:
            case EventId.EntityInitialized: {
                    // When the main player's hero entity appears, the SelectHero button is shown
                    // at full fill. Every entity, the hero included, is still passed on to the
                    // building unlock check.
                    if (args.Entity != null && 
                        args.Entity == Context.Me.PlayerContextManager.
                        GetMainPlayer().PlayerManager.Player) {
                        ShowHeroSelectionButton(true);
                    }

                    CheckUnitLockStatus(args.Entity, true);
                } break;

            case EventId.AppFreeVersionUnlocked:
            case EventId.IAPPurchaseSuccess:
            case EventId.IAPTypeUnlocked: {
                } break;

            case EventId.EntityDied: {

                    // Hero death empties the SelectHero fill and starts the per-frame refill,
                    // which follows respawn progress.
                    if (args.Entity != null && 
                        args.Entity == Context.Me.PlayerContextManager.
                        GetMainPlayer().PlayerManager.Player) {
                        SetImageFillAmount("SelectHero", 0);
                        shouldFillSelectHeroButton = true;
                    }

                    // A dying building may relock its unit button if no other building of that
                    // type is left.
                    CheckUnitLockStatus(args.Entity, false);
                } break;

            case EventId.TutorialVillagerStepShown: {
                    var isHighlightStarted = args.BoolValue;
                    var button = GetButtonGO("Unit");

                    if (isHighlightStarted) {
                        // Pulses the Unit button's alpha toward 0.1 over 0.5 seconds and back,
                        // looping forever (-1) until the tutorial step ends.
                        button.GetComponent<Image>().DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                    } else {
                        var image = button.GetComponent<Image>();
                        // Stops the pulse and restores the alpha saved in Initialize, since
                        // killing the tween leaves the image at whatever alpha it had reached.
                        DG.Tweening.ShortcutExtensions.DOKill(image);
                        var color = image.color;
                        color.a = buttonAlpha;
                        image.color = color;
                    }
                
                } break;

            case EventId.GameViewToggled: {
                    // The minimap is visible only in top-down view, and only if the game mode
                    // allows it.
                    ShowGameObject("MinimapSystem", Context.Me.GameplayManager.IsTopDownView() && Context.Me.GameplayManager.GameModeObject.ShouldShowMinimap());
                } break;

            default:
            break;
        }
    }

    /// <summary>
    /// Unlocks or relocks the unit button tied to a building type when a local-team building is
    /// initialized (isInitialized true) or dies (false). Barracks maps to ShieldWarrior, MageHouse
    /// to Mage and SiegeShop to Catapult; other types change nothing. For example, a local Barracks
    /// initializing while ShieldWarrior is locked unlocks it. A Barracks dying while ShieldWarrior
    /// is unlocked relocks it only if the count of the team's Barracks comes out as zero.
    /// </summary>
    private void CheckUnitLockStatus(Entity entity, bool isInitialized) {
        if (entity == null || !EntityUtils.IsBuilding(entity)) {
            return;
        }

        string buttonName = null;
        var buildingType = entity.Get<BuildingComponent>(
            ComponentType.BuildingComponent).BuildingType;

        // Recorded before the team check so that IsFriendlyBuilding compares against this
        // building's type.
        lastBuildingType = buildingType;
        if(entity.TeamId != Context.Me.PlayerContextManager.LocalPlayerTeamId) {
            return;
        }

        switch(buildingType) {
            case BuildingType.Barracks:
                buttonName = "ShieldWarrior"; break;

            case BuildingType.MageHouse:
                buttonName = "Mage"; break;

            case BuildingType.SiegeShop:
                buttonName = "Catapult"; break;
        }

        // Names missing from the dictionary are skipped, so only buttons that LockOrUnlockButton
        // has already set can change here.
        if(!string.IsNullOrEmpty(buttonName) &&
            unitButtonVisibilityStatus.ContainsKey(buttonName)) {

            if(isInitialized && !unitButtonVisibilityStatus[buttonName]) {
                LockOrUnlockButton(buttonName, true);
            }
            else if(!isInitialized && unitButtonVisibilityStatus[buttonName]) {
                // Counts the local team's entities that match lastBuildingType, using
                // IsFriendlyBuilding as the predicate.
                var count = Utils.GetEntityCount(
                    Context.Me.TeamManager.GetTeam(Context.Me.PlayerContextManager.LocalPlayerTeamId).EntityList,
                    IsFriendlyBuilding);
                    
                if(count <= 0) {
                    LockOrUnlockButton(buttonName, false);
                }
            }
        }
    }

    /// <summary>
    /// Predicate for Utils.GetEntityCount; its result depends on lastBuildingType, which is set
    /// just before the count.
    /// </summary>
    private bool IsFriendlyBuilding(Entity entity) {
        return EntityUtils.IsBuildingType(entity, lastBuildingType, Context.Me.PlayerContextManager.LocalPlayerTeamId);
    }

    /// <summary>
    /// Locked buttons are dimmed to 0.7 alpha and made non-interactable, while unlocked ones get
    /// alpha 1. The state is recorded in the dictionary even when the button object isn't found.
    /// </summary>
    private void LockOrUnlockButton(string buttonName, bool show) {
        GameObject button = GetButtonGO(buttonName);

        if(button != null) {
            var canvasGroup = button.GetComponent<CanvasGroup>();
            canvasGroup.alpha = show ? 1.0f : 0.7f;
            var buttonComp = button.GetComponent<Button>();
            buttonComp.interactable = show;
        }

        if(!unitButtonVisibilityStatus.ContainsKey(buttonName)) {
            unitButtonVisibilityStatus.Add(buttonName, show);
        }
        else {
            unitButtonVisibilityStatus[buttonName] = show;
        }
    }

    public override void DoUpdate(float dt) {
        UpdateHeroButton(dt);
    }

    /// <summary>
    /// While a refill is pending, copies respawn progress into the SelectHero fill. A value within
    /// 0.001 of 1, such as 0.9995, is snapped to exactly 1 and ends the refill.
    /// </summary>
    private void UpdateHeroButton(float dt) {
        if(shouldFillSelectHeroButton) {
            var val = Context.Me.PlayerContextManager.GetMainPlayer().
                PlayerManager.RespawnPercentage;

            if(Utils.IsEqual(val, 1.0f, 0.001f)) {
                val = 1.0f;
                shouldFillSelectHeroButton = false;
            }

            SetImageFillAmount("SelectHero", val);
        }
    }

    /// <summary>
    /// For a building with a cost entry, labels Sell with half of each resource and Upgrade with
    /// the full cost, sets the Upgrade icon to the building's sprite, then shows the panel. A
    /// non-building selection, or a building without cost data, leaves the panel as it was.
    /// </summary>
    private void ShowBuildingOptions(bool show, Entity entity) {
        if(show) {
            if(EntityUtils.IsBuilding(entity)) {
                var entityVO = entity.Get<BuildingComponent>(
                    ComponentType.BuildingComponent).DataVO as EntityVO;

                if (entityVO != null && !string.IsNullOrEmpty(entityVO.CostId)) {
                    var costVO = BaseVO.GetVO<CostVO>(entityVO.CostId);
                    if (costVO != null) {

                        UIUtils.ShowCosts(GetButtonGO("Sell"), costVO.Food / 2,
                            costVO.Wood / 2, costVO.Gold / 2);

                        UIUtils.ShowCosts(GetButtonGO("Upgrade"), costVO.Food,
                            costVO.Wood, costVO.Gold);

                        Utils.FindGameObject(GetButtonGO("Upgrade"), "Icon").
                            GetComponent<Image>().sprite = Context.Me.AssetManager.GetSprite(entityVO.Sprite);

                        ShowGameObject("BuildingOptions", false);
                        ShowGameObject("BuildingOptions", true);
                    }
                }
            }
        }
        else {
            ShowGameObject("BuildingOptions", false);
        }
    }

    private void ClosePopup() {
        Show(false);
    }

    /// <summary>
    /// Each time the HUD opens, the Villager and Building buttons are rechecked against the game
    /// mode; the check is skipped while no mode object exists.
    /// </summary>
    public override void Show(bool show) {        
        base.Show(show);

        if (show && Context.Me.GameplayManager.GameModeObject != null) {
            ShowButton("Villager", Context.Me.GameplayManager.GameModeObject.CanTrainVillagers());
            ShowButton("Building", Context.Me.GameplayManager.GameModeObject.ShouldShowBuildButton());
        }
    }

    private void OnBuildingClicked() {
        Context.Me.EventManager.SendEvent(EventId.BuildingButtonClicked);
    }

    private void OnHeroButtonClicked() {
        Context.Me.EventManager.SendEvent(EventId.UIGameHUDHeroesButtonClicked);
    }

    private void OnWarriorClicked() {
        Context.Me.EventManager.SendEvent(EventId.UnitButtonClicked, "charWarrior");
    }

    private void OnArcherClicked() {
        Context.Me.EventManager.SendEvent(EventId.UnitButtonClicked, "charArcherWoman");
    }

    private void OnShieldWarriorClicked() {
        Context.Me.EventManager.SendEvent(EventId.UnitButtonClicked, "charShieldWarrior");
    }

    /// <summary>
    /// Villagers use their own event instead of UnitButtonClicked with an entity id.
    /// </summary>
    private void OnVillagerClicked() {
        Context.Me.EventManager.SendEvent(EventId.VillagerButtonClicked);
    }
}
