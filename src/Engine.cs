using UnityEngine;

/// <summary>
/// The start of the game: creates the Context once the scene is set up and drives it every frame.
/// </summary>
public class Engine : MonoBehaviour
{
	public static Engine Instance { get; private set; }

	public ManageriOS ManageriOS { get; private set; }

	public void Awake()
	{
		Instance = this;
		ManageriOS = new ManageriOS();
	}

	/// <summary>
	/// Start runs after every object of the scene is awake, so the managers find the scene's
	/// singletons when they initialize.
	/// </summary>
	public void Start()
	{
		new Context().Create(gameObject);
	}

	public void Update()
	{
		Context.Me.DoUpdate(Time.deltaTime);
	}

	public void LateUpdate()
	{
		Context.Me.DoLateUpdate(Time.deltaTime);
	}
}
