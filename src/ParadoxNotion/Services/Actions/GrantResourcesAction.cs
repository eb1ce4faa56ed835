/*
 * Rewards the blackboard player's resource manager with the configured amount, then succeeds.
 */
namespace ParadoxNotion.Services.Actions
{
    using UnityEngine;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Category("Custom/Actions")]
    public class GrantResourcesAction : ActionTask
    {
        public BBParameter<int> amount;

        protected override void OnExecute()
        {
            if (this.amount.value > 0)
            {
                PlayerContext playerContext = this.blackboard.GetVariable<PlayerContext>("PlayerContext").value;

                ResourceManager resourceManager = playerContext.ResourceManager;
                int value = this.amount.value;
                // The same amount is passed for all three resource arguments, so 50 grants 50 in
                // each; zero or negative amounts grant nothing.
                resourceManager.RewardResources(value, value, value, null);
            }
            this.EndAction(true);
        }
    }
}
