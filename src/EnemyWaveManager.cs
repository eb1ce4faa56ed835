using Shared;
using UnityEngine;

/// <summary>
/// The enemy's attacks: a wave every night, growing with the days, and in quick survival a wave
/// every little while, growing with every wave. Enemies of later days are tougher where the mode
/// asks for it.
/// </summary>
public class EnemyWaveManager : ManagerBase, ISaveable
{
	public const float QUICK_SURVIVAL_WAVE_SECS = 20f;
	private const float HEALTH_INCREASE_BASE = 100f;
	private const float ATTACK_INCREASE_BASE = 10f;
	private static readonly string[] ENEMY_IDS = { "charEnemyWarrior", "charEnemyWarrior", "charEnemyArcher" };

	private int waveNumber;
	private float nextWaveTimer;

	/// <summary>
	/// Quick survival waves survived.
	/// </summary>
	public int Score
	{
		get { return Mathf.Max(0, waveNumber - 1); }
	}

	/// <summary>
	/// Enemies in the coming or current wave.
	/// </summary>
	public int WaveNumEnemies { get; private set; }

	public override void Initialize()
	{
		waveNumber = 0;
		nextWaveTimer = QUICK_SURVIVAL_WAVE_SECS;
		WaveNumEnemies = 0;
		DebugEngine.Instance.enemyHealthIncrease = 0;
		DebugEngine.Instance.enemyAttackIncrease = 0;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.NightStarted);
		ObserveEvent(EventId.DayStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		GameModeBase gameMode = Context.Me.GameplayManager.GameModeObject;
		switch (eventId)
		{
			case EventId.GameStarted:
				if (!Context.Me.GameplayManager.IsSavedGame)
				{
					Initialize();
				}
				break;
			case EventId.DayStarted:
				// The count shown at night is the one for the coming night.
				WaveNumEnemies = GetNightWaveSize();
				break;
			case EventId.NightStarted:
				if (Context.Me.GameplayManager.HasGameStarted() && gameMode.ShouldSpawnEnemiesAtNight() && gameMode.Mode != GameMode.QuickSurvival)
				{
					WaveNumEnemies = GetNightWaveSize();
					RaiseDifficulty(Context.Me.GameplayManager.Days);
					SpawnWave(WaveNumEnemies);
				}
				break;
		}
	}

	public override void DoUpdate(float dt)
	{
		if (!Context.Me.GameplayManager.HasGameStarted() || Context.Me.GameplayManager.GameModeObject.Mode != GameMode.QuickSurvival)
		{
			return;
		}

		nextWaveTimer -= dt;
		Context.Me.EventManager.SendEvent(EventId.NextWaveSecondsChanged, Mathf.CeilToInt(nextWaveTimer));
		if (nextWaveTimer <= 0)
		{
			nextWaveTimer = QUICK_SURVIVAL_WAVE_SECS;
			if (waveNumber > 0)
			{
				// Every wave sent before this one was survived.
				Context.Me.EventManager.SendEvent(EventId.QuickSurvivalScoreUpdated, waveNumber);
			}
			waveNumber++;
			DebugEngine debug = DebugEngine.Instance;
			WaveNumEnemies = Mathf.Min(debug.quickSurvivalMaxEnemiesPerWave, 1 + Mathf.FloorToInt((waveNumber - 1) * debug.quickSurvivalNumEnemiesIncreasePerWave));
			RaiseDifficulty(waveNumber);

			Context.Me.EventManager.SendEvent(EventId.QuickSurvivalWaveStarted, waveNumber, (float)WaveNumEnemies);
			SpawnWave(WaveNumEnemies);
		}
	}

	/// <summary>
	/// One more enemy each day, by the day increment, up to the cap; both are harder on hard.
	/// </summary>
	private int GetNightWaveSize()
	{
		DebugEngine debug = DebugEngine.Instance;
		bool isHard = Context.Me.GameplayManager.IsDifficultyHard();
		float perDay = isHard ? debug.enemyNumIncrementPerDayHard : debug.enemyNumIncrementPerDay;
		int max = isHard ? debug.maxEnemiesHard : debug.maxEnemies;
		return Mathf.Min(max, 1 + Mathf.FloorToInt(Context.Me.GameplayManager.Days * perDay));
	}

	/// <summary>
	/// In infinite mode, or in every mode where the settings say so, enemies grow stronger with
	/// each day or wave.
	/// </summary>
	private void RaiseDifficulty(int level)
	{
		DebugEngine debug = DebugEngine.Instance;
		if (Context.Me.GameplayManager.GameModeObject.Mode != GameMode.Infinite && !debug.incrementEnemyDifficultyInAllModes)
		{
			return;
		}
		bool isHard = Context.Me.GameplayManager.IsDifficultyHard();
		debug.enemyHealthIncrease = level * HEALTH_INCREASE_BASE * (isHard ? debug.enemyHealthIncreaseInInfiniteModeHard : debug.enemyHealthIncreaseInInfiniteMode);
		debug.enemyAttackIncrease = level * ATTACK_INCREASE_BASE * (isHard ? debug.enemyAttackIncreaseInInfiniteModeHard : debug.enemyAttackIncreaseInInfiniteMode);
	}

	private void SpawnWave(int numEnemies)
	{
		if (!DebugEngine.Instance.spawnEnemies)
		{
			return;
		}
		for (int i = 0; i < numEnemies; i++)
		{
			Vector3 pos;
			if (!Context.Me.LevelManager.TryGetRandomSpawnPos(out pos))
			{
				pos = Context.Me.GameplayManager.GameModeObject.GetVillageBasePos(TeamID.Enemy);
			}
			Context.Me.SpawnManager.SpawnCharacter(ENEMY_IDS[i % ENEMY_IDS.Length], Utils.RandomizePosition(pos, 3f), TeamID.Enemy);
		}
	}

	public void Load(ES2Reader reader)
	{
		waveNumber = reader.Read<int>();
		nextWaveTimer = reader.Read<float>();
		WaveNumEnemies = reader.Read<int>();
		DebugEngine.Instance.enemyHealthIncrease = reader.Read<float>();
		DebugEngine.Instance.enemyAttackIncrease = reader.Read<float>();
	}

	public void Save(ES2Writer writer)
	{
		writer.Write<int>(waveNumber);
		writer.Write<float>(nextWaveTimer);
		writer.Write<int>(WaveNumEnemies);
		writer.Write<float>(DebugEngine.Instance.enemyHealthIncrease);
		writer.Write<float>(DebugEngine.Instance.enemyAttackIncrease);
	}
}
