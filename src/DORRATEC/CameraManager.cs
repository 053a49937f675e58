using UnityEngine;
using DG.Tweening;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.EventSystems;
using UnityEngine.XR.Interaction.Toolkit.UI;

namespace DORRATEC
{
	public class CameraManager : MonoBehaviour
	{
		// Camera Data

		// Factor the mouse drag controls adjust rotation
		public float rotFactor;

		// Factor the mouse drag and keyboard controls adjust pan
		public float panFactor;

		// Factor the mouse scroll wheel controls zoom
		public float zoomFactor;

		// Height of the anchor when in edit mode
		public float anchorHeight;

		// Rotation Factor when in First Person View
		public float fpvRotFactor;

		// Movement Factor when in First Person View
		public float fpvMoveFactor;

		// Camera Limits
		public float MinZoom;
		public float MaxZoom;
		public float MaxPan;

		// Controls
		public bool invertUpAndDownLook = false;
		public bool invertPanning = false;
		public bool invertRightLeftDrag = false;

		// Variables to store default editor camera data
		public Vector3 defaultRotation;
		public float defaultZoom;

		// Data to track current mouse down state and associated hit object
		protected GameObject objectOnMouseDown;
		protected bool looking = false;

		private Vector3 absMouseLook = new Vector3();

		public bool fpvMode = false;
		private bool isVrEnabled = false;
		private float mouseScrollZoom;
		private float mouseMidZoom;
		private Vector3 mouseMoveAccum;
		private float cameraModeTransitionDuration = 1f;
		public Transform CameraAnchorTransform => cameraAnchorTransform;

		// Store camera state when entering RoomEdit3D state
		private Vector3 lastSceneViewPosition;
		private Vector3 lastSceneViewRotation;
		private Vector3 lastSceneViewAnchorPosition;
		private Vector3 lastSceneViewAnchorRotation;
		// Store camera state when entering FirstPersonView state
		private Vector3 lastFPVPosition;
		private Vector3 lastFPVRotation;

		private Transform cameraMainTransform;
		private Transform cameraAnchorTransform;
		private bool cameraModeTransitionInProgress = false;

		private EventManager eventManager;
		private CapsuleCollider collider;

		[Header("VR")]
		public GameObject xrRig;
		public Transform vrCameraTransform;
		private Camera vrCamera;
		public GameObject vrEnabledPanel;
		public GameObject vrDisabledPanel;
		public GameObject vrDisableMenuCanvas;
		private LayerMask layerMask;
		public VRInputManager vrInputManager;
		public StandaloneInputModule standaloneInputModule;
		public XRUIInputModule xrInputModule;
		private bool isHeadsetConnected;

		public delegate void FirstPersonViewer();
		public event FirstPersonViewer OnEnterFirstPersonView;
		public event FirstPersonViewer OnExitFirstPersonView;

		private void Awake()
		{
			Physics.IgnoreLayerCollision(this.gameObject.layer, (int)Layer.CEILING, true);

			cameraMainTransform = Camera.main.transform;
			cameraAnchorTransform = cameraMainTransform.parent.transform;

			// Adjust the anchor and camera Z position to pan around the anchor distance away
			cameraMainTransform.localPosition = new Vector3(0, 0, cameraMainTransform.localPosition.z);
			cameraAnchorTransform.position = new Vector3(cameraAnchorTransform.position.x, anchorHeight, cameraAnchorTransform.position.z);
			cameraMainTransform.LookAt(cameraAnchorTransform);

			// Default scene view state
			lastSceneViewPosition = cameraMainTransform.localPosition;
			lastSceneViewRotation = cameraMainTransform.eulerAngles;
			lastSceneViewAnchorPosition = cameraAnchorTransform.position;
			lastSceneViewAnchorRotation = cameraAnchorTransform.eulerAngles;

			// Applied only after the anchor was placed at the Inspector value above, so that first
			// placement and all later panning can use different heights.
			anchorHeight = 0.9f;

			collider = cameraAnchorTransform.GetComponent<CapsuleCollider>();

			// Default FPV state
			lastFPVPosition = Vector3.up * collider.height * 0.5f;
			
			// The capsule only takes part in physics while walking in FPV; it is switched on when
			// that transition completes.
			collider.enabled = false;

			eventManager = GetComponent<EventManager>();
			if (eventManager == null) Debug.LogError("No Event Manager Found on Object!");
		}

