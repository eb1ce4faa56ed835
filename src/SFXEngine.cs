/*
 * Plays sound effects and music through a scene singleton whose clip arrays are assigned on the
 * component. PlaySFX maps an effect id to a clip array, picks a random clip and plays it as a
 * one-shot. UI ids go to their own sources, and a per-frame cap is reset in Update. PlayMusic
 * fades a dedicated music source in or out. Awake must run first, since it sets Instance and
 * creates the sources.
 */
using UnityEngine;
using DG.Tweening;

public class SFXEngine : MonoBehaviour
{
	public AudioClip[] emptySiteTapSounds;
	public AudioClip[] groundTapSounds;
	public AudioClip[] spawnedBuilding;
	public AudioClip[] spawnedVillager;
	public AudioClip[] spawnedWarrior;
	public AudioClip[] spawnedWarriorFemale;
	public AudioClip[] hitWarriorFemale;
	public AudioClip[] spawnedEnemy;
	public AudioClip[] deathScreams;
	public AudioClip[] deathScreamsWoman;
	public AudioClip[] warriorAbility;
	public AudioClip[] villagerWood;
	public AudioClip[] villagerStone;
	public AudioClip[] villagerRake;
	public AudioClip[] villagerDropItem;
	public AudioClip[] felineGrowl;

	public AudioClip[] whooshAir;
	public AudioClip[] wagonWheel;
	public AudioClip[] helicopter;
	public AudioClip[] cannon;
	public AudioClip[] gun;
	public AudioClip[] archerArrow;

	public AudioClip[] meleeSwordSounds;
	public AudioClip[] meleeSwordWhooshSounds;
	public AudioClip[] thuds;
	public AudioClip[] rockExplosions;

    public AudioClip[] footSteps;
    

    public AudioClip[] uiButtonClick;
    public AudioClip[] uiPopup;
    public AudioClip[] uiMessagePopup;
    public AudioClip[] uiTutorialText;

    public AudioClip gameMusic;
	public AudioClip menuMusic;

	public static SFXEngine Instance { get; private set; }

	AudioSource audioSource;
	AudioSource musicAudioSource;

	AudioSource uiButtonAudioSource;
	AudioSource uiPopupAudioSource;
	AudioSource uiMessageAudioSource;
	AudioSource uiTutorialAudioSource;

	bool isMusicPlaying = false;

	int sfxPerFrameCounter = 0;

	public void Awake()
	{
		Instance = this;
		sfxPerFrameCounter = 0;

		// The source already on this object is the fallback for any call whose source is null.
		// Music and each UI category get added sources of their own, so fading the music volume
		// leaves effect one-shots untouched.
		audioSource = gameObject.GetComponent<AudioSource> ();
		musicAudioSource = gameObject.AddComponent<AudioSource> ();

		uiButtonAudioSource = gameObject.AddComponent<AudioSource>();
		uiPopupAudioSource = gameObject.AddComponent<AudioSource>();
		uiMessageAudioSource = gameObject.AddComponent<AudioSource>();
		uiTutorialAudioSource = gameObject.AddComponent<AudioSource>();
	}

	public void PlayShootSFX(AudioSource audioSource, bool isMinion)
	{
		if (audioSource == null)
		{
			return;
		}
	}

	public void Update()
	{
		// Resetting each frame means the cap in PlaySFX counts the calls made between two runs of
		// this Update.
		if (sfxPerFrameCounter > 0)
		{
			sfxPerFrameCounter = 0;
		}
	}

