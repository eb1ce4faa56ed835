using UnityEngine;

/// <summary>
/// Turns the local player's mouse and keys into game events and orders: a tap selects a unit or
/// building of the player's, attacks another one, or sends the selection to the ground point; a
/// drag pans the camera or, with rectangle selection on, selects the units inside; the wheel
/// zooms; Escape opens the pause menu; the fire keys attack.
/// </summary>
public class InputManager : ManagerBase
{
	/// <summary>
	/// Screen pixels a press may move and still count as a tap.
	/// </summary>
	private const float TAP_MOVE_LIMIT = 10f;
	private const float RAY_LENGTH = 1000f;

	private Vector3 pressPosition;
	private Vector3 lastPosition;
	private bool isPressed;
	private bool isDragging;

	public TeamID TeamId { get; private set; }

	public void Setup(TeamID teamId, PlayerContext playerContext)
	{
		TeamId = teamId;
	}

	public bool IsMoreThanOneTouchPresent()
	{
		return Input.touchCount > 1;
	}

	public override void DoUpdate(float dt)
	{
		if (TeamId != Context.Me.PlayerContextManager.LocalPlayerTeamId || !Context.Me.GameplayManager.HasGameStarted())
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Context.Me.EventManager.SendEvent(EventId.UIPausePopupToggled);
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Context.Me.EventManager.SendEvent(EventId.ButtonUnityInputFire1Pressed);
		}
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			Context.Me.EventManager.SendEvent(EventId.ButtonUnityInputFire2Pressed);
		}

		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0)
		{
			Context.Me.CameraManager.Zoom(-scroll * DebugEngine.Instance.standaloneZoomAmountMouseWheel);
		}

		HandlePointer();
	}

	private void HandlePointer()
	{
		Vector3 position = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			isPressed = true;
			isDragging = false;
			pressPosition = position;
			lastPosition = position;
		}
		else if (isPressed && Input.GetMouseButton(0))
		{
			isDragging |= (position - pressPosition).magnitude > TAP_MOVE_LIMIT;
			if (isDragging)
			{
				if (DebugEngine.Instance.IsRectSelectionOn)
				{
					Context.Me.GameHUD.HandleDrag(pressPosition, position);
				}
				else
				{
					Context.Me.CameraManager.Pan(lastPosition, position);
				}
			}
			lastPosition = position;
		}

		if (isPressed && Input.GetMouseButtonUp(0))
		{
			isPressed = false;
			if (!isDragging)
			{
				Tap(position);
			}
			else if (DebugEngine.Instance.IsRectSelectionOn)
			{
				Context.Me.GameHUD.HandleRelease(pressPosition, position);
				Context.Me.EventManager.SendEvent(EventId.UISelectRectangleReleased);
			}
		}
	}

	private void Tap(Vector3 screenPosition)
	{
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out hit, RAY_LENGTH, LayerMask.GetMask("Clickable", "Ground")))
		{
			return;
		}

		EntityRef entityRef = hit.collider == null ? null : hit.collider.transform.root.GetComponent<EntityRef>();
		Entity entity = entityRef == null ? null : entityRef.Entity;
		if (EntityUtils.IsValid(entity))
		{
			TapEntity(entity);
			return;
		}

		Vector3 point = hit.point;
		point.y = 0;
		Context.Me.EventManager.SendEvent(EventId.GroundTapped, point);
		SelectionManager selection = Context.Me.SelectionManager;
		if (selection.IsSecondarySelectionOn)
		{
			selection.MoveSecondarySelections(point);
		}
		else if (EntityUtils.IsValid(selection.SelectedEntity))
		{
			EntityUtils.TrySetManualTargetIfValid(selection.SelectedEntity, null);
			EntityUtils.SetManualDestination(selection.SelectedEntity, point);
		}
	}

	/// <summary>
	/// The player's own entities are selected; anything else becomes the selection's target.
	/// </summary>
	private void TapEntity(Entity entity)
	{
		if (entity.TeamId == TeamId)
		{
			Context.Me.EventManager.SendEvent(EntityUtils.IsBuilding(entity) ? EventId.BuildingEntitySelected : EventId.EntitySelected, entity);
			return;
		}

		SelectionManager selection = Context.Me.SelectionManager;
		if (selection.IsSecondarySelectionOn)
		{
			selection.AssignTargetToSecondarySelections(entity);
		}
		else if (EntityUtils.IsValid(selection.SelectedEntity) && EntityUtils.TrySetManualTargetIfValid(selection.SelectedEntity, entity))
		{
			EntityUtils.SetDestination(selection.SelectedEntity, entity.Position);
		}
	}
}
