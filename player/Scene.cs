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
		public static GameObject EngineGO { get; private set; }

		public static void Load(string dataPath)
		{
			HostLoop.Reset();
			RemoteSettings.Restart();
			Directory.CreateDirectory(dataPath);
			HostLoop.PersistentDataPath = dataPath;

			EngineGO = new GameObject("Engine");
			EngineGO.AddComponent<DebugEngine>();
			EngineGO.AddComponent<AudioSource>();
			EngineGO.AddComponent<SFXEngine>();
			EngineGO.AddComponent<PurchaserIAP>();
			EngineGO.AddComponent<Engine>();

			var cameraContainer = new GameObject("CameraContainer");
			var cameraGO = new GameObject("Main Camera");
			cameraGO.transform.SetParent(cameraContainer.transform, false);
			cameraGO.AddComponent<Camera>();

			new GameObject("SceneObjectContainer").AddComponent<SceneObjectContainer>();
		}
	}
}
