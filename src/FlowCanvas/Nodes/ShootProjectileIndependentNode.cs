/*
 * Spawns a TeamID.Neutral projectile for the graph's owner entity and passes it a start point, an
 * aim point, the owner's target, the owner and a power value. After that it raises
 * EntityPerformedAttack for the owner. The start point depends on the Use Owner or Target As Start
 * Pos input, the offset input and an optional gun locator. The aim point is the target's hit
 * position when a target exists, and otherwise a point in front of the owner.
 */
using DG.Tweening;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
    [Name("Shoot Projectile Independent")]
    [Category("Custom/Actions")]
    [Description("Shoot Projectile")]
	public class ShootProjectileIndependentNode : FlowControlNode
    {
        private ValueInput<string> projectileId;
        private ValueInput<Vector3> offsetPos;
        private ValueInput<bool> useOwnerOrTargetAsStartPos;
        
        /// <summary>
        /// Found once and then reused on later shots, so it stays bound to the owner that first
        /// resolved it.
        /// </summary>
        private GameObject gunLocator;

        public ShootProjectileIndependentNode()
        {
        }

        protected override void RegisterPorts()
        {
            projectileId = AddValueInput<string>("Projectile Id");
            offsetPos = AddValueInput<Vector3>("Offset Pos");
            useOwnerOrTargetAsStartPos = AddValueInput<bool>("Use Owner or Target As Start Pos");

            AddFlowInput("In", DoAction);
        }

        private void DoAction(Flow f)
        {
            if (projectileId != null && !string.IsNullOrEmpty(projectileId.value))
            {
                Entity ownerEntity = graphBlackboard.GetEntity();

                if (EntityUtils.IsValid(ownerEntity))
                {
                    ShootProjectile();
                }
            }
        }

        private void ShootProjectile()
        {
            var ownerEntity = graphBlackboard.GetEntity();
            // The owner must carry a TargetComponent for this Get, while the target itself may be
            // null.
            Entity target = ownerEntity.Get<TargetComponent>(ComponentType.TargetComponent).Target;

            var hasTarget = target != null && target.GO != null;
            
            if (gunLocator == null)
            {
                gunLocator = ownerEntity.GO.FindGameObject("locator_gun");
            }
            
            // With the flag false and a target present, the start is the target's position;
            // otherwise it is the owner's position. The offset is added afterwards in both cases.
            Vector3 startPos = !useOwnerOrTargetAsStartPos.value && hasTarget
                ? ownerEntity.Get<TargetComponent>(ComponentType.TargetComponent).Target.Position
                : ownerEntity.GO.transform.position;
            
            startPos += offsetPos.value;

            // A found gun locator replaces the computed start entirely, so the offset is lost.
            if (gunLocator != null)
            {
                startPos = gunLocator.transform.position;
            }

            Entity projectileEntity = EntityFactory.CreateEntity(projectileId.value, EntityType.Projectile,
                TeamID.Neutral, startPos, Quaternion.identity, null);
            
            EntityProjectileFactory.SetExtraParams(projectileEntity, startPos,
                hasTarget ? EntityUtils.GetHitPosition(target) : ownerEntity.Position + (ownerEntity.GO.transform.forward * 20),
                target, ownerEntity, ownerEntity.Get<WeaponComponent>(ComponentType.WeaponComponent).AttackPower * 3f);

            Context.Me.EventManager.SendEvent(EventId.EntityPerformedAttack, ownerEntity);
        }
    }
}