		protected void Start()
		{
			isHeadsetConnected = vrInputManager.CheckHeadsetStatus();
			vrCamera = vrCameraTransform.GetComponent<Camera>();
			layerMask = vrCamera.cullingMask;

			// Seeds look angles from the anchor. eulerAngles.x here is in 0..360, so a downward
			// tilt shows as e.g. 350 until the first clamp.
			absMouseLook = new Vector3(cameraAnchorTransform.eulerAngles.x, cameraAnchorTransform.eulerAngles.y, 0);
			lastFPVRotation = Vector3.zero;
		}

		private void OnEnable()
		{
			EventManager.MouseDownEvent += MouseDownEventHandler;
			EventManager.DraggingEvent += DraggingEventHandler;
			EventManager.DoubleClickEvent += DoubleClickEventHandler;
			StateManager.Instance.OnStateEnterCallback += EnterFirstPersonView;
			StateManager.Instance.OnStateExitCallback += ExitFirstPersonView;
		}

		private void OnDisable()
		{
			EventManager.MouseDownEvent -= MouseDownEventHandler;
			EventManager.DraggingEvent -= DraggingEventHandler;
			EventManager.DoubleClickEvent -= DoubleClickEventHandler;

			// The StateManager singleton can already be gone during scene teardown.
			if (StateManager.Instance == null) return;

			StateManager.Instance.OnStateEnterCallback -= EnterFirstPersonView;
			StateManager.Instance.OnStateExitCallback -= ExitFirstPersonView;
		}

		protected void Update()
		{
			if (!fpvMode && !EventSystem.current.IsPointerOverGameObject()) // Ignore zoom requests if the cursor is over UI Elements.
			{
				// Zoom with mouse scroll wheel
				mouseScrollZoom = Input.mouseScrollDelta.y;
				if (mouseScrollZoom != 0)
					Zoom(mouseScrollZoom);
			}

			// Pressing ESC in FPV leaves first person view
			if (Input.GetKeyDown(KeyCode.Escape) && fpvMode)
			{
				// Forces the exit branch of ToggleVRMode, which only leaves FirstPersonView when
				// isVrEnabled is true, even for a desktop session without a headset.
				isVrEnabled = true;
				ToggleVRMode();
			}

			if (fpvMode && !cameraModeTransitionInProgress && !isHeadsetConnected)
			{
				float forwardMove = Input.GetAxis("Vertical") * fpvMoveFactor;
				float sideMove = Input.GetAxis("Horizontal") * fpvMoveFactor;

				Vector3 forward = Vector3.ProjectOnPlane(cameraMainTransform.forward, Vector3.up);
				Vector3 side = Vector3.ProjectOnPlane(cameraMainTransform.right, Vector3.up);

				// This will be applied in FixedUpdate
				mouseMoveAccum += (forward * forwardMove) + (side * sideMove);

				absMouseLook.y += Input.GetAxis("Mouse X") * fpvRotFactor;
				if (invertUpAndDownLook) absMouseLook.x += Input.GetAxis("Mouse Y") * fpvRotFactor;
				else absMouseLook.x -= Input.GetAxis("Mouse Y") * fpvRotFactor;

				// Clamp the x rotation
				absMouseLook.x = Mathf.Clamp(absMouseLook.x, -80.0f, 80.0f);

				cameraMainTransform.eulerAngles = absMouseLook;

				// Hide the cursor
				if (Cursor.visible == true) Cursor.visible = false;

				// Take screenshot
				if (Input.GetKeyDown(KeyCode.E))
				{
					MainScreenController.Instance.OnTakeScreenshotButtonPressed();
				}

			}

			// The cursor hidden in FPV is shown again here as soon as interaction is back on or a
			// headset is in use.
			if (eventManager.PlayerInteractionEnabled || isHeadsetConnected)
				if (Cursor.visible == false) Cursor.visible = true;

		}

