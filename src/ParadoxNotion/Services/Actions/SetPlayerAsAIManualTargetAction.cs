/*
 * Makes the blackboard context's player take the local team's player as its manual target, then
 * succeeds.
 */
namespace ParadoxNotion.Services.Actions
{
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Category("Custom/Actions")]
    public class SetPlayerAsAIManualTargetAction : ActionTask
    {
        protected override void OnExecute()
        {
            PlayerContext playerContext = this.blackboard.GetVariable<PlayerContext>("PlayerContext").value;
            PlayerManager playerManager = playerContext.PlayerManager;
            if (EntityUtils.IsValid(playerManager.Player))
            {
                // This entity comes from the global player context manager by local team id, not
                // from the blackboard context.
                Entity playerEntity =
                    Context.Me.PlayerContextManager.GetPlayer(Context.Me.PlayerContextManager.LocalPlayerTeamId)
                        .PlayerManager.Player;
                if (EntityUtils.IsValid(playerEntity))
                {
                    // Both entities have been checked as valid before this call.
                    EntityUtils.TrySetManualTargetIfValid(playerManager.Player, playerEntity);
                }
            }

            this.EndAction(true);
        }
    }
}
