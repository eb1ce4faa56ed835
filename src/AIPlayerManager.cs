/*
 * Gives an AI-controlled player a behaviour tree. Setup builds a child object under the player's
 * GameObject, holding the tree owner and a blackboard that exposes the PlayerContext. When the
 * game starts, the handler loads and starts the tree that the game mode names. Setup must run
 * before GameStarted is raised, because the handler uses the owner that Setup creates.
 */
using UnityEngine;

using NodeCanvas.Framework;
using NodeCanvas.BehaviourTrees;

public class AIPlayerManager : ManagerBase
{
	public AIPlayerManager() : base()
	{
	}

	public TeamID TeamId { get; private set; }
	public PlayerContext PlayerContext { get; private set; }
	public BehaviourTreeOwner BehaviourTreeOwner { get; private set; }

	public GameObject BehaviourTreeGO { get; private set; }

	public bool IsEnabled { get; private set; }

	public void Setup (TeamID teamId, PlayerContext playerContext, bool isEnabled)
	{
		this.TeamId = teamId;
		this.PlayerContext = playerContext;
		this.IsEnabled = isEnabled;

		GameObject AIComponentsGO = new GameObject("AIManagerComponents");
		AIComponentsGO.transform.SetParent(playerContext.GO.transform);

		// Set up behaviour tree
		BehaviourTreeOwner = AIComponentsGO.AddComponent<BehaviourTreeOwner>();
		// Set up blackboard
		Blackboard context = AIComponentsGO.AddComponent<Blackboard>();
		// Tree nodes reach the owning player through this blackboard variable, which is registered
		// with its type before its value is set.
		context.AddVariable("PlayerContext", typeof(PlayerContext));
		context.SetValue("PlayerContext", this.PlayerContext);
		BehaviourTreeOwner.blackboard = context;


		if (BehaviourTreeOwner.behaviour != null)
		{
			Object.Destroy(BehaviourTreeOwner.behaviour);
		}


		BehaviourTreeOwner.repeat = true;

		BehaviourTreeGO = AIComponentsGO;
	}

	public override void Destroy()
	{
		if (BehaviourTreeOwner.behaviour != null)
		{
			Object.Destroy(BehaviourTreeOwner.behaviour);
		}
		
		base.Destroy();
	}
		
	#region Events (Register and Listen)
		public override void RegisterEvents()
	{
		ObserveEvent (EventId.GameStarted);
	}
		         
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
		case EventId.GameStarted:
			if(Context.Me.GameplayManager.GameModeObject.ShouldUseAIManager())
			{
				string behaviourName = Context.Me.GameplayManager.GameModeObject.GetAIBehaviourName();
				if (!string.IsNullOrEmpty (behaviourName)) {
					// Instantiating a copy keeps the running tree's state off the shared loaded
					// asset. Destroy later removes this copy.
					BehaviourTreeOwner.behaviour = Object.Instantiate (Resources.Load<BehaviourTree> (behaviourName));
					BehaviourTreeOwner.repeat = true;
					BehaviourTreeOwner.StartBehaviour ();
				}
			}
			break;
		}
	}

	#endregion

	public override void DoUpdate(float dt)
	{	
	}


}
