/*
 * Queues AI components once each and, on each update, evaluates up to five of them in arrival
 * order, handing each one its best-scoring action. The hash set mirrors the queue to reject
 * duplicates, and Initialize must run before QueueBrain or DoUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBrainManager : ManagerBase {

	private Queue<IAIBrainComponent> brainQueue;
	private HashSet<IAIBrainComponent> brainHash;

	private const int NUM_BRAINS_PER_FRAME = 5;

	#region ManagerBase
	public AIBrainManager() : base()
	{
	}

	public override void Initialize()
	{
		brainQueue = new Queue<IAIBrainComponent>();
		brainHash = new HashSet<IAIBrainComponent>();
	}

	public override void DoUpdate(float dt)
	{
		for (int i = 0; i < NUM_BRAINS_PER_FRAME; i++) {
			if (!TryProcessNextBrain())
			{
				break;
			}
		}
	}

	public void QueueBrain(IAIBrainComponent brainComponent)
	{
		if (brainHash.Contains(brainComponent))
		{
			return;
		}
		brainQueue.Enqueue(brainComponent);
		brainHash.Add(brainComponent);
	}


	/// <summary>
	/// Returns false only on an empty queue, so a component that finds no usable action still uses
	/// one of the per-frame slots.
	/// </summary>
	private bool TryProcessNextBrain()
	{
		if (brainQueue.Count <= 0)
		{
			return false;
		}

		IAIBrainComponent brainComponent = brainQueue.Dequeue();
		// Leaving the set on dequeue lets the component be queued again, even from inside
		// OnActionFound.
		brainHash.Remove(brainComponent);
		// Process the brain
		AIActionBase chosenAction = null;
		float chosenActionScore = 0f;
		float currentActionScore = 0f;
		float currentActionResponseScore = 0f;
		List<GameComponentBase> actionComponents = brainComponent.GetComponents();
		for (int i = 0; i < actionComponents.Count; ++i)
		{
			AIActionBase currentAction = actionComponents[i] as AIActionBase;
			if(currentAction.IsInCooldown)
			{
				continue;
			}
			currentAction.Evaluate(out currentActionScore, out currentActionResponseScore);
			// The best score starts at zero, so an action wins only with a positive score and a
			// positive response score. On equal scores the earlier action stays chosen: scores
			// 0.4, 0.7, 0.7 pick the second.
			if (currentActionScore > chosenActionScore && currentActionResponseScore > 0f)
			{
				chosenActionScore = currentActionScore;
				chosenAction = currentAction;
			}
		}
		if (chosenAction != null) {
			brainComponent.OnActionFound (chosenAction);
		}
		return true;
	}

	public override void Destroy()
	{
		brainQueue.Clear ();
		brainHash.Clear ();
	}

	#endregion
}
