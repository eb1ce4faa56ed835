using System.IO;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The scene as Unity would load it: the engine object, the levels, the camera and the scene's
	/// reference holders.
	/// </summary>
	public static class Scene
	{
		public static void Load(string dataPath)
		{
			HostLoop.Reset();
			RemoteSettings.Restart();
			EntityFactory.ClearPool();
			Directory.CreateDirectory(dataPath);
			HostLoop.PersistentDataPath = dataPath;

			var engineGO = new GameObject("Engine");
			engineGO.AddComponent<DebugEngine>();
			engineGO.AddComponent<AudioSource>();
			engineGO.AddComponent<SFXEngine>();
			engineGO.AddComponent<PurchaserIAP>();
			engineGO.AddComponent<Engine>();

			GameObject level = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/DefaultLevel"));
			GameObject mainMenu = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/MainMenu"));
			GameObject sceneObjects = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/SceneObjects"));

			var cameraContainer = new GameObject("CameraContainer");
			var cameraGO = new GameObject("Main Camera");
			cameraGO.transform.SetParent(cameraContainer.transform, false);
			cameraGO.transform.position = new Vector3(0, 40, -40);
			cameraGO.transform.rotation = Quaternion.Euler(45, 0, 0);
			cameraGO.AddComponent<Camera>().orthographicSize = 30;

			var container = new GameObject("SceneObjectContainer").AddComponent<SceneObjectContainer>();
			container.LevelRoot = level;
			container.MainMenuLevelRoot = mainMenu;
			container.DefaultLevelGround = level.FindGameObject("Ground");
			container.DefaultLevelColliders = level.FindGameObject("Colliders");
			container.DefaultLevelEnvironment = level.FindGameObject("Environment");
			container.DefaultLevelFinalShip = level.FindGameObject("FinalShip");
			container.DefaultLevelCreepRoot = level.FindGameObject("CreepSpawnRoot");
			container.Selectors = sceneObjects.FindGameObject("Selectors");
		}
	}
}
