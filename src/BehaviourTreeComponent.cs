/*
 * Holds a BehaviourTreeOwner reference for its entity; Initialize does nothing and Destroy only
 * calls the base.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;

public class BehaviourTreeComponent : EntityComponentBase {
    public BehaviourTreeOwner BehaviourTreeOwner { get; set; }

    public BehaviourTreeComponent () {
        
    }

    public override void Initialize () {

    }

    public override void Destroy () {
        base.Destroy ();
    }
}
