/*
 * Variant of Spawn Character Own Team that places the character on the local player's team instead
 * of the owner's team.
 */
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [ParadoxNotion.Design.Name("Spawn Character Friendly Team")]
    [ParadoxNotion.Design.Category("Custom/Actions")]
    public class SpawnFriendlyCharacterNode : SpawnCharacterNode
    {
        /// <summary>
        /// The owner argument is not used here, but Process still reads it when Clone Own Target is
        /// set.
        /// </summary>
        protected override Entity SpawnCharacter(Entity owner)
        {
            return Context.Me.SpawnManager.SpawnCharacter(characterId.value, spawnPos.value,
                Context.Me.PlayerContextManager.LocalPlayerTeamId);
        }
    }
}