	public void PlaySFX(AudioSource audioSource, string sfxId)
	{
		if (Context.Me.FXManager.IsSFXOn == false)
		{
			return;
		}

		// The count rises before the cap check and before the id is resolved, so dropped or
		// unmatched calls still use up the budget. With a cap of 3, the fourth call in a frame is
		// skipped.
		sfxPerFrameCounter++;

		if (sfxPerFrameCounter > DebugEngine.Instance.numSFXPerFrame)
		{
			return;
		}

		AudioClip[] clips = null;

		switch (sfxId)
		{
		case "SpawnedBuilding":
			clips = spawnedBuilding;
			break;
		case "SpawnedVillager":
			clips = spawnedVillager;
			break;
		case "SpawnedWarrior":
			clips = spawnedWarrior;
			break;
		case "SpawnedWarriorFemale":
			clips = spawnedWarriorFemale;
			break;
		case "SpawnedEnemy":
			clips = spawnedEnemy;
			break;
		case "HitWarriorFemale":
			clips = hitWarriorFemale;
			break;
		case "DeathScream":
			clips = deathScreams;
			break;
		case "DeathScreamWoman":
			clips = deathScreamsWoman;
			break;
		case "VillagerWood":
			clips = villagerWood;
			break;
		case "VillagerStone":
			clips = villagerStone;
			break;
		case "VillagerRake":
			clips = villagerRake;
			break;
		case "VillagerDrop":
			clips = villagerDropItem;
			break;
		case "WarriorAbility":
			clips = warriorAbility;
			break;
		case "FelineGrowl":
			clips = felineGrowl;
			break;
		case "SFX|WhooshAir":
			clips = whooshAir;
			break;
		case "SFX|WagonWheel":
			clips = wagonWheel;
			break;
		case "SFX|Helicopter":
			clips = helicopter;
			break;
		case "SFX|Cannon":
			clips = cannon;
			break;
		case "SFX|Gun":
			clips = gun;
			break;
		case "ArcherArrowShot":
			clips = archerArrow;
			break;
		case "EmptySite":
			clips = emptySiteTapSounds;
			break;
		case "GroundTap":
			clips = groundTapSounds;
			break;
		case "MeleeSword":
			clips = meleeSwordSounds;
			break;
		case "MeleeSwordWhoosh":
			clips = meleeSwordWhooshSounds;
			break;
		case "Thud":
			clips = thuds;
			break;
		// UI ids ignore the caller's source and play on the matching dedicated source.
		case "UIButtonClick":
			clips = uiButtonClick;
			audioSource = uiButtonAudioSource;
			break;
		case "UIPopup":
			clips = uiPopup;
			audioSource = uiPopupAudioSource;
			break;
		case "UIMessagePopup":
			clips = uiMessagePopup;
			audioSource = uiMessageAudioSource;
			break;
		case "UITutorialText":
			clips = uiTutorialText;
			audioSource = uiTutorialAudioSource;
			break;
		case "RockExplosion":
			clips = rockExplosions;
			break;
		case "SFX|FootStep":
			clips = footSteps;
			break;
		}

		// An id with no matching case leaves clips null, so the call returns below after this
		// fallback.
		if (audioSource == null)
		{
			audioSource = this.audioSource;

			if (audioSource == null)
			{
				return;
			}
		}

		if (clips == null || clips.Length == 0)
		{
			return;
		}

		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1.
		audioSource.PlayOneShot (clips[Random.Range(0, clips.Length)]);
	}

	public void PlayMusic(bool play)
	{
		// With music turned off, only start requests are ignored; a stop request still fades out.
		if (Context.Me.FXManager.IsMusicOn == false)
		{
			if (play == true)
			{
				return;
			}
		}

		if (musicAudioSource != null)
		{
			// Completing earlier tweens first makes a half-finished fade jump to its end volume
			// before the new fade begins.
			musicAudioSource.DOKill (true);
		
			if (play && !isMusicPlaying)
			{
				// Always starts the menu clip from the top at volume 0, then fades it to full
				// volume over two seconds.
				musicAudioSource.clip = menuMusic;
				musicAudioSource.Play ();
				musicAudioSource.volume = 0;
				musicAudioSource.DOFade (1f, 2f);
			}
			else if (!play && isMusicPlaying)
			{
				// Only the volume fades; the clip keeps playing silently until the next start
				// request restarts it.
				musicAudioSource.DOFade (0f, 2f);
			}

			isMusicPlaying = play;
		}
	}
}
