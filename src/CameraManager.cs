/*
 * Sets up the main camera at start-up in a perspective intro or main-menu pose, then switches it
 * between an orthographic top-down view and a perspective follow view as gameplay events arrive.
 * Initialize must run before any other member is used, because it finds the container, camera
 * object and camera that everything else relies on. The isTweening flag, set during the game-start
 * zoom, blocks per-frame following and touch panning. lastOrthoSize and lastOrthoCamPos are saved
 * on entering first person and read when returning to top down. Pan, PanAndZoom and Zoom move the
 * child camera object or change orthographic size, and every position they write passes through
 * GetClampedPosition.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;


/// <summary>
/// Camera Manager class. Takes care of moving and zooming the camera depending on current context
/// </summary>
public class CameraManager : ManagerBase {

	/// <summary>
	/// Child name that Initialize looks up under the camera container to get the camera object.
	/// </summary>
	private const string CAMERA_NAME = "Main Camera";

	private const float MAIN_MENU_PERSPECTIVE_FOV = 34.9f;
	private const float MAIN_MENU_ORTHOGRAPHIC_SIZE = 8.8f;

	/// <summary>
	/// Range that FollowTopDownModePlayer pulls the size back into whenever top-down following is
	/// on and fewer than two touches are present, so a pinch may reach 5–24 but settles into 8–21
	/// afterwards.
	/// </summary>
	private const float MIN_VALID_PLAYER_ORTHOGRAPHIC_SIZE = 8f;
	private const float MAX_VALID_PLAYER_ORTHOGRAPHIC_SIZE = 21f;
	private const float INTRO_ORTHOGRAPHIC_SIZE = 18f;
	/// <summary>
	/// Fallback size for ResetCameraToTopDownView when no size was saved, and the starting value in
	/// FollowTopDownModePlayer.
	/// </summary>
	private const float TOPDOWN_ORTHOGRAPHIC_SIZE = 21f;
	private const float FOLLOW_PLAYER_ORTHOGRAPHIC_SIZE = 8f;
	/// <summary>
	/// Bounds for both Zoom and the pinch zoom in PanAndZoom.
	/// </summary>
	private const float MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE = 5f;
	private const float MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE = 24f;
	/// <summary>
	/// A negative near plane lets the orthographic camera also draw objects lying behind its
	/// position.
	/// </summary>
	private const float ORTHO_NEAR_PLANE = -100f;
	private const float ORTHO_FAR_PLANE = 1000f;
	private const float PERSPECTIVE_NEAR_PLANE = 0.01f;
	private const float PERSPECTIVE_FAR_PLANE = 1000f;
	/// <summary>
	/// First-person far plane without advanced graphics; also reused as the upper y bound in
	/// GetClampedPosition.
	/// </summary>
	private const float PERSPECTIVE_FAR_PLANE_LOW_GRAPHICS = 100f;

	// Initial camera positional and rotation data
	private readonly Vector3 CAMERA_POSITION = new Vector3(20.7f, 22.46f, 20.45f);
	private readonly Vector3 CAMERA_ROTATION = new Vector3(40f, -135, 0f);
	/// <summary>
	/// Main-menu pose, applied by ResetCameraToMainMenuView after the container is reset to
	/// identity, so these act as world values.
	/// </summary>
	private readonly Vector3 CAMERA_POSITION_MAIN_MENU = new Vector3(0f, 5.3f, 9f);
	private readonly Vector3 CAMERA_ROTATION_MAIN_MENU = new Vector3(-6.298f, -180f, 0f);

	/// <summary>
	/// Parent of the camera object; the oscillation components sit on it and top-down following
	/// moves it, while panning moves the child camera object.
	/// </summary>
	private GameObject cameraContainer;
	private GameObject cameraGO;
	private Camera camera;
	/// <summary>
	/// Set from GameViewToggled; picks the follow routine in DoLateUpdate and blocks Pan and the
	/// pan parts of PanAndZoom.
	/// </summary>
	private bool isFirstPersonMode;
	/// <summary>
	/// True only while the game-start zoom tween runs; cleared in its OnComplete.
	/// </summary>
	private bool isTweening;
	/// <summary>
	/// -1 means no size was saved yet, so the top-down reset uses TOPDOWN_ORTHOGRAPHIC_SIZE
	/// instead.
	/// </summary>
	private float lastOrthoSize = -1f;
    /// <summary>
    /// Zero means no position was saved yet; see the branch in SetCameraTopDownPosition.
    /// </summary>
    private Vector3 lastOrthoCamPos = Vector3.zero;

	public GameObject CameraGO{
		get{return cameraGO;}
	}

	public CameraManager(){
	}

	public override void Initialize(){
		isTweening = false;
		cameraContainer = GameObject.Find("CameraContainer");
		cameraGO = Utils.FindGameObject(cameraContainer, CAMERA_NAME);
		camera = cameraGO.GetComponent<Camera>();
		// The intro view needs both DebugEngine flags to agree: play the intro and do not skip the
		// start menu; otherwise the plain main-menu view is used.
		if (DebugEngine.Instance.ShouldPlayAppIntro && !DebugEngine.Instance.skipStartMenu){
			ResetCameraToIntroView();
		} else {
			ResetCameraToMainMenuView();
		}
		// Set after the view reset, so DoLateUpdate starts on the top-down follow path.
		isFirstPersonMode = false;

		
		CheckImageEffects();



	}

	/// <summary>
	/// Disables the vignette and color-lookup effects when the camera object has them; absent
	/// components are ignored.
	/// </summary>
	private void CheckImageEffects() {
		VignetteAndChromaticAberration vignetteAndChromaticAberration = cameraGO.GetComponent<VignetteAndChromaticAberration>();
		if (vignetteAndChromaticAberration != null) {
			vignetteAndChromaticAberration.enabled = false;
		}

		ColorCorrectionLookup colorCorrectionLookup = cameraGO.GetComponent<ColorCorrectionLookup>();
		if (colorCorrectionLookup != null) {
			colorCorrectionLookup.enabled = false;
		}
	}

	/// <summary>
	/// Event receiver. The manager subscribes here to the events he's interested in
	/// </summary>
	public override void RegisterEvents(){
		ObserveEvent(EventId.GameViewToggled);
		ObserveEvent(EventId.GameStarted);	
		ObserveEvent(EventId.BuildingSpawned);	
		ObserveEvent(EventId.UIHeroHUDSelectButtonClicked);
		ObserveEvent(EventId.UIHUDMinimapDragged);
	}

	public override void OnEvent(EventId eventid, GameEvent args){
		switch(eventid){
			case EventId.GameStarted		:
				// Stops any tween on the container, such as the intro rotation, before the zoom
				// starts.
				cameraContainer.transform.DOKill();
				// Blocks following and touch input for the 4-second zoom from size 31 down to the
				// game mode's initial zoom.
				isTweening = true;
				camera.orthographicSize = 31f;
				camera.DOOrthoSize(Context.Me.GameplayManager.GameModeObject.GetCameraInitialZoom(), 4f)
				.SetEase(Ease.InOutCubic)
				.OnComplete(() => {
					isTweening = false;
				});
				break;
			case EventId.BuildingSpawned:
				break;
			case EventId.GameViewToggled	:
				// The flag is updated before the reset so the next DoLateUpdate follows the
				// matching view.
				isFirstPersonMode = (args.GameViewType == GameViewType.FirstPersonView);
				if(isFirstPersonMode) {
					ResetCameraToFirstPersonView();
				} else {
					ResetCameraToTopDownView();
				}
				// Depth of field can be on only in first person, and only if the graphics checks
				// in EnableDepthOfField pass.
				EnableDepthOfField(isFirstPersonMode);
				break;
			case EventId.UIHeroHUDSelectButtonClicked:
				Entity player = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
				// Re-places the camera only for a valid, selectable character and only in top-down
				// view.
				if (EntityUtils.IsValid(player) && EntityUtils.IsSelectable(player) && EntityUtils.IsCharacter(player) && Context.Me.GameplayManager.IsTopDownView()) {
					SetCameraTopDownPosition();
				}
				break;
			case EventId.UIHUDMinimapDragged:
				HandleMinimapDragged(args.Vector3Value);
				break;
		}
	}

	/// <summary>
	/// Starts from the main-menu pose, tilts the container 10° on x and eases it back over 2 s
	/// after a 0.5 s delay; the oscillation components stay off during the tween and are turned
	/// back on in OnComplete.
	/// </summary>
	private void ResetCameraToIntroView() {
		ResetCameraToMainMenuView();

		OscillatePosition oscillatePosition = cameraContainer.GetComponent<OscillatePosition>();
		if (oscillatePosition != null) {
			oscillatePosition.enabled = false;
		}

		OscillateRotation oscillateRotation = cameraContainer.GetComponent<OscillateRotation>();
		if (oscillateRotation != null) {
			oscillateRotation.enabled = false;
		}

		cameraContainer.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
		cameraContainer.transform.DORotate(Vector3.zero, 2f).SetEase(Ease.InOutSine).SetDelay(0.5f).OnComplete(() => {
			if (oscillatePosition != null) {
				oscillatePosition.enabled = true;
			}

			if (oscillateRotation != null) {
				oscillateRotation.enabled = true;
			}
		});
	}

	/// <summary>
	/// Passing false always turns depth of field off; passing true turns it on only with advanced
	/// graphics and showDepthOfField set. The component must exist on the camera object.
	/// </summary>
	private void EnableDepthOfField(bool enable) {
		var value = false;
		if (enable) {
			value = DebugEngine.Instance.HasAdvancedGraphics() && DebugEngine.Instance.showDepthOfField;
		}

		cameraGO.GetComponent<gbFactory.DepthOfField>().enabled = value;
	}

	/// <summary>
	/// Perspective pose with the oscillation components enabled; depth of field is requested,
	/// subject to the graphics checks.
	/// </summary>
	private void ResetCameraToMainMenuView() {
		camera.fieldOfView = MAIN_MENU_PERSPECTIVE_FOV;
		camera.orthographic = false;
		EnableDepthOfField(true);
		camera.nearClipPlane = 0.1f;
		camera.farClipPlane = PERSPECTIVE_FAR_PLANE;

		cameraContainer.transform.position = Vector3.zero;
		cameraContainer.transform.rotation = Quaternion.identity;
		cameraContainer.transform.localScale = Vector3.one;

		OscillatePosition oscillatePosition = cameraContainer.GetComponent<OscillatePosition>();
		if (oscillatePosition != null) {
			oscillatePosition.enabled = true;
		}

		OscillateRotation oscillateRotation = cameraContainer.GetComponent<OscillateRotation>();
		if (oscillateRotation != null) {
			oscillateRotation.enabled = true;
		}

		cameraGO.transform.position = CAMERA_POSITION_MAIN_MENU;
		cameraGO.transform.rotation = Quaternion.Euler(CAMERA_ROTATION_MAIN_MENU);
		cameraGO.transform.localScale = Vector3.one;

	}

	/// <summary>
	/// While the start zoom is tweening the size is left alone; otherwise the saved size is
	/// restored, or 21 if none was saved.
	/// </summary>
	private void ResetCameraToTopDownView(){		
		camera.orthographic = true;
        if (!isTweening)
        {
            camera.orthographicSize = (lastOrthoSize > 0) ? lastOrthoSize : TOPDOWN_ORTHOGRAPHIC_SIZE;
        }

        SetCameraTopDownPosition();
	}

	/// <summary>
	/// Minimap drag percentages are scaled by 180 and added to the game mode's initial ground
	/// point. For example, (0.5, 0, -0.25) gives a movement of (90, 0, -45), and the top-down
	/// offset is then added. This ignores the player and any saved position, and does nothing for
	/// static game modes.
	/// </summary>
	private void HandleMinimapDragged(Vector3 minimapPercentPos) {
		if(!Context.Me.GameplayManager.IsTopDownView()) {
			return;
		}

		Vector3 initialPosition = Context.Me.GameplayManager.GameModeObject.GetCameraInitialPosition();

		if(!Context.Me.GameplayManager.GameModeObject.IsCameraStatic()) {
			initialPosition.y = 0f;
			Vector3 movement = minimapPercentPos * 180f;
			initialPosition = initialPosition + movement;
			initialPosition.y = 0f;

			Vector3 position = CAMERA_POSITION;
			position = position + initialPosition;

			cameraGO.transform.position = GetClampedPosition(position);
		}
	}

	/// <summary>
	/// Rebuilds the top-down pose from the game mode. The container is reset to the origin so the
	/// child camera's world position is the final pose.
	/// </summary>
	private void SetCameraTopDownPosition() {
		if (!camera.orthographic) {
			camera.orthographic = true;
		}
		camera.nearClipPlane = ORTHO_NEAR_PLANE;
		camera.farClipPlane = ORTHO_FAR_PLANE;
		camera.clearFlags = CameraClearFlags.SolidColor; // prevents skybox from being drawn. otherwise seams appear in modern restored background

		cameraContainer.transform.position = Vector3.zero;
		cameraContainer.transform.rotation = Quaternion.identity;
		cameraContainer.transform.localScale = Vector3.one;

		Vector3 initialPosition = Context.Me.GameplayManager.GameModeObject.GetCameraInitialPosition();

		if(!Context.Me.GameplayManager.GameModeObject.IsCameraStatic()) {
			initialPosition.y = 0f;
			bool isFollowing = false;
			// When the game mode centres on the player and the main player is valid, the player's
			// ground position replaces the initial point.
			if (Context.Me.GameplayManager.GameModeObject.ShouldCenterCameraOnPlayer()) {
				var player = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
				if (EntityUtils.IsValid(player)) {
					initialPosition = player.Position;
					initialPosition.y = 0f;
					isFollowing = true;
				}
			}

            Vector3 position;
            // A zero saved position means the first-person view was never entered. In that case,
            // or when following the player, the fixed offset from the initial position is used
            // instead of the position saved before first person, which already holds that offset.
            if (isFollowing || lastOrthoCamPos == Vector3.zero)
            {
                // Fixed offset over the ground point; for example, ground (10, 0, 5) puts the
                // camera at (30.7, 22.46, 25.45).
                position = CAMERA_POSITION + initialPosition;
            }
			else
            {
                position = lastOrthoCamPos;
            }

			cameraGO.transform.position = GetClampedPosition(position);
		} else {
			// Static game modes use the initial position directly, without the offset.
			cameraGO.transform.position = GetClampedPosition(initialPosition);
		}

		// The rotation always comes from the game mode, even when a saved position is reused.
		cameraGO.transform.rotation = Quaternion.Euler(Context.Me.GameplayManager.GameModeObject.GetCameraInitialRotation());
		cameraGO.transform.localScale = Vector3.one;

		// The oscillation components enabled by the main-menu view are switched off for top-down
		// play.
		OscillatePosition oscillatePosition = cameraContainer.GetComponent<OscillatePosition>();
		if (oscillatePosition != null) {
			oscillatePosition.enabled = false;
		}

		OscillateRotation oscillateRotation = cameraContainer.GetComponent<OscillateRotation>();
		if (oscillateRotation != null) {
			oscillateRotation.enabled = false;
		}
	}

	/// <summary>
	/// Saves the top-down size and position before switching to perspective, so a later return to
	/// top down can restore them.
	/// </summary>
	private void ResetCameraToFirstPersonView(){
        lastOrthoSize = camera.orthographicSize;
        lastOrthoCamPos = cameraGO.transform.position;

		camera.orthographic = false;
		camera.fieldOfView = 60f;
		camera.nearClipPlane = PERSPECTIVE_NEAR_PLANE;
		// The far plane shrinks to 100 without advanced graphics.
		camera.farClipPlane = DebugEngine.Instance.HasAdvancedGraphics() ? PERSPECTIVE_FAR_PLANE : PERSPECTIVE_FAR_PLANE_LOW_GRAPHICS;
		// Skybox drawing returns here; SetCameraTopDownPosition sets solid color again.
		camera.clearFlags = CameraClearFlags.Skybox;	


		OscillatePosition oscillatePosition = cameraContainer.GetComponent<OscillatePosition>();
		if (oscillatePosition != null) {
			oscillatePosition.enabled = false;
		}
	}	

	/// <summary>
	/// The late update.
	/// </summary>
	/// <param name="dt">Dt.</param>
	public override void DoLateUpdate(float dt){	

		// Skip follow camera when special camera movements are happening
		if(isTweening){
			return;
		}

		// Camera follow
		if(isFirstPersonMode){
			// While isTweening is set, neither routine runs.
			FollowFirstPersonModePlayer(dt);
		} else {
			FollowTopDownModePlayer(dt);
		}
	}

	/*
	 * Follow main player with the camera container
	 */
	private void FollowTopDownModePlayer(float dt){
		// Moves the container, not the child camera, to the main player's position, so the camera
		// keeps its offset.
		if(DebugEngine.Instance.followPlayerTopDownView && Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player != null){

			// Adjust camera
			Vector3 cameraPos = Vector3.zero;
			float orhtographicSize = TOPDOWN_ORTHOGRAPHIC_SIZE;
			if(DebugEngine.Instance.followPlayerTopDownView && Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player != null){
				cameraPos = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player.Position;
				orhtographicSize = FOLLOW_PLAYER_ORTHOGRAPHIC_SIZE;
			}
			// During multi-touch the size is left to PanAndZoom.
			if (!Context.Me.PlayerContextManager.GetMainPlayer().InputManager.IsMoreThanOneTouchPresent()) {
				orhtographicSize = Mathf.Clamp(camera.orthographicSize, MIN_VALID_PLAYER_ORTHOGRAPHIC_SIZE, MAX_VALID_PLAYER_ORTHOGRAPHIC_SIZE);

				float vel = 0f;
				orhtographicSize = Mathf.SmoothDamp(camera.orthographicSize, orhtographicSize, ref vel, 0.1f);
				camera.orthographicSize = orhtographicSize;
			}
			
			Vector3 v3 = Vector3.zero;
			// Eases the container toward the player with a 0.1 s smoothing time.
			cameraPos = Vector3.SmoothDamp(cameraContainer.transform.position, cameraPos, ref v3, 0.1f);
			cameraContainer.transform.position = cameraPos;
		}
	}
	
	/*
	 * Follow selected unit
	 */
	private void FollowFirstPersonModePlayer(float dt){
		Transform target = null;
		Transform camTarget = null;
		if(Context.Me.SelectionManager.SelectedEntity != null){
			target = Context.Me.SelectionManager.SelectedEntity.transform;
			if(Context.Me.SelectionManager.SelectedEntityCamPosGO != null){
				camTarget = Context.Me.SelectionManager.SelectedEntityCamPosGO.transform;
			}
		}
		// The camera stays put unless both the selected entity and its camera-position object
		// exist.
		if(target!=null && camTarget!= null){
			float distance = DebugEngine.Instance.thirdPersonCamFollowDistance;
			float height = DebugEngine.Instance.thirdPersonCamHeight;

			// Places the camera behind and above the entity; with distance 5, height 2 and the
			// entity at the origin facing +z, the target is (0, 2, -5).
			Vector3 pos = target.position - distance * target.forward + Vector3.up * height;
			Vector3 v3 = Vector3.zero;
			pos= Vector3.SmoothDamp(camera.transform.position, pos, ref v3, 0.12f);

			Quaternion rot;
			Vector3 eu;
			eu = camTarget.eulerAngles;
			// Pitch comes from the camera-position object, yaw from the entity, and roll is zero.
			// The slerp fraction 5·deltaTime is capped at 1, about 0.083 per frame at 60 fps.
			rot = Quaternion.Euler(eu.x, target.eulerAngles.y, 0f);
			Quaternion q = Quaternion.Slerp(camera.transform.rotation, rot, Mathf.Clamp01(5f * Time.deltaTime));

			camera.transform.position = pos;
			camera.transform.rotation = q;
		}
	}

	/// <summary>
	/// Does nothing for static cameras, during the start tween, in first person or with top-down
	/// following on. A null old position makes the lifted expression null, so the move is zero.
	/// </summary>
	public void Pan(Vector2? oldTouchPosition, Vector2 newTouchPosition){
		if(Context.Me.GameplayManager.GameModeObject.IsCameraStatic()) {
			return;
		}

		if(isTweening){
			return;
		}

		if(isFirstPersonMode || DebugEngine.Instance.followPlayerTopDownView){
			return;
		}

		Vector3 position = cameraGO.transform.position;
		// The pixel delta times 2·size/pixelHeight converts screen pixels to world units; with
		// size 10 and height 1000, a 100 px drag moves 2 units, opposite to the finger.
		position += cameraGO.transform.TransformDirection((Vector3) (((oldTouchPosition - newTouchPosition)*camera.orthographicSize/(float)camera.pixelHeight*2f) ?? Vector2.zero));
		cameraGO.transform.position = GetClampedPosition(position);
	}

	/// <summary>
	/// Bounds are x and z in [-90, 160] and y in [-23, 100].
	/// </summary>
	private Vector3 GetClampedPosition(Vector3 pos){
		pos.x = Mathf.Clamp(pos.x, -90, 160);
		pos.y = Mathf.Clamp(pos.y, -23, PERSPECTIVE_FAR_PLANE_LOW_GRAPHICS);
		pos.z = Mathf.Clamp(pos.z, -90, 160);
		return pos;
	}

	public void PanAndZoom(Vector2? oldTouchPosition0, Vector2? oldTouchPosition1, Vector2 newTouchPosition0, Vector2 newTouchPosition1, float oldTouchDistance, float newTouchDistance, Vector2 oldTouchVector, Vector2 newTouchVector){
		if(Context.Me.GameplayManager.GameModeObject.IsCameraStatic()) {
			return;
		}
		
		if(isTweening){
			return;
		}

		if(!isFirstPersonMode && !DebugEngine.Instance.followPlayerTopDownView){
			// Pan
			Vector2 resolution = new Vector2(camera.pixelWidth,camera.pixelHeight);
			Vector3 position = cameraGO.transform.position;
			// The sum of the two touches minus the resolution is twice the midpoint's offset from
			// the screen centre; times size/height it becomes that offset in world units, so this
			// centres the old pinch midpoint. If either old touch is null, there is no move.
			position += cameraGO.transform.TransformDirection((Vector3) (((oldTouchPosition0 + oldTouchPosition1 - resolution) *camera.orthographicSize/resolution.y) ?? Vector2.zero));
			cameraGO.transform.position = GetClampedPosition(position);
		} 

		// Zoom
		if(!DebugEngine.Instance.IsRectSelectionOn) {
			// With the old/new distance ratio, spreading fingers from 100 to 200 px halves the
			// size, which zooms in. This step is skipped while rect selection is on.
			camera.orthographicSize *= oldTouchDistance/newTouchDistance;
			camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE, MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE);
		}

		if(!isFirstPersonMode && !DebugEngine.Instance.followPlayerTopDownView){
			// Post-Pan após o pinch zoom / Post-pan after pinch zoom
			Vector3 position = cameraGO.transform.position;
			// Shifts back by the new midpoint's offset at the new size, so the world point under
			// the fingers stays under them.
			position -= cameraGO.transform.TransformDirection((Vector3) ((newTouchPosition0 + newTouchPosition1 - new Vector2(camera.pixelWidth, camera.pixelHeight)) *camera.orthographicSize/ (float) camera.pixelHeight));
			cameraGO.transform.position = GetClampedPosition(position);
		}
	}

	/// <summary>
	/// A positive amount widens the view; for example, 22 + 5 is clamped to 24.
	/// </summary>
	public void Zoom(float amount){
		if(Context.Me.GameplayManager.GameModeObject.IsCameraStatic()) {
			return;
		}

		camera.orthographicSize += amount;
		camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE, MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE);
	}

}
