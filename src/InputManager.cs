using UnityEngine;

/// <summary>
/// Turns the local player's input into game events and orders.
/// </summary>
public class InputManager : ManagerBase
{
	private PlayerContext playerContext;

	public TeamID TeamId { get; private set; }

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
		this.playerContext = playerContext;
	}

	public bool IsMoreThanOneTouchPresent()
	{
		return Input.touchCount > 1;
	}
}
