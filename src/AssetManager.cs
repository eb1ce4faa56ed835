/*
 * Loads prefabs, flow scripts, behaviour trees and sprites from Resources and caches each one by
 * name in its own dictionary, so each name reaches Resources only once. Scripts and trees come
 * back as a fresh copy on every call, while prefabs and sprites are the cached asset itself.
 */
using System.Collections.Generic;

using UnityEngine;
using NodeCanvas.BehaviourTrees;
using FlowCanvas;

public class AssetManager : ManagerBase
{
	private Dictionary<string, GameObject> prefabHash;
	private Dictionary<string, FlowScript> scriptHash;
	private Dictionary<string, BehaviourTree> behaviorTreeHash;
	private Dictionary<string, Sprite> spriteHash;

	public AssetManager():base()
	{
		prefabHash = new Dictionary<string, GameObject>(30);
		scriptHash = new Dictionary<string, FlowScript>(20);
		behaviorTreeHash = new Dictionary<string, BehaviourTree>(20);
		spriteHash = new Dictionary<string, Sprite>(20);
	}

	public GameObject GetPrefab(string assetType, string assetId)
	{
	    GameObject prefab = null;

		if (prefabHash.ContainsKey(assetId))
		{
			prefab = prefabHash[assetId];
		}
		else
		{
			prefab = Resources.Load<GameObject>(assetType + assetId);
            // The key is assetId alone while the load path also includes assetType, so a later
            // request with the same id but another type returns the first cached prefab. A failed
            // load caches null, and later calls return null without retrying.
            prefabHash.Add(assetId, prefab);
        }

		return prefab;
	}

	public FlowScript GetScript(string scriptName)
	{
		FlowScript flowScript = null;

		if (scriptHash.ContainsKey(scriptName))
		{
			flowScript = scriptHash[scriptName];
		}
		else
		{
			flowScript = Resources.Load<FlowScript>(scriptName);
			scriptHash.Add(scriptName, flowScript);
		}
			
		return Object.Instantiate(flowScript);
	}

	public BehaviourTree GetBehaviourTree(string behaviourName)
	{
		BehaviourTree treeAsset = null;

		if (behaviorTreeHash.ContainsKey(behaviourName))
		{
			treeAsset = behaviorTreeHash[behaviourName];
		}
		else
		{
			treeAsset = Resources.Load<BehaviourTree>(behaviourName);
			behaviorTreeHash.Add(behaviourName, treeAsset);
		}

		return Object.Instantiate(treeAsset);
	}

	public Sprite GetSprite(string spriteName)
	{
		Sprite sprite = null;

		// For example, GetSprite("Axe") loads "Sprites/Axe" but caches the result under "Axe".
		string path = "Sprites/" + spriteName;

		if (spriteHash.ContainsKey(spriteName))
		{
			sprite = spriteHash[spriteName];
		}
		else
		{
			sprite = Resources.Load<Sprite>(path);
			spriteHash.Add(spriteName, sprite);
		}

		return sprite;
	}
}