		protected void MouseDownEventHandler(int mouseButton, Vector2 mouseScreenPos, GameObject objUnderMouse, bool isOnUI)
		{
			if (isOnUI) return;

			if (mouseButton == 0)
			{
				if (objUnderMouse)
				{
					if (objUnderMouse.CompareTag("Product") || objUnderMouse.CompareTag("Gizmo"))
					{
						return;
					}
				}
				looking = true;
			}
		}

		protected void DraggingEventHandler(int mouseButton, Vector2 mouseScreenPos, GameObject objUnderMouse, RayHitMetadata rayhitMetadata, bool mouseDownWasOnUI)
		{

			if (mouseDownWasOnUI) return;

			switch (mouseButton)
			{
				case 0:
					if (DrawingPlacer.draggingObject || DrawingPlacer.draggingGizmo)
						return;

					if (invertRightLeftDrag)
					{
						absMouseLook.y += Input.GetAxis("Mouse X") * rotFactor;
						if (invertUpAndDownLook) absMouseLook.x += Input.GetAxis("Mouse Y") * rotFactor;
						else absMouseLook.x -= Input.GetAxis("Mouse Y") * rotFactor;

						// Clamp the x rotation
						absMouseLook.x = Mathf.Clamp(absMouseLook.x, -70.0f, 70.0f);
						Rotate(absMouseLook);
					}
					else
					{
						float moveUp = Input.GetAxis("Mouse Y") * panFactor;
						float moveRight = Input.GetAxis("Mouse X") * panFactor;

						if (invertPanning) Move(-moveUp, -moveRight);
						else Move(moveUp, moveRight);
					}
					break;

				case 1:
					if (!fpvMode)
					{
						if (invertRightLeftDrag)
						{
							float moveUp = Input.GetAxis("Mouse Y") * panFactor;
							float moveRight = Input.GetAxis("Mouse X") * panFactor;

							if (invertPanning) Move(-moveUp, -moveRight);
							else Move(moveUp, moveRight);
						}
						else
						{
							absMouseLook.y += Input.GetAxis("Mouse X") * rotFactor;
							if (invertUpAndDownLook) absMouseLook.x += Input.GetAxis("Mouse Y") * rotFactor;
							else absMouseLook.x -= Input.GetAxis("Mouse Y") * rotFactor;

							// Clamp the x rotation
							absMouseLook.x = Mathf.Clamp(absMouseLook.x, -70.0f, 70.0f);
							Rotate(absMouseLook);
						}
					}
					break;

				case 2: // Zoom with Middle mouse drag
					if (!fpvMode)
					{
						mouseMidZoom = Input.GetAxis("Mouse Y");
						Zoom(-mouseMidZoom);
					}
					break;

				default:
					break;
			}
		}

		protected void FixedUpdate()
		{
			if (!fpvMode) return;

			// Apply movement in FPV mode in FixedUpdate
			cameraAnchorTransform.GetComponent<Rigidbody>().MovePosition(cameraAnchorTransform.position + mouseMoveAccum);
			// Cleared after each use so input is applied only once.
			mouseMoveAccum = Vector3.zero;

		}

		/// <summary>
		/// Zoom by <amount> within the zoom limits
		/// </summary>
		public void Zoom(float amount)
		{
			if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
			{
				// Prevent zooming beyond the limits
				if (cameraMainTransform.localPosition.z + amount * zoomFactor < MaxZoom && amount < 0)
					return;
				if (cameraMainTransform.localPosition.z + amount * zoomFactor > MinZoom && amount > 0)
					return;

				cameraMainTransform.localPosition = new Vector3(0, 0, cameraMainTransform.localPosition.z + amount * zoomFactor);
			}
		}

