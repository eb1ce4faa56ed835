/*
 * Creates characters, buildings and items through EntityFactory, giving characters and buildings a
 * shared entity number and registering them in EntityFactory.EntityDictionary under it. The local
 * spawn methods check the team, take a number, send a network event with that number and then call
 * the matching Client method. Client methods take the entity number as an argument, so an entity
 * can be rebuilt from event data with the same number. Pet links whose owner number is not
 * registered yet wait in spawnInfoList, which DoUpdate retries every half second. Buildings rise
 * and sink through a DOTween sequence, while characters and items get their cleaned-up flag from a
 * TimerManager timer.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// Handles entity spawning and setting entity properties using a unique number that gets sent out through the network.
// Always provide a local or global team ID when spawning, make sure to use a team ID that belongs to the player.
// Never use a team ID that is the enemy of the player for multiplayer spawning, the SpawnCharacter or SpawnBuilding methods only spawn objects that are on your side.

public class SpawnManager : ManagerBase
{
	//----------------------------------------------------------------------------------------------------
	#region Variables

	private const float Y_OFFSET_BUILDING = 7.0f;
	/// <summary>
	/// Client-made numbers are offset by this amount so they stay apart from the host's, which
	/// count up from 0; the two ranges meet only once the host passes 100000 numbers.
	/// </summary>
	private const int CLIENT_BUILDING_START_NUM = 100000;

	/// <summary>
	/// Countdown to the next retry pass over spawnInfoList. It only ticks while the list has
	/// entries and starts at 0, so the first entry ever queued is retried on the very next update.
	/// </summary>
	private float spawnInfoProcessTimer;

	#endregion	// Variables
	//----------------------------------------------------------------------------------------------------
	#region ManagerBase Implementation

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		ObserveEvent(EventId.EntityAboutToDeactivate);
	}

	public override void Destroy()
	{
		// Clears the entity-number table and any pending pet links so a later session starts
		// without stale entries. GlobalEntityNumber is static and is not reset here.
		EntityFactory.EntityDictionary.Clear();
		spawnInfoList.Clear();

		spawnInfoProcessTimer = 0;

		base.Destroy();
	}

	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);

		if (spawnInfoList.Count > 0)
		{
			// With a dt of 0.02 s the list is retried about every 25 frames. Entries whose owner
			// has been found are removed inside ProcessSpawnInfoList.
			spawnInfoProcessTimer -= dt;
			if (spawnInfoProcessTimer <= 0)
			{
				spawnInfoProcessTimer = 0.5f;
				ProcessSpawnInfoList();
			}
		}
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.EntityAboutToDeactivate:
			{
				break;
			}

			default:
			{
				break;
			}
		}
	}

	public void SpawnRequestedByClient(string uid, Vector3 pos, TeamID teamId, int spawnType, object cookie = null)
	{
		// Only a connected client that is not the master sends the request. Offline or on the
		// master, this call does nothing.
		if (!PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient)
		{
			// The enum needs to be sent as an int when sent in a multiplayer event
			MultiplayerEventManager.SendNetworkEvent(NetworkEvents.SpawnEntityRequestedByClient, new object[] { (int)teamId, uid, pos, spawnType, cookie }, true);
		}
	}

	public Entity SpawnCharacter(string uid, Vector3 pos, TeamID teamId)
	{
		return SpawnCharacter(uid, pos, teamId, -1, null);
	}

	public Entity SpawnCharacter(string uid, Vector3 pos, TeamID teamId, int spawnType, object cookie)
	{
		// Returns null without spawning for a team that is neither offline play nor the local
		// player's, so a peer only creates characters for its own side.
		if (!MultiplayerManager.Instance.IsOfflineOrLocalTeam(teamId))
		{
			return null;
		}

		int entityNumber = IncrementEntityNumber();
		// The event carries the same number the local spawn below uses, so every receiver can key
		// the entity identically.
		MultiplayerEventManager.SendNetworkEvent(NetworkEvents.SpawnCharacterEntity, new object[] { (int)teamId, uid, pos, entityNumber, spawnType, cookie }, true);

		Entity entity = ClientSpawnCharacter(uid, pos, teamId, entityNumber, spawnType, cookie);

		return entity;
	}

	/// <summary>
	/// Builds the character for a given number, registers it and plays the spawn effect. For a team
	/// that is not offline-or-local it also applies the spawn type, a step the SpawnCharacter path
	/// never reaches.
	/// </summary>
	public Entity ClientSpawnCharacter(string uid, Vector3 pos, TeamID teamId, int entityNumber, int spawnType, object cookie)
	{
		Entity entity = EntityFactory.CreateEntity(uid,
			EntityType.Character,
			teamId,
			pos,
			Quaternion.identity,
			entityNumber: entityNumber);

		// Dictionary.Add throws if the number is already registered, so each entity number can be
		// spawned only once until Destroy clears the table.
		EntityFactory.EntityDictionary.Add(entityNumber, entity);

		string vfxName = "vfxEntitySpawn";
		if (teamId == TeamID.Enemy)
		{
			vfxName = "vfxEntitySpawnRed";
		}

		Utils.PlayVFX(vfxName, entity.Position, Quaternion.identity);

		if (!MultiplayerManager.Instance.IsOfflineOrLocalTeam(teamId))
		{
			HandleSpawnType(entity, spawnType, cookie);
		}

		return entity;
	}

	/// <summary>
	/// A spawnType of -1 means no extra handling; any other value is read as a NetworkInfoType.
	/// isRetry stops an entry that was already queued from being queued a second time.
	/// </summary>
	private void HandleSpawnType(Entity entity, int spawnType, object cookie, bool isRetry = false)
	{
		if (spawnType == -1)
		{
			return;
		}

		NetworkInfoType spawnTypeEnum = (NetworkInfoType)spawnType;
		switch (spawnTypeEnum)
		{
			case NetworkInfoType.SpawnPlayer:
			{
				// The team's current player, if any, is deactivated before the new entity replaces
				// it, so a team keeps a single player entity.
				Entity oldPlayerEntity = Context.Me.PlayerContextManager.GetPlayer(entity.TeamId).PlayerManager.Player;
				if (oldPlayerEntity != null)
				{
					oldPlayerEntity.Deactivate(true);
				}

				Context.Me.PlayerContextManager.GetPlayer(entity.TeamId).PlayerManager.SetPlayer(entity);
				break;
			}

			case NetworkInfoType.SpawnPet:
			{
				if (cookie != null)
				{
					// The cookie must be the owner's entity number as a boxed int; a cookie of any
					// other type makes this cast throw.
					int petOwnerEntityNumber = (int)cookie;
					Debug.LogErrorFormat("SPAWN PET: Pet owner entity number: {0}, pet entity number: {1}", petOwnerEntityNumber, entity.EntityNumber);

					if (EntityFactory.EntityDictionary.ContainsKey(petOwnerEntityNumber))
					{
						Entity petOwner = EntityFactory.EntityDictionary[petOwnerEntityNumber];
						if (petOwner != null)
						{
							PetOwnerComponent petOwnerComponent = petOwner.Get<PetOwnerComponent>(ComponentType.PetOwnerComponent);
							if (petOwnerComponent != null)
							{
								petOwnerComponent.SetPetEntity(entity);
							}
						}
					}
					else
					{
						// The owner is not registered yet. The first attempt queues the link, and
						// retries leave the existing entry in place.
						if (!isRetry)
						{
							AddSpawnInfoItem(entity, spawnType, cookie);
						}
					}
				}

				break;
			}
		}
	}

	private void AddSpawnInfoItem(Entity entity, int spawnType, object cookie)
	{
		SpawnInfoObject info;
		info = new SpawnInfoObject();
		info.Entity = entity;
		info.SpawnTypeNum = spawnType;
		info.Cookie = cookie;
		spawnInfoList.Add(info);
	}

	private void ProcessSpawnInfoList()
	{
		// An entry is handled again on every pass until its owner is found.
		for (int i = 0; i < spawnInfoList.Count; i++)
		{
			SpawnInfoObject info = spawnInfoList[i];
			HandleSpawnType(info.Entity, info.SpawnTypeNum, info.Cookie, true);
		}
		// An entry is dropped once its owner number is registered, which is also when the pass
		// above linked it. The int cast holds because only entries with non-null cookies are ever
		// queued.
		spawnInfoList.RemoveAll(info => EntityFactory.EntityDictionary.ContainsKey((int)info.Cookie));
	}

	/// <summary>
	/// One pending pet link: the pet entity, its spawn type and the owner's number as the cookie.
	/// </summary>
	private struct SpawnInfoObject
	{
		public Entity Entity;
		public int SpawnTypeNum;
		public object Cookie;
	}

	#endregion	// ManagerBase Implementation
	//----------------------------------------------------------------------------------------------------
	#region Entity Spawning

	//----------------------------------------------------------------------------------------------------

	private static int GlobalEntityNumber = 0;
	/// <summary>
	/// The initial capacity of 20 only presizes the list; it does not limit how many links can
	/// wait.
	/// </summary>
	private List<SpawnInfoObject> spawnInfoList = new List<SpawnInfoObject>(20);

	/// <summary>
	/// Host or offline returns the counter and then increments it, giving 0, 1, 2. A client
	/// increments first and adds CLIENT_BUILDING_START_NUM, giving 100001, 100002. The counter is
	/// static, so every instance shares it and it keeps counting across Destroy.
	/// </summary>
	private int IncrementEntityNumber()
	{
		int entityNumber = -1;

		if (MultiplayerManager.Instance.IsOfflineOrMultiplayerHost())
		{
			entityNumber = GlobalEntityNumber++;
		}
		else
		{
			entityNumber = ++GlobalEntityNumber + CLIENT_BUILDING_START_NUM;
		}

		return entityNumber;
	}

	//----------------------------------------------------------------------------------------------------

	public Entity SpawnCollectibleItem(string itemId, Vector3 pos, TeamID teamId)
	{
		// Every collectible uses the itemContainer uid, with itemId passed on to the factory.
		// Items get no entity number, network event or dictionary entry.
		Entity item = SpawnItem("itemContainer", pos, teamId, itemId);

		return item;
	}

	//----------------------------------------------------------------------------------------------------

	public Entity SpawnItem(string uid, Vector3 pos, TeamID teamId)
	{
		return SpawnItem(uid, pos, teamId, null);
	}

	public Entity SpawnItem(string uid, Vector3 pos, TeamID teamId, string itemId = null)
	{
		var item = EntityFactory.CreateEntity(uid,
			EntityType.Item,
			teamId,
			pos,
			Quaternion.identity,
			itemId);

		return item;
	}


	//----------------------------------------------------------------------------------------------------

	public Entity SpawnBuilding(string uid, Vector3 pos, TeamID teamId)
	{
		return SpawnBuilding(uid, pos, 0, false, teamId);
	}

	public Entity SpawnBuilding(string uid, Vector3 pos, float spawnDelay, bool isBuildingSite, TeamID teamId)
	{
		if (!MultiplayerManager.Instance.IsOfflineOrLocalTeam(teamId))
		{
			return null;
		}

		int entityNumber = IncrementEntityNumber();

		// Building sites are created only on this peer, but they still take a number from the
		// counter.
		if (!isBuildingSite)
		{
			MultiplayerEventManager.SendNetworkEvent(NetworkEvents.SpawnBuildingEntity, new object[] { (int)teamId, uid, pos, entityNumber, spawnDelay, isBuildingSite }, true);
		}

		Entity entity = ClientSpawnBuilding(uid, pos, spawnDelay, isBuildingSite, teamId, entityNumber);

		return entity;
	}

	public Entity ClientSpawnBuilding(string uid, Vector3 pos, float spawnDelay, bool isBuildingSite, TeamID teamId, int entityNumber)
	{
		var entity = EntityFactory.CreateEntity(uid,
			EntityType.Building,
			teamId,
			pos,
			Quaternion.identity,
			entityNumber: entityNumber);

		EntityFactory.EntityDictionary.Add(entityNumber, entity);
		// The building starts 7 units below pos and rises to pos.y after spawnDelay. With pos.y at
		// 0 it moves from -7 to 0 over one second.
		AnimateBuilding(entity, pos, pos.y - Y_OFFSET_BUILDING, pos.y, spawnDelay, isBuildingSite);

		if (!isBuildingSite)
		{
			Utils.PlayVFX("vfxBuildingSpawn", entity.Position, Quaternion.identity);
		}

		Context.Me.EventManager.SendEvent(EventId.BuildingSpawned, entity);

		return entity;
	}

	private void AnimateBuilding(	Entity entity,
									Vector3 pos,
									float initialY,
									float finalY,
									float spawnDelay,
									bool isBuildingSite,
									bool activate = true)
	{
		// Kill(true) completes the running sequence before replacing it, so an interrupted rise or
		// sink jumps to its end and runs its callbacks first.
		if (entity.Sequence != null)
		{
			entity.Sequence.Kill(true);
		}

		Sequence spawnSequence;
		entity.Sequence = spawnSequence = DOTween.Sequence();

		float animDuration = 1.0f;

		// activate false is the despawn path: the object is not re-enabled, and the cleaned-up
		// flag is set only when the sink tween finishes.
		if (activate)
		{
			spawnSequence.AppendCallback(() =>
			{
				entity.GO.SetActive(true);
			});
		}

		spawnSequence.AppendCallback(() =>
		{
			// The object snaps to the start height before the delay, so it waits out spawnDelay
			// out of sight below its final spot.
			entity.GO.transform.position = new Vector3(pos.x, initialY, pos.z);
		});

		spawnSequence.AppendInterval(spawnDelay);

		if (activate)
		{
			spawnSequence.Append(entity.GO.transform.DOMoveY(finalY, animDuration).SetEase(Ease.OutSine));
		}
		else
		{
			spawnSequence.Append(entity.GO.transform.DOMoveY(finalY, animDuration).SetEase(Ease.OutSine).OnComplete(entity.SetCleanedUpFlag));
		}

		spawnSequence.Play();
	}

	private void PlayBuildingSpawnSound(Entity entity)
	{
		if (entity != null)
		{
			Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity, "SpawnedBuilding");
		}
	}

	/// <summary>
	/// Returns true when this manager takes over the removal. Buildings sink 7 units and are then
	/// flagged; characters and items are flagged after entity.CleanupTime through a timer. A null
	/// entity or any other kind returns false and is left to the caller.
	/// </summary>
	public bool TryHandleEntityDeactivation(Entity entity)
	{
		bool handled = false;

		if (entity == null)
		{
			return false;
		}

		Vector3 entityPosition = entity.Position;
		if (EntityUtils.IsBuilding(entity))
		{
			AnimateBuilding(entity, entityPosition, entityPosition.y, entityPosition.y - Y_OFFSET_BUILDING, 0, true, false);
			handled = true;
		}
		else if (EntityUtils.IsCharacter(entity))
		{
			Context.Me.TimerManager.RegisterTimer(entity.CleanupTime, CleanUpEntity, entity);
			handled = true;
		}
		else if (EntityUtils.IsItem(entity))
		{
			Context.Me.TimerManager.RegisterTimer(entity.CleanupTime, CleanUpEntity, entity);
			handled = true;
		}

		return handled;
	}

	private void CleanUpEntity(object entityCookie)
	{
		Entity entity = null;
		// The timer hands back an object cookie, and anything that is not an Entity is ignored.
		if (entityCookie is Entity)
		{
			entity = entityCookie as Entity;
		}

		if (entity == null)
		{
			return;
		}

		Utils.PlayVFX("vfxEntitySpawn", entity.Position, Quaternion.identity);

		entity.SetCleanedUpFlag();
	}

	#endregion	// Entity Spawning
	//----------------------------------------------------------------------------------------------------

}
