/*
 * Shows an information popup on UIInfoClicked and hides it from its Close button, sending
 * UIInfoPopupClosed before hiding; Initialize and OnEvent here do not call the base versions.
 */
using UnityEngine;

public class PopupInfoController : PopupControllerBase
{
    public override void Initialize()
    {
        AddButtonHandler("Close", ClosePopup);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIInfoClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.UIInfoClicked:
                Show(true);
                break;
        }

    }// OnEvent

    private void ClosePopup()
    {
        Context.Me.EventManager.SendEvent(EventId.UIInfoPopupClosed);

        Show(false);
    }

}// PopupInfoController
