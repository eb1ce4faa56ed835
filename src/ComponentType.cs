/// <summary>
/// The slot a component or manager is added under; each value is named after its class.
/// </summary>
public enum ComponentType
{
	// Entity components
	AnimationComponent,
	BehaviourTreeComponent,
	BuildingBarracksComponent,
	BuildingComponent,
	BuildingResourceComponent,
	CapturableComponent,
	CharacterComponent,
	CharacterResourceComponent,
	EntityComponent,
	EntityDebugInfoComponent,
	HealthComponent,
	ItemComponent,
	LifeSpanComponent,
	MinimapComponent,
	MoveComponent,
	NetworkCharacterComponent,
	PetFollowerComponent,
	PetOwnerComponent,
	ProjectileMoveComponent,
	ResearchComponent,
	ScriptComponent,
	StanceComponent,
	TagComponent,
	TargetComponent,
	TeamComponent,
	TurretArcherComponent,
	TurretComponent,
	VFXComponent,
	ViewComponent,
	ViewLiteComponent,
	WeaponComponent,

	// Player context managers
	InputManager,
	PlayerManager,
	BuildingManager,
	ResourceManager,
	ItemCollectibleManager,
	PopulationManager,
	AIPlayerManager,

	// Global managers
	EventManager,
	CookieManager,
	AssetManager,
	TimerManager,
	TeamManager,
	FXManager,
}
