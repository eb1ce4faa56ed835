/*
 * Shows a popup while a multiplayer connection is pending. Cancel and Exit both close it and
 * disconnect. A game start closes it without disconnecting, and a
 * UIMultiplayerConnectionPopupRequested event opens it. Show(true) sends UIMainMenuPopupShown, and
 * ClosePopup sends UIMainMenuPopupClosed before hiding.
 */
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupMultiplayerConnectionController : PopupControllerBase {
    public PopupMultiplayerConnectionController()
        : base() {
    }

    public override void Initialize() {
        AddButtonHandler("CancelButton", OnCancelClicked);
        AddButtonHandler("Exit", OnCancelClicked);

        Refresh();
    }

    private void OnCancelClicked() {
        ClosePopup();
        MultiplayerManager.Instance.Disconnect();
    }

    private void Refresh() {
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.UIMultiplayerConnectionPopupRequested);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.RemoteSettingsUpdated);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {

        switch (eventId) {
            // The match starting closes the connection popup.
            case EventId.GameStarted: {
                ClosePopup();
            }
            break;

            case EventId.RemoteSettingsUpdated: {
                Refresh();
            }
            break;

            case EventId.UIMultiplayerConnectionPopupRequested: {
                    Show(true);
                }
                break;
        }
    }

    /// <summary>
    /// The shown notice is sent before the base popup becomes visible.
    /// </summary>
    public override void Show(bool show) {
        if (show) {
            Refresh();
            Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupShown);
        }

        base.Show(show);
    }

    /// <summary>
    /// Every close path, the game-start one included, sends UIMainMenuPopupClosed.
    /// </summary>
    private void ClosePopup() {
        Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
        Show(false);
    }
}
