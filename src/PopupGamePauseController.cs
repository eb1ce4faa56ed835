/*
 * Runs the pause menu: it opens on UIPauseClicked, closes on GameOver or its Close, Resume and
 * Home buttons, and shows an unlock purchase button until the full version is unlocked. Every hide
 * goes through the overridden Show, which sends UIPausePopupCloseClicked, so all closing paths
 * notify listeners the same way. The toggle event never shows the popup directly; it re-sends
 * UIPauseClicked, which this class also observes and answers by showing.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class PopupGamePauseController : PopupControllerBase
{
    public override void Initialize()
    {
        base.Initialize();

        AddButtonHandler("Close",        OnCloseClicked);
        AddButtonHandler("Home",        OnHomeClicked);
        AddButtonHandler("Resume",      OnResumeClicked);
        AddButtonHandler("RateGame",    OnRateGameClicked);
        AddButtonHandler("UnlockGame",  OnUnlockClicked);

        CheckIfUnlocked();
        
        ShowButton("RateGame", Utils.IsMobilePlatform());
    }

    private void OnUnlockClicked()
    {
        if (!DebugEngine.Instance.IsUnlockedVersion())
        {
            DebugEngine.Instance.PurchaseFullVersion();
            // The label shows progress right after the purchase starts; CheckIfUnlocked rewrites
            // it when an unlock or purchase-success event arrives.
            SetButtonText("UnlockGame", "unlocking...", false);
        }
    }

    private void OnInfoClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIInfoClicked);
    }

    private void CheckIfUnlocked()
    {
        GameObject go = GetButtonGO("UnlockGame");
        // The button is hidden once unlocked, but its price text below is rewritten either way.
        go.SetActive(!DebugEngine.Instance.IsUnlockedVersion());

        string str = string.Format("unlock {0}", DebugEngine.Instance.GetUnlockIAPPriceString());
        SetButtonText("UnlockGame", str, false);
    }

    private void OnRateGameClicked()
    {
		Engine.Instance.ManageriOS.OpenRatingPage();
    }

    private void OnResumeClicked()
    {
        OnCloseClicked();
    }

    private void OnHomeClicked()
    {
        Show(false);
        Context.Me.EventManager.SendEvent(EventId.UIPauseHomeButtonClicked);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameOver);
        ObserveEvent(EventId.UIPauseClicked);
        ObserveEvent(EventId.UIPausePopupToggled);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
        ObserveEvent(EventId.IAPPurchaseSuccess);

    }// registerevents

    private void OnAutoSpawnMinionsClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugAutoSpawnMinionsClicked);
        RefreshDebugStates();
    }

    private void OnFollowCameraClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugFollowPlayerClicked);
    }

    private void OnFullCoinsClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugFullResourcesClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);
        switch (eventId)
        {
            case EventId.UIPausePopupToggled:
                // Before the game starts the toggle does nothing; afterwards a visible popup
                // closes as if Resume were pressed, and a hidden one opens through the
                // UIPauseClicked event.
                if (Context.Me.GameplayManager.HasGameStarted())
                {
                    if (IsVisible)
                    {
                        OnResumeClicked();
                    }
                    else
                    {
                        Context.Me.EventManager.SendEvent(EventId.UIPauseClicked);
                    }
                }
                break;
            
            case EventId.AppFreeVersionUnlocked:
            case EventId.IAPPurchaseSuccess:
                this.CheckIfUnlocked();
                break;
        }

        // Show and hide reactions sit in a second switch apart from the toggle and unlock
        // handling; each event appears in only one of the two, so none is handled twice.
        switch (eventId)
        {
            case EventId.GameOver:
                Show(false);
                break;
            case EventId.UIPauseClicked:
                Show(true);
                break;
        }

    }// OnEvent

    public override void Show(bool show)
    {
        base.Show(show);

        if (!show)
        {
            Context.Me.EventManager.SendEvent(EventId.UIPausePopupCloseClicked);
        }
    }

    private void OnCloseClicked()
    {
        Show(false);
    }

    private void RefreshDebugStates()
    {
    }

    

}// PopupGamePauseController