		protected void Move(float moveUp, float moveRight)
		{
			if (!fpvMode && StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
			{

				// Move the anchor object around the room, keeping it constant relative to the floor
				if (absMouseLook.x > 0)
				{
					cameraAnchorTransform.Translate(new Vector3(-moveRight, 0, -moveUp));
					cameraAnchorTransform.Translate(0, 0, -cameraAnchorTransform.position.y + anchorHeight);
				}
				else
				{
					cameraAnchorTransform.Translate(new Vector3(-moveRight, 0, moveUp));
					cameraAnchorTransform.Translate(0, 0, cameraAnchorTransform.position.y - anchorHeight);
				}

				// Hard Keep the anchor constant
				cameraAnchorTransform.position = new Vector3(cameraAnchorTransform.position.x, anchorHeight, cameraAnchorTransform.position.z);

				// Make sure that the anchor point doesn't wander too far
				Vector3 panTarget = new Vector3(0, anchorHeight, 0);
				float dist = Vector3.Distance(cameraAnchorTransform.position, panTarget);
				if (dist > MaxPan)
				{
					// Pulls the anchor back onto a circle of radius MaxPan around the room centre.
					// For example, at distance 12 with MaxPan 10 it moves 2 units toward the
					// centre.
					cameraAnchorTransform.position = Vector3.MoveTowards(cameraAnchorTransform.position, panTarget, (dist - MaxPan));
				}
			}
		}

		/// <summary>
		/// Pans up/down around the room
		/// </summary>
		public void MoveVertical(float vert)
		{
			if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
				Move(vert, 0);
		}

		/// <summary>
		/// Pans Left/Right around the room
		/// </summary>
		public void MoveHorizontal(float horz)
		{
			if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
				Move(0, horz);
		}

		/// <summary>
		/// Rotates the camera around the Y axis around the room
		/// </summary>
		public void RotateY(float y)
		{
			if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
			{
				Vector3 newCameraRot = new Vector3(cameraAnchorTransform.eulerAngles.x, cameraAnchorTransform.eulerAngles.y, 0);

				Rotate(newCameraRot + new Vector3(0, y, 0));
			}
		}

		/// <summary>
		/// Recenters the camera on the thumbnail camera position with the default zoom and rotation
		/// </summary>
		public void RecenterCamera()
		{
			Vector3 newPanPosition = new Vector3(RoomManager.Instance.thumbnailCamera.transform.position.x, cameraAnchorTransform.position.y, RoomManager.Instance.thumbnailCamera.transform.position.z);

			// Move the anchor to the position
			cameraAnchorTransform.DOMove(newPanPosition, cameraModeTransitionDuration).SetEase(Ease.OutCubic);

			// Move the camera in z axis to the specific zoom level
			cameraMainTransform.DOLocalMoveZ(defaultZoom, cameraModeTransitionDuration).SetEase(Ease.OutCubic);

			// Rotate the anchor to the default rotation
			cameraAnchorTransform.DORotate(defaultRotation, cameraModeTransitionDuration).SetEase(Ease.OutCubic);
		}

		protected void Rotate(Vector3 lookDirection)
		{
			if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
			{
				cameraAnchorTransform.eulerAngles = new Vector3(lookDirection.x, lookDirection.y, 0.0f);
				cameraMainTransform.LookAt(cameraAnchorTransform);
			}
		}

		public void ToggleVRMode() 
		{
			if (cameraModeTransitionInProgress) return;

			if (!isVrEnabled && !fpvMode)
			{
				StateManager.Instance.EnterStateTrigger(DORRATECState.FirstPersonView);
			}
			else if (isVrEnabled && StateManager.Instance.isCurrentState(DORRATECState.FirstPersonView))
			{
				StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
			}

			// Runs whether or not a state trigger fired above, so with isVrEnabled false fpvMode
			// is set even while already in FPV. The ESC path sets isVrEnabled first so that this
			// line clears fpvMode on the way out.
			fpvMode = !isVrEnabled;
		}

		private void CameraModeTransitionComplete()
		{
			cameraModeTransitionInProgress = false;
			isHeadsetConnected = vrInputManager.CheckHeadsetStatus();

			if (StateManager.Instance.isCurrentState(DORRATECState.FirstPersonView))
			{
				if (!isHeadsetConnected)
				{
					// Lock the cursor in the center of the screen
					Cursor.lockState = CursorLockMode.Locked;

					EventManager.ClickEvent?.Invoke(1, null, false);
					cameraMainTransform.eulerAngles = lastFPVRotation;
					// Keeps mouse look continuous with the restored rotation; otherwise the first
					// mouse move would snap back to the old accumulated angles.
					absMouseLook = lastFPVRotation;
					collider.enabled = true;
				}
				else
				{
					vrCameraTransform.GetComponent<AudioListener>().enabled = true;
					cameraMainTransform.gameObject.SetActive(false);
					vrCamera.cullingMask = layerMask;
					xrRig.SetActive(true);
					xrInputModule.enabled = true;
					standaloneInputModule.enabled = false;
					vrEnabledPanel.SetActive(true);
					vrDisabledPanel.SetActive(false);
				}

				isVrEnabled = true;
			}
			else
			{
				// Restores the orbit angles saved on entry, so edit-mode dragging resumes from the
				// view the user left.
				absMouseLook = new Vector3(lastSceneViewAnchorRotation.x, lastSceneViewAnchorRotation.y, 0);
				isVrEnabled = false;
				eventManager.UseSceneViewControls(DORRATECState.RoomEdit3D);
				xrRig.SetActive(false);
			}
		}

		/// <summary>
		/// Triggers the smooth transition to the map transitioning to FPV mode
		/// </summary>
		private void EnterFirstPersonView(DORRATECState state)
		{
			if (state != DORRATECState.FirstPersonView) return;

			isHeadsetConnected = vrInputManager.CheckHeadsetStatus();

			// Store current sceneView variables
			lastSceneViewPosition = cameraMainTransform.localPosition;
			lastSceneViewRotation = cameraMainTransform.eulerAngles;
			lastSceneViewAnchorPosition = cameraAnchorTransform.position;
			// absMouseLook is stored instead of the anchor's euler angles so the pitch keeps its
			// sign; eulerAngles reports 350 rather than -10, which would break the clamp and the
			// sign test in Move.
			lastSceneViewAnchorRotation = absMouseLook;

			cameraModeTransitionInProgress = true;

			Vector3 currentPos = cameraMainTransform.position;
			if (!isHeadsetConnected)
			{
				// The anchor jumps first and the camera is put back at its old world position
				// right after, so the tween below starts from where the user was looking and ends
				// at the anchor.
				cameraAnchorTransform.position = lastFPVPosition;
			}
			else
			{
				cameraAnchorTransform.position = Vector3.up * (collider.height * .5f);
			}

			cameraAnchorTransform.eulerAngles = Vector3.zero;
			// The anchor was just moved and zeroed, which would carry its child camera with it;
			// restoring the world pose here keeps the move smooth.
			cameraMainTransform.position = currentPos;
			cameraMainTransform.eulerAngles = lastSceneViewRotation;


			// The tween targets the anchor position captured now; anything moving the anchor
			// during the transition is not followed.
			cameraMainTransform.DOMove(cameraAnchorTransform.position, cameraModeTransitionDuration).SetEase(Ease.OutCubic);
			// The completion callback is attached to the rotation tween only, so both tweens must
			// keep the same duration or the mode flags flip before the move ends.
			cameraMainTransform.DORotate(lastFPVRotation, cameraModeTransitionDuration, RotateMode.Fast).SetEase(Ease.OutCubic)
												  .OnComplete(CameraModeTransitionComplete);
		}

		/// <summary>
		/// Triggers the smooth transition to the map transitioning out of FPV mode
		/// </summary>
		private void ExitFirstPersonView(DORRATECState state)
		{
			if (state != DORRATECState.FirstPersonView) return;

			bool headsetWasConnected = isHeadsetConnected;
			isHeadsetConnected = vrInputManager.CheckHeadsetStatus();

			lastFPVPosition = cameraAnchorTransform.position;
			lastFPVRotation = absMouseLook;

			Cursor.lockState = CursorLockMode.None;
			collider.enabled = false;

			cameraModeTransitionInProgress = true;

			if (isHeadsetConnected || headsetWasConnected)
			{
				eventManager.UseFirstPersonViewControls(DORRATECState.FirstPersonView);
				vrCameraTransform.GetComponent<AudioListener>().enabled = false;
				// With a headset the headset's view is what the user last saw, so it replaces the
				// mouse-look angles stored just above.
				lastFPVRotation = vrCameraTransform.transform.eulerAngles;
				vrCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
				standaloneInputModule.enabled = true;
				xrInputModule.enabled = false;
				// Subtracts the head's local offset while keeping its height, so the rig sits with
				// the head over the world origin the next time VR is entered.
				xrRig.transform.position = Vector3.up * vrCameraTransform.transform.localPosition.y - vrCameraTransform.transform.localPosition;
				vrDisableMenuCanvas.SetActive(false);
				vrEnabledPanel.SetActive(false);
				vrDisabledPanel.SetActive(true);
			}

			cameraAnchorTransform.position = lastSceneViewAnchorPosition;
			cameraAnchorTransform.eulerAngles = lastSceneViewAnchorRotation;
			// The anchor is already back at its scene pose, so the camera is placed in world space
			// at the last FPV spot and then tweened in local space back to the stored orbit
			// offset.
			cameraMainTransform.position = lastFPVPosition;
			cameraMainTransform.eulerAngles = lastFPVRotation;
			cameraMainTransform.gameObject.SetActive(true);

			cameraMainTransform.DOLocalMove(lastSceneViewPosition, cameraModeTransitionDuration).SetEase(Ease.OutCubic);
			cameraMainTransform.DORotate(lastSceneViewRotation, cameraModeTransitionDuration, RotateMode.Fast).SetEase(Ease.OutCubic)
												  .OnComplete(CameraModeTransitionComplete);

		}

		/// <summary>
		/// Respond to double click events
		/// </summary>
		private void DoubleClickEventHandler(int mouseID, GameObject clickedObject, bool clickedOnUI)
		{
			if (clickedOnUI) return;

			if (mouseID == 1)   // User Double clicked with Right Mouse Button
			{
				if (fpvMode) return;

				// Find where the cursor is on the floor
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				Plane plane = new Plane(Vector3.up, Vector3.zero);
				float enter = 0.0f;

				if (plane.Raycast(ray, out enter))
				{
					Vector3 newPos = ray.GetPoint(enter);
					float dist = Vector3.Distance(newPos, Vector3.zero);
					Debug.Log($"NewPos is {newPos}, {dist} away from the center");

					// Clip the position if needed
					if (dist > MaxPan)
					{
						newPos = Vector3.MoveTowards(newPos, Vector3.zero, (dist - MaxPan));
					}
					
					// Adjust the Y direction to the anchor specified value
					newPos = new Vector3(newPos.x, anchorHeight, newPos.z);

					// newPos is the position the camera anchor needs to move to re-center the angle around
					cameraAnchorTransform.DOMove(newPos, cameraModeTransitionDuration / 3f).SetEase(Ease.OutCubic);
				}
			}
		}
	}
}
