using UnityEngine;

/// <summary>
/// Spawns the entity's pet when it appears and links the two.
/// </summary>
public class PetOwnerComponent : EntityComponentBase
{
	private const float PET_SPAWN_DISTANCE = 2f;

	private string petId;

	public Entity PetEntity { get; private set; }

	public void SetPetId(string petId)
	{
		this.petId = petId;
	}

	public override void Initialize()
	{
		PetEntity = null;
	}

	public override void RegisterEvents()
	{
		ObserveEvent(EventId.EntityInitialized);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		if (eventId == EventId.EntityInitialized && IsSameEntity(args) && !string.IsNullOrEmpty(petId))
		{
			// Online, only the owner's side spawns the pet; the other side gets it as a network copy.
			Entity pet = Context.Me.SpawnManager.SpawnCharacter(petId, Utils.RandomizePosition(Entity.Position, PET_SPAWN_DISTANCE), Entity.TeamId, (int)NetworkInfoType.SpawnPet, Entity.EntityNumber);
			if (pet != null)
			{
				SetPetEntity(pet);
			}
		}
	}

	public void SetPetEntity(Entity pet)
	{
		PetEntity = pet;
		PetFollowerComponent follower = pet.Get<PetFollowerComponent>(ComponentType.PetFollowerComponent);
		if (follower != null)
		{
			follower.SetOwner(Entity);
		}
	}
}
