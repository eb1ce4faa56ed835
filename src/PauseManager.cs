/*
 * Turns UI and game-flow events into one GamePaused event that carries true or false.
 * RegisterEvents subscribes these ids, which is what lets OnEvent receive them.
 */
using UnityEngine;

public class PauseManager : ManagerBase {
    public PauseManager() {
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.UIPauseClicked);
        ObserveEvent(EventId.UIPausePopupCloseClicked);
        ObserveEvent(EventId.UIInfoClicked);
        ObserveEvent(EventId.RevivableGameEnded);
        ObserveEvent(EventId.UIReviveGameUIClosed);
        ObserveEvent(EventId.UICollectibleItemClicked);
        ObserveEvent(EventId.UICollectibleItemsPopupCloseClicked);
    }

    /// <summary>
    /// Opening the pause, collectible or revive screen pauses the game, and the matching close
    /// event resumes it. No count of opens is kept, so each close sends false however many opens
    /// came before it.
    /// </summary>
    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.UIPauseClicked:
            case EventId.UICollectibleItemClicked:
            case EventId.RevivableGameEnded: {
                PauseGame(true);
                break;
            }
            case EventId.UIPausePopupCloseClicked:
            case EventId.UICollectibleItemsPopupCloseClicked:
            case EventId.UIReviveGameUIClosed: {
                PauseGame(false);
                break;
            }
        }
    }

    private void PauseGame(bool pause) {
        Context.Me.EventManager.SendEvent(EventId.GamePaused , pause);
    }
}
