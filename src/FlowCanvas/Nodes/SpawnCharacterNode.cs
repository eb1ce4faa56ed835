/*
 * Spawns a character through SpawnManager on the graph owner's team, applies the rotation, can
 * copy the owner's manual target, and can set a lifespan. The spawned entity is exposed as a value
 * output, then Out fires. SpawnCharacter is the virtual hook that subclasses override to change
 * what is spawned and on which team, while Process keeps the shared steps after the spawn.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Spawn Character Own Team")]
    [Category("Custom/Actions")]
    public class SpawnCharacterNode : FlowControlNode
    {
        private FlowOutput fOut;
        protected ValueInput<string> characterId;
        private ValueInput<bool> cloneSetTarget;
        protected ValueInput<Vector3> spawnPos;
        private ValueInput<Quaternion> spawnRot;
        private ValueInput<int> lifeSpanSecs;

        /// <summary>
        /// Holds the latest spawn result and is reset to null at the start of each Process, so a
        /// skipped or failed spawn reads as null downstream.
        /// </summary>
        private Entity entity;

		protected override void RegisterPorts()
        {
            AddFlowInput("In", Process);

            characterId = AddValueInput<string>("Character Id");
            spawnPos = AddValueInput<Vector3>("Spawn Position");
            spawnRot = AddValueInput<Quaternion>("Spawn Rotation");
            cloneSetTarget = AddValueInput<bool>("Clone Own Target");
            lifeSpanSecs = AddValueInput<int>("Life Span Secs");
            
            AddValueOutput<Entity>("Entity", GetEntity);
            fOut = AddFlowOutput("Out");
        }
        
        private Entity GetEntity()
        {
            return entity;
        }

        /// <summary>
        /// Uses the owner's TeamId, so the owner must be non-null here.
        /// </summary>
        protected virtual Entity SpawnCharacter(Entity owner)
        {
            return Context.Me.SpawnManager.SpawnCharacter(characterId.value, spawnPos.value, owner.TeamId);
        }

        void Process(Flow f)
        {
            entity = null;

            if (!string.IsNullOrEmpty(characterId.value))
            {
                Entity owner = graphBlackboard.GetEntity();
                entity = SpawnCharacter(owner);

                if (entity != null)
                {
                    entity.transform.rotation = spawnRot.value;

                    // Copies the owner's ManualTarget, not its current Target, and the owner must
                    // have a TargetComponent when this flag is set.
                    if (cloneSetTarget.value)
                    {
                        EntityUtils.TrySetManualTargetIfValid(entity, owner.Get<TargetComponent>(ComponentType.TargetComponent).ManualTarget);
                    }

                    // A lifespan of zero or less leaves the LifeSpanComponent untouched, while a
                    // value of 5 calls Setup(5).
                    if (lifeSpanSecs.value > 0)
                    {
                        var lifeSpanComp = entity.Get<LifeSpanComponent>(ComponentType.LifeSpanComponent);
                        lifeSpanComp.Setup(lifeSpanSecs.value);
                    }
                }
            }
            
            // Out fires even when no id was given or the spawn returned null.
            fOut.Call(f);
        }
    }
}
