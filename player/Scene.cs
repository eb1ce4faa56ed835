/*
 * Builds the scene in code. It first resets the host loop, remote settings, network, random seed
 * and entity pool, and sets the data folder. It then creates the engine object, instantiates the
 * level prefabs and the camera, and adds an empty canvas. Last, it fills a container with objects
 * taken from those prefabs by name. SetSounds fills every AudioClip or AudioClip[] field of the
 * sound engine by reflection, using the clip under "Audio/" that has the field's name.
 */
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
		/// <summary>
		/// The sound engine's clips, as the scene assigns them: each list one clip of its name.
		/// </summary>
		static void SetSounds(SFXEngine sfx)
		{
			// GetFields returns only public fields; an array field gets a one-element array, and a
			// missing clip leaves null.
			foreach (var field in typeof(SFXEngine).GetFields())
			{
				if (field.FieldType == typeof(AudioClip[]))
				{
					field.SetValue(sfx, new[] { Resources.Load<AudioClip>("Audio/" + field.Name) });
				}
				else if (field.FieldType == typeof(AudioClip))
				{
					field.SetValue(sfx, Resources.Load<AudioClip>("Audio/" + field.Name));
				}
			}
		}

		public static void Load(string dataPath)
		{
			HostLoop.Reset();
			RemoteSettings.Restart();
			PhotonNetwork.Disconnect();
			// A fixed seed, so the same commands give the same random spawns and positions.
			Random.InitState(0);
			EntityFactory.ClearPool();
			Directory.CreateDirectory(dataPath);
			HostLoop.PersistentDataPath = dataPath;

			// Unity runs Awake as each component is added, so Engine, added last, finds the other
			// four already on the object, with the sound clips filled in.
			var engineGO = new GameObject("Engine");
			engineGO.AddComponent<DebugEngine>();
			engineGO.AddComponent<AudioSource>();
			SetSounds(engineGO.AddComponent<SFXEngine>());
			engineGO.AddComponent<PurchaserIAP>();
			engineGO.AddComponent<Engine>();

			GameObject level = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/DefaultLevel"));
			GameObject mainMenu = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/MainMenu"));
			GameObject sceneObjects = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/SceneObjects"));

			// Renamed so that a lookup by the plain name finds it; Instantiate otherwise appends
			// "(Clone)".
			Object.Instantiate(Resources.Load<GameObject>("Prefabs/Levels/CameraContainer")).name = "CameraContainer";

			// Context finds the canvas by this name and puts every screen view under it.
			new GameObject("Canvas");

			// The level, menu and scene-object entries all come from the three instances above, so
			// those must be made first.
			var container = new GameObject("SceneObjectContainer").AddComponent<SceneObjectContainer>();
			container.LevelRoot = level;
			container.MainMenuLevelRoot = mainMenu;
			container.DefaultLevelGround = level.FindGameObject("Ground");
			container.DefaultLevelColliders = level.FindGameObject("Colliders");
			container.DefaultLevelEnvironment = level.FindGameObject("Environment");
			container.DefaultLevelFinalShip = level.FindGameObject("FinalShip");
			container.DefaultLevelCreepRoot = level.FindGameObject("CreepSpawnRoot");
			container.Selectors = sceneObjects.FindGameObject("Selectors");
			container.SkyCylinder = sceneObjects.FindGameObject("SkyCylinder");
			container.Light = sceneObjects.FindGameObject("Sun");
			container.EverLoopController = sceneObjects.FindGameObject("EverLoopController");
		}
	}
}
