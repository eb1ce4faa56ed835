using UnityEngine;

/// <summary>
/// References to the scene's objects, set on the scene object, for the managers to find.
/// </summary>
public class SceneObjectContainer : MonoBehaviour
{
	public static SceneObjectContainer Instance { get; private set; }

	public GameObject LevelRoot;
	public GameObject MainMenuLevelRoot;
	public GameObject DefaultLevelColliders;
	public GameObject DefaultLevelCreepRoot;
	public GameObject DefaultLevelEnvironment;
	public GameObject DefaultLevelFinalShip;
	public GameObject DefaultLevelGround;
	public GameObject Selectors;
	public GameObject SkyCylinder;
	public GameObject EverLoopController;
	public GameObject Light;

	public void Awake()
	{
		Instance = this;
	}
}
