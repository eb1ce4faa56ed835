/*
 * Reuses the Spawn Character Own Team node's steps but spawns a building instead, on the local
 * player's team rather than the owner's team.
 */
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Spawn Building Friendly Team")]
    [Category("Custom/Actions")]
    public class SpawnFriendlyBuildingNode : SpawnCharacterNode
    {
        protected override Entity SpawnCharacter(Entity owner)
        {
            return Context.Me.SpawnManager.SpawnBuilding(characterId.value, spawnPos.value,
                Context.Me.PlayerContextManager.LocalPlayerTeamId);
        }
    }
}
