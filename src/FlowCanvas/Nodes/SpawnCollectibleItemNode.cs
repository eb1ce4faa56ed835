/*
 * Spawns a collectible item on TeamID.Enemy at the given position through the overridable
 * SpawnItem hook. It then sets the rotation and an optional lifespan, exposes the item as a value
 * output, and fires Out in every case.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;
using UnityEngine;

namespace FlowCanvas.Nodes
{
	[Name("Spawn Collectible Item")]
	[Category("Custom/Actions")]
	public class SpawnCollectibleItemNode : FlowControlNode
	{
		private FlowOutput fOut;
		protected ValueInput<string> itemId;
		protected ValueInput<Vector3> spawnPos;
		private ValueInput<Quaternion> spawnRot;
		private ValueInput<int> lifeSpanSecs;

		/// <summary>
		/// Cleared at the start of each Process, so it reads null after an empty id or a failed
		/// spawn.
		/// </summary>
		private Entity entity;

		protected override void RegisterPorts()
		{
			AddFlowInput("In", Process);

			itemId = AddValueInput<string>("Item Id");
			spawnPos = AddValueInput<Vector3>("Spawn Position");
			spawnRot = AddValueInput<Quaternion>("Spawn Rotation");
			lifeSpanSecs = AddValueInput<int>("Life Span Secs");

			AddValueOutput<Entity>("Item Entity", GetEntity);
			fOut = AddFlowOutput("Out");
		}

		private Entity GetEntity()
		{
			return entity;
		}

		protected virtual Entity SpawnItem()
		{
			return Context.Me.SpawnManager.SpawnCollectibleItem(itemId.value, spawnPos.value, TeamID.Enemy);
		}

		void Process(Flow f)
		{
			entity = null;

			if (!string.IsNullOrEmpty(itemId.value))
			{
				entity = SpawnItem();
				if (entity != null)
				{
					entity.transform.rotation = spawnRot.value;

					// Only a positive lifespan calls Setup, and the spawned item must then carry a
					// LifeSpanComponent.
					if (lifeSpanSecs.value > 0)
					{
						var lifeSpanComp = entity.Get<LifeSpanComponent>(ComponentType.LifeSpanComponent);
						lifeSpanComp.Setup(lifeSpanSecs.value);
					}
				}
			}

			fOut.Call(f);
		}
	}
}
