/*
 * Persists one single-player match to a single save file and restores it, and deletes that file
 * when the game ends. Save writes a version string, a UTC tick timestamp, then each saveable
 * manager's state in a fixed order. Load reads the same sequence back in that same order. Load and
 * Save wrap private workers so that any exception is reported to Unity Analytics and does not
 * propagate. A stale-version or missing file makes Load return false, and the stale file is
 * removed.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class SaveGameManager : ManagerBase
{
    /// <summary>
    /// Bare file name handed to the ES2 reader and writer; the existence check and delete go
    /// through the full path built from Application.persistentDataPath.
    /// </summary>
    private const string fileName = "vikingvillage.sav";
    /// <summary>
    /// Written first in every save and compared exactly on load, so any change to this string
    /// invalidates all existing save files.
    /// </summary>
    private const string version = "prod7.8.2";

    /// <summary>
    /// Unscaled time of the last successful save, shown in the inspector through SerializeField;
    /// SaveInternal uses it to skip a second save in the same moment.
    /// </summary>
    [SerializeField]
    private float lastGameSaveTime = 0;

    public override void Initialize()
    {
        lastGameSaveTime = 0;
    }

    public override void RegisterEvents()
    {
        // GameOver is the only event this manager reacts to, and it discards the save so a
        // finished match cannot be resumed.
        ObserveEvent(EventId.GameOver);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameOver:
                DeleteSaveFile();
                break;
        }
    }

    private string GetFileNameWithFullPath()
    {
        var fileNameWithFullPath = string.Format("{0}{1}{2}", Application.persistentDataPath,
            Path.DirectorySeparatorChar, fileName);
        return fileNameWithFullPath;
    }

    public bool DoesSaveFileExist()
    {
        var fileNameWithFullPath = GetFileNameWithFullPath();
        var doesFileExist = File.Exists(fileNameWithFullPath);
        return doesFileExist;
    }

    public void DeleteSaveFile()
    {
        var fileNameWithFullPath = GetFileNameWithFullPath();
        // Deletion happens only when the file is present, so calling this with no save on disk
        // does nothing.
        if (!string.IsNullOrEmpty(fileNameWithFullPath))
        {
            if (DoesSaveFileExist())
            {
                File.Delete(fileNameWithFullPath);
            }
        }
    }

    public bool Load()
    {
        try
        {
            // A false result (no file or version mismatch) deletes the file, while an exception
            // below keeps it on disk and only logs and reports it.
            var success = LoadInternal();
            if(!success)
                DeleteSaveFile();
            
            return success;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("SaveGameManager::LoadError: {0}", e.Message);
            // The exception message becomes part of the analytics event name, so each distinct
            // message is reported as a separate event.
            Analytics.CustomEvent(string.Format("savedGameLoadError-{0}", e.Message));
        }

        return false;
    }

    private bool LoadInternal()
    {
        if (!DoesSaveFileExist())
        {
            Debug.LogFormat("SaveGameManager->Load: Save file doesn't exist.");
            return false;
        }

        // All seventeen saveables are resolved before the file is opened, and the Load calls below
        // must keep exactly the order of the Save calls in SaveInternal, because each one reads
        // its own slice of the stream.
        ISaveable researchManager = Context.Me.ResearchManager;
        ISaveable gameplayManager = Context.Me.GameplayManager;
        ISaveable levelManager = Context.Me.LevelManager;
        ISaveable mainBuildingManager = Context.Me.PlayerContextManager.GetMainPlayer().BuildingManager;
        ISaveable enemyBuildingManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).BuildingManager;
        ISaveable mainPlayerManager = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager;
        ISaveable enemyPlayerManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).PlayerManager;
        ISaveable dayNightManager = Context.Me.DayNightManager;
        ISaveable finalShipManager = Context.Me.FinalShipManager;
        ISaveable resourceManager = Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager;
        ISaveable enemyResourceManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).ResourceManager;
        ISaveable enemyWaveManager = Context.Me.EnemyWaveManager;
        ISaveable creepManager = Context.Me.CreepManager;
        ISaveable statsManager = Context.Me.StatsManager;
        ISaveable tutorialManager = Context.Me.TutorialManager;
        ISaveable gameModeHelperManager = Context.Me.GameModeHelperManager;
        ISaveable itemCollectibleManager = Context.Me.PlayerContextManager.GetMainPlayer().ItemCollectibleManager;
        
        using (var reader = ES2Reader.Create(fileName))
        {
            var version = reader.Read<string>();
            // A mismatch returns false before any manager state is touched, and Load then deletes
            // the file.
            if(version != SaveGameManager.version)
            {
                Debug.LogErrorFormat("Save game version mismatch - saved version: {0}, actual version: {1}",version,SaveGameManager.version);
                return false;
            }
            
            var timeString = reader.Read<string>();
            long ticks;
            // The timestamp is only logged; a value that cannot be parsed is reported but does not
            // stop the load.
            if (long.TryParse(timeString, out ticks))
            {
                var lastSaveTime = new System.DateTime(ticks);
                Debug.LogFormat("SaveGameManager->Load: Loaded save game time: {0}",lastSaveTime.ToLongTimeString());
            }
            else
            {
                Debug.LogErrorFormat("SaveGameManager->Load: Couldn't parse save time string: {0}",timeString);
            }
            
            // The flag is set before any manager loads, so their Load methods can already see that
            // this is a restored game.
            Context.Me.GameplayManager.IsSavedGame = true;
            researchManager.Load(reader);
            gameplayManager.Load(reader);
            levelManager.Load(reader);
            mainBuildingManager.Load(reader);
            enemyBuildingManager.Load(reader);
            mainPlayerManager.Load(reader);
            enemyPlayerManager.Load(reader);
            dayNightManager.Load(reader);
            finalShipManager.Load(reader);
            resourceManager.Load(reader);
            enemyResourceManager.Load(reader);
            enemyWaveManager.Load(reader);
            creepManager.Load(reader);
            statsManager.Load(reader);
            tutorialManager.Load(reader);
            gameModeHelperManager.Load(reader);
            itemCollectibleManager.Load(reader);
            
            Debug.LogFormat("SaveGameManager: Loaded data");
        }

        return true;
    }

    public void Save()
    {
        // Multiplayer matches are never saved.
        if (Context.Me.GameplayManager.GameModeObject.IsMultiplayerMode())
        {
            return;
        }
        try
        {
            this.SaveInternal();
        }
        catch (Exception e)
        {
            // Failures are only sent to analytics, and lastGameSaveTime keeps its old value
            // because the update after the using block is skipped.
            Analytics.CustomEvent(string.Format("savedGameSaveError-{0}", e.Message));
        }
    }

    private void SaveInternal()
    {
        // Time.unscaledTime stays the same within a frame, so a second Save request in the frame
        // of a successful save (for example at time 42.5 twice) is skipped.
        if (Utils.IsEqual(this.lastGameSaveTime, Time.unscaledTime,0.001f))
        {
            Debug.LogFormat("SaveGameManager->Save: Skipping save as the game was saved recently ({0})",this.lastGameSaveTime);
            return;
        }
        
        ISaveable researchManager = Context.Me.ResearchManager;
        ISaveable gameplayManager = Context.Me.GameplayManager;
        ISaveable levelManager = Context.Me.LevelManager;
        ISaveable mainBuildingManager = Context.Me.PlayerContextManager.GetMainPlayer().BuildingManager;
        ISaveable enemyBuildingManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).BuildingManager;
        ISaveable mainPlayerManager = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager;
        ISaveable enemyPlayerManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).PlayerManager;
        ISaveable dayNightManager = Context.Me.DayNightManager;
        ISaveable finalShipManager = Context.Me.FinalShipManager;
        ISaveable resourceManager = Context.Me.PlayerContextManager.GetMainPlayer().ResourceManager;
        ISaveable enemyResourceManager = Context.Me.PlayerContextManager.GetPlayer(TeamID.Enemy).ResourceManager;
        ISaveable enemyWaveManager = Context.Me.EnemyWaveManager;
        ISaveable creepManager = Context.Me.CreepManager;
        ISaveable statsManager = Context.Me.StatsManager;
        ISaveable tutorialManager = Context.Me.TutorialManager;
        ISaveable gameModeHelperManager = Context.Me.GameModeHelperManager;
        ISaveable itemCollectibleManager = Context.Me.PlayerContextManager.GetMainPlayer().ItemCollectibleManager;
        
        using (var writer = ES2Writer.Create(fileName))
        {
            // Version and timestamp come first because LoadInternal reads them before the manager
            // data.
            writer.Write<string>(SaveGameManager.version);
            writer.Write<string>(DateTime.UtcNow.Ticks.ToString());
            researchManager.Save(writer);
            gameplayManager.Save(writer);
            levelManager.Save(writer);
            mainBuildingManager.Save(writer);
            enemyBuildingManager.Save(writer);
            mainPlayerManager.Save(writer);
            enemyPlayerManager.Save(writer);
            dayNightManager.Save(writer);
            finalShipManager.Save(writer);
            resourceManager.Save(writer);
            enemyResourceManager.Save(writer);
            enemyWaveManager.Save(writer);
            creepManager.Save(writer);
            statsManager.Save(writer);
            tutorialManager.Save(writer);
            gameModeHelperManager.Save(writer);
            itemCollectibleManager.Save(writer);
            // The ES2 writer is saved and its underlying stream flushed while still inside the
            // using block, before disposal.
            writer.Save(false);
            writer.writer.Flush();

            Debug.LogFormat("SaveGameManager: Saved game at: {0}. Last save at: {1}",Time.unscaledTime, this.lastGameSaveTime);
        }

        // Updated only after the write completes without throwing.
        this.lastGameSaveTime = Time.unscaledTime;
    }
}
