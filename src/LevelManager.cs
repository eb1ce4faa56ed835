/*
 * Switches the scene between the main menu and a playable level, and builds that level in one of
 * three ways: the default square scene, a randomly chosen generated prefab, or a map generated at
 * runtime. Initialize caches scene objects and creates the map and mesh generators. The level
 * itself is then built by ProcessGameLevelType, reached from the GameStarted event, from
 * PreLoadLevel in multiplayer, or from Load for saved games. That method sets CreepSpawnRoot and
 * SpawnPosRootGO and, unless preloading, raises LevelLoaded. Spawn queries read SpawnPosRootGO's
 * children or fall back to random tiles of RandomMapRooms, and Save stores only the chosen prefab
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : ManagerBase, ISaveable
{
    public UnityEngine.GameObject CreepSpawnRoot
    {
        get;
        private set;
    }

    /// <summary>
    /// Resource names under Prefabs/Levels/ from which the GeneratedOffline case picks one at
    /// random; each needs a matching prefab carrying a MeshInfo component.
    /// </summary>
    private readonly List<string> generatedLevels = new List<string> { "LevelTowerRush1", "LevelTowerRush2" };

    private UnityEngine.GameObject DefaultLevelRootGo
    {
        get;
        set;
    }

    private UnityEngine.GameObject MainMenuGO
    {
        get;
        set;
    }

    private UnityEngine.GameObject Mountains
    {
        get;
        set;
    }

    private UnityEngine.GameObject Sky
    {
        get;
        set;
    }

    private UnityEngine.GameObject SpawnPosRootGO
    {
        get;
        set;
    }

    public MapGenerator MapGenerator
    {
        get;
        private set;
    }

    public MeshGenerator MeshGenerator
    {
        get;
        private set;
    }

    public List<MapRoom> RandomMapRooms
    {
        get;
        private set;
    }

    //for saving/loading
    private string GeneratedLevelPrefabId
    {
        get;
        set;
    }

    /// <summary>
    /// Instance built from the chosen prefab, kept so Destroy can remove it.
    /// </summary>
    private UnityEngine.GameObject GeneratedLevelGO
    {
        get;
        set;
    }

    /// <summary>
    /// The null checks let repeated calls keep cached scene references and generators, while the
    /// per-game spawn roots and prefab id are reset at the end. DefaultLevelRootGo must be resolved
    /// before Mountains and Sky, which are searched beneath it.
    /// </summary>
    public override void Initialize()
    {
        if (DefaultLevelRootGo == null)
        {
            DefaultLevelRootGo = SceneObjectContainer.Instance.LevelRoot;
        }

        if (MainMenuGO == null)
        {
            MainMenuGO = SceneObjectContainer.Instance.MainMenuLevelRoot;
        }

        if (Mountains == null)
        {
            Mountains = Utils.FindGameObject(DefaultLevelRootGo, "Mountains");
        }

        if (Sky == null)
        {
            Sky = Utils.FindGameObject(DefaultLevelRootGo, "Sky");
        }

        // The level stays hidden behind the main menu until GameStarted.
        DefaultLevelRootGo.SetActive(false);
        MainMenuGO.SetActive(true);

        if (MapGenerator == null)
        {
            MapGenerator = new MapGenerator();
        }

        if (MeshGenerator == null)
        {
            MeshGenerator = new MeshGenerator();
        }

        // Cleared so a new game carries no spawn roots from the previous level, and so Save writes
        // false until a generated prefab is chosen.
        CreepSpawnRoot = null;
        SpawnPosRootGO = null;
        GeneratedLevelPrefabId = null;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.GameStarted);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                MainMenuGO.SetActive(false);
                DefaultLevelRootGo.SetActive(true);

                // Three cases: a new single-player game builds the level now; multiplayer only
                // announces LevelLoaded because PreLoadLevel already built it; a saved
                // single-player game does neither here and relies on Load.
                if (!Context.Me.GameplayManager.IsSavedGame && !Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
                {
                    ProcessGameLevelType(isPreload: false);
                }
                else if (Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
                {
                    Context.Me.EventManager.SendEvent(EventId.LevelLoaded);
                }
                break;
            case EventId.GameViewToggled:
                // Mountains and Sky are shown only in first-person view.
                bool isFirstPersonView = args.GameViewType == GameViewType.FirstPersonView;
                Mountains.SetActive(isFirstPersonView);
                Sky.SetActive(isFirstPersonView);
                break;
        }
    }

    /// <summary>
    /// Outside multiplayer this returns without building anything and without invoking the
    /// callback; in multiplayer the level is built without raising LevelLoaded, then the callback
    /// runs synchronously.
    /// </summary>
    public void PreLoadLevel(System.Action callback)
    {
        if (!Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
        {
            return;
        }

        ProcessGameLevelType(isPreload: true);

        callback?.Invoke();
    }

    private void ProcessGameLevelType(bool isPreload = false)
    {
        // Default-square props are hidden for both generated level types.
        bool showDefaultLevelElements = Context.Me.GameplayManager.GameModeObject.GetGameLevelType() == GameLevelType.DefaultSquare;
        ShowDefaultLevelElements(showDefaultLevelElements);

        // The default root is assigned first; GeneratedOffline replaces it with the prefab's own,
        // while GeneratedRuntime keeps this one.
        CreepSpawnRoot = Utils.FindGameObject(DefaultLevelRootGo, "CreepSpawnRoot");
        GameLevelType gameLevelType = Context.Me.GameplayManager.GameModeObject.GetGameLevelType();
        switch (gameLevelType)
        {
            case GameLevelType.DefaultSquare:
                SpawnPosRootGO = Utils.FindGameObject(DefaultLevelRootGo, "SpawnPosRoot");
                break;
            case GameLevelType.GeneratedOffline:
                {
                    // generate new tower level and enable it.
                    string prefabId = null;
                    // A saved game reuses the id restored by Load so the same prefab comes back.
                    // Otherwise Random.Range's integer form excludes its maximum, so with two
                    // names the index is 0 or 1, and the choice is remembered for Save.
                    if (Context.Me.GameplayManager.IsSavedGame)
                    {
                        prefabId = GeneratedLevelPrefabId;
                    }
                    else
                    {
                        List<string> levels = generatedLevels;
                        prefabId = levels[UnityEngine.Random.Range(0, levels.Count)];
                        GeneratedLevelPrefabId = prefabId;
                    }

                    UnityEngine.GameObject generatedLevelPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Levels/" + prefabId);
                    GeneratedLevelGO = UnityEngine.Object.Instantiate(generatedLevelPrefab);
                    MeshInfo meshInfo = GeneratedLevelGO.GetComponent<MeshInfo>();
                    // generateMesh is false because the prefab supplies the visible geometry; only
                    // the room data is rebuilt from the MeshInfo parameters.
                    GenerateRandomMap(meshInfo.width, meshInfo.height, meshInfo.seed, meshInfo.randomFillPercent, meshInfo.squareSize, generateMesh: false);

                    CreepSpawnRoot = Utils.FindGameObject(GeneratedLevelGO, "CreepSpawnRoot");
                    SpawnPosRootGO = Utils.FindGameObject(GeneratedLevelGO, "SpawnPosRoot");
                    break;
                }
            case GameLevelType.GeneratedRuntime:
                {
                    // New games and all multiplayer games get fresh level info; a saved
                    // single-player game keeps the info the game mode object already holds.
                    if (!Context.Me.GameplayManager.IsSavedGame || Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
                    {
                        Context.Me.GameplayManager.GameModeObject.GenerateLevelInfo();
                    }
                    // A null spawn root makes TryGetRandomSpawnPos fall back to random room tiles.
                    SpawnPosRootGO = null;
                    LevelInfo levelInfo = Context.Me.GameplayManager.GameModeObject.GetLevelInfo();
                    Debug.LogErrorFormat("Level generation seed: {0}, width: {1}, height: {2}, randomFillPercent: {3}, squareSize: {4}", levelInfo.seed, levelInfo.width, levelInfo.height, levelInfo.randomFillPercent, levelInfo.squareSize);
                    GenerateRandomMap(levelInfo.width, levelInfo.height, levelInfo.seed, levelInfo.randomFillPercent, levelInfo.squareSize, generateMesh: true);
                    break;
                }
            // Unsupported types leave the spawn roots as set above, and LevelLoaded is still
            // raised unless preloading.
            default:
                Debug.LogErrorFormat("Error: Game level type {0} is not supported yet.", gameLevelType);
                break;
        }

        // Preloading suppresses LevelLoaded; the multiplayer branch of GameStarted raises it
        // instead.
        if(!isPreload)
            Context.Me.EventManager.SendEvent(EventId.LevelLoaded);
    }

    private void ShowDefaultLevelElements(bool show)
    {
        SceneObjectContainer.Instance.DefaultLevelColliders.SetActive(show);
        SceneObjectContainer.Instance.DefaultLevelCreepRoot.SetActive(show);
        SceneObjectContainer.Instance.DefaultLevelEnvironment.SetActive(show);
        SceneObjectContainer.Instance.DefaultLevelFinalShip.SetActive(show);
        SceneObjectContainer.Instance.DefaultLevelGround.SetActive(show);
    }

    /// <summary>
    /// Rooms are stored before GenerateContents runs, and later spawn and position queries read
    /// them from RandomMapRooms.
    /// </summary>
    public void GenerateRandomMap(int width, int height, int seed, int randomFillPercent, int squareSize, bool generateMesh)
    {
        List<MapRoom> rooms = MapGenerator.GenerateMap(MeshGenerator, width, height, seed, randomFillPercent, squareSize, generateMesh);
        RandomMapRooms = rooms;
        MapGenerator.GenerateContents(rooms);
    }

    /// <summary>
    /// Releases both generators, the room list and the instantiated prefab; DestroyImmediate
    /// removes the prefab instance at once rather than at frame end.
    /// </summary>
    public override void Destroy()
    {
        if (MapGenerator != null)
        {
            MapGenerator.Destroy();
        }

        if (MeshGenerator != null)
        {
            MeshGenerator.Destroy();
        }

        if (RandomMapRooms != null)
        {
            RandomMapRooms.Clear();
            RandomMapRooms = null;
        }

        if (GeneratedLevelGO != null)
        {
            GameObject.DestroyImmediate(GeneratedLevelGO);
            GeneratedLevelGO = null;
        }

        base.Destroy();
    }

    /// <summary>
    /// Vector3.zero doubles as the no-result value: with no spawn root, a null room list yields
    /// zero and therefore false, and so would a room tile lying exactly at the origin.
    /// </summary>
    public bool TryGetRandomSpawnPos(out Vector3 pos)
    {
        pos = Vector3.zero;
        if (SpawnPosRootGO == null)
        {
            pos = GetRandomRoomPos();
            return pos != Vector3.zero;
        }

        // Children of the spawn root are picked uniformly; a root with no children returns false
        // with pos left at zero.
        int childCount = SpawnPosRootGO.transform.childCount;
        if (childCount > 0)
        {
            int index = Random.Range(0, childCount);
            Transform posTransform = SpawnPosRootGO.transform.GetChild(index);
            if (posTransform != null)
            {
                pos = posTransform.position;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clamps both inputs to 0..1, scales by the generator's map size and truncates, e.g. width 100
    /// and x 0.57 give tileX 57, and x 1 gives tileX equal to width.
    /// </summary>
    public Vector3 GetNormalizedMapPos(float normalizedX, float normalizedY)
    {
        List<MapRoom> rooms = RandomMapRooms;
        if (rooms == null)
        {
            return Vector3.zero;
        }

        normalizedX = Mathf.Clamp01(normalizedX);
        normalizedY = Mathf.Clamp01(normalizedY);
        Coord coord = new Coord((int)(MapGenerator.width * normalizedX), (int)(MapGenerator.height * normalizedY));

        Vector3 pos = MapGenerator.GetTilePos(coord.tileX, coord.tileY);
        return pos;
    }

    /// <summary>
    /// A room is picked first and then a tile within it, so tiles in small rooms are more likely to
    /// be picked than tiles in large rooms.
    /// </summary>
    public Vector3 GetRandomRoomPos()
    {
        List<MapRoom> rooms = RandomMapRooms;
        if (rooms == null)
        {
            return Vector3.zero;
        }

        MapRoom room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
        Coord coord = room.tiles[UnityEngine.Random.Range(0, room.tiles.Count)];

        Vector3 pos = MapGenerator.GetTilePos(coord.tileX, coord.tileY);
        return pos;
    }

    #region ISaveable Implementations

    /// <summary>
    /// Load data from the saved file.
    /// </summary>
    public void Load(ES2Reader reader)
    {
        // Must read in the order Save writes: the flag, then the id only when the flag is true.
        // The level is built straight away, which also raises LevelLoaded.
        bool isGeneratedLevel = reader.Read<bool>();
        if (isGeneratedLevel)
        {
            string prefabId = reader.Read<string>();
            GeneratedLevelPrefabId = prefabId;
        }

        ProcessGameLevelType(isPreload: false);
    }

    /// <summary>
    /// Save data to the game file.
    /// </summary>
    /// <param name="writer"></param>
    public void Save(ES2Writer writer)
    {
        // A null or empty id, as for default and runtime levels, writes only the false flag.
        bool isGeneratedLevel = !string.IsNullOrEmpty(GeneratedLevelPrefabId);
        writer.Write<bool>(isGeneratedLevel);
        if (isGeneratedLevel)
        {
            writer.Write<string>(GeneratedLevelPrefabId);
        }
    }

    #endregion
}
