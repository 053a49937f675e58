/*
 * Each frame, casts a ray from the mouse into the scene, works out which object is under the
 * cursor, and turns Unity's per-button input into static mouse-down, drag, click, mouse-up and
 * move events that carry that object and UI-hit flags. Two raycast routines fill one shared
 * RayHitMetadata: one for normal hovering, and one used while the static isDragging flag is set.
 * Click events are routed back into this class to detect double clicks by timing. Interaction is
 * switched off when the state manager enters first-person view and switched back on when it
 * leaves; in the 2D room edit state, Update does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DORRATEC
{
    /// <summary>
    /// A centralised manager for mouse events throughout DORRATEC
    /// 
    /// Registers MouseDownEvent, MouseUpEvent and Clicks with info about the targeted obj
    /// Raycasts target objects to attach additional info with event calls
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// Rebuilt each Update: the parent DrawingObject for a Product hit, the gizmo itself for a
        /// Gizmo hit, otherwise the world element (wall, floor, ceiling) or null.
        /// </summary>
        public GameObject hoveredObject;

        private Ray ray;
        public RaycastHit hitInfo;

        public float DoubleClickSensitivity;
        private float timeOfLastClick;
        /// <summary>
        /// Update's mouse-button loop uses this field as its counter.
        /// </summary>
        private int i;

        protected int mouseButtonNo = -1;
        /// <summary>
        /// Screen position at the last press; clicks and drags compare the current mouse position
        /// against it, and it is reset to Utils.VECTOR3_MAX after each release.
        /// </summary>
        protected Vector3 mouseDownPos = Utils.VECTOR3_MAX;

        /// <summary>
        /// Stays set from the press until the matching release, so drag and release events still
        /// report a press that started over UI.
        /// </summary>
        private bool mouseBeenPressedOnUI;
        private bool mouseUpOnUI;

        private CameraManager cameraManager;

        public Camera mainCamera;

        // actions for specific mouse behaviour and events
        public static Action<int, Vector2, GameObject, bool> MouseDownEvent;
        public static Action<int, GameObject, bool, bool> MouseUpEvent;

        public static Action<Vector2, GameObject, RayHitMetadata> MouseMoveEvent;
        public static Action<int, GameObject, bool> ClickEvent;

        public static Action<int, GameObject, bool> DoubleClickEvent;

        public static Action<int, Vector2, GameObject, RayHitMetadata, bool> DraggingEvent;

        private bool playerInteractionEnabled = true;
        public bool PlayerInteractionEnabled => playerInteractionEnabled;

        /// <summary>
        /// Starts at -1 so the very first click can never count as a double click.
        /// </summary>
        private int mouseButtonLastClicked = -1;
        public UIRoomEditor roomEditor;

        /// <summary>
        /// While true, Update uses the dragging raycast instead of the normal one.
        /// </summary>
        public static bool isDragging = false;

        /// <summary>
        /// Kept across frames; any field a raycast pass does not overwrite keeps its value from an
        /// earlier frame.
        /// </summary>
        protected RayHitMetadata rayHitMetadata = new RayHitMetadata();

        private void OnEnable()
        {
            cameraManager = GetComponent<CameraManager>();
            if (cameraManager == null)
            {
                cameraManager = FindObjectOfType<CameraManager>();
            }
            StateManager.Instance.OnStateEnterCallback += UseFirstPersonViewControls;
            StateManager.Instance.OnStateExitCallback += UseSceneViewControls;

            // Subscribing to its own static event means every ClickEvent raised, including by
            // RightClick, is also timed for double clicks.
            ClickEvent += CheckForDoubleClick;
        }

        private void OnDisable()
        {
            // With no StateManager instance, all unsubscribing is skipped, including the
            // ClickEvent handler.
            if (StateManager.Instance == null)
            {
                return;
            }
            StateManager.Instance.OnStateEnterCallback -= UseFirstPersonViewControls;
            StateManager.Instance.OnStateExitCallback -= UseSceneViewControls;

            ClickEvent -= CheckForDoubleClick;
        }

        /// <summary>
        /// Registers event calls when a mouse button is pressed, released and when clicks are detected.
        /// </summary>
        // Update is called once per frame
        protected void Update()
        {
            // In 2D room editing no raycast or input events run, so hoveredObject and the metadata
            // stay as they were in the last 3D frame.
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                return;
            }

            if (isDragging)
            {
                UpdateRayHitMetadataDragging();
            }
            else
            {
                UpdateRayHitMetadata();
            }

            // A null productHit fails both tag tests through the null-conditional and falls to the
            // world element.
            if (rayHitMetadata.productHit?.tag == "Product")
            {
                // If the Product has no DrawingObject parent, hoveredObject becomes null.
                hoveredObject = rayHitMetadata.productHit?.transform.GetComponentInParent<DrawingObject>()?.gameObject;
            }
            else if (rayHitMetadata.productHit?.tag == "Gizmo")
            {
                hoveredObject = rayHitMetadata.productHit;
            }
            else
            {
                hoveredObject = rayHitMetadata.worldElementHit;
            }

            // this must always occur constantly to be able to detect mouse behaviours in the scene
            if (MouseMoveEvent != null && playerInteractionEnabled)
            {
                // Raised every frame, even when nothing is hit, with a null object in that case.
                MouseMoveEvent((Vector2)Input.mousePosition, hoveredObject, rayHitMetadata);
            }

            // The break statements let at most one button's press or hold be handled per frame,
            // with lower indices first: holding left while pressing right reaches left's hold
            // branch at i = 0 and breaks, so that right press is not reported.
            for (i = 0; i < 3; i++) // Three mouse buttons, not two!
            {
                if (Input.GetMouseButtonDown(i))
                {
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        mouseBeenPressedOnUI = true;
                    }
                    mouseDownPos = Input.mousePosition;
                    mouseButtonNo = i;

                    if (MouseDownEvent != null && playerInteractionEnabled)
                    {
                        MouseDownEvent(i, mouseDownPos, hoveredObject, mouseBeenPressedOnUI);
                    }
                    break;
                }
                else if (Input.GetMouseButton(i)) {

                    // Dragging is raised on every held frame once the mouse has moved off the
                    // press position, not just once.
                    if (Input.mousePosition != mouseDownPos && DraggingEvent != null && playerInteractionEnabled)
                    {
                        DraggingEvent(i, Input.mousePosition, hoveredObject, rayHitMetadata, mouseBeenPressedOnUI);
                    }
                    break;
                }
                else if (Input.GetMouseButtonUp(i))
                {

                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        mouseUpOnUI = true;
                    }
                    // A click needs the release at exactly the press position, so a one-pixel move
                    // turns it into a drag with no click; ClickEvent is raised before
                    // MouseUpEvent.
                    if (Input.mousePosition == mouseDownPos && ClickEvent != null && playerInteractionEnabled)
                    {
                        ClickEvent(i, hoveredObject, mouseBeenPressedOnUI);
                    }
                    if (MouseUpEvent != null && playerInteractionEnabled)
                    {
                        MouseUpEvent(i, hoveredObject, mouseBeenPressedOnUI, mouseUpOnUI);
                    }

                    // Clears the per-press state so the next press starts fresh.
                    mouseBeenPressedOnUI = false;
                    mouseUpOnUI = false;
                    mouseDownPos = Utils.VECTOR3_MAX;
                }

            }
        }

        /// <summary>
        /// The nearest hit within 100 units is taken from a single raycast, while RaycastAll checks
        /// the whole ray for a gizmo, which wins even behind other objects.
        /// </summary>
        public void UpdateRayHitMetadata()
        {
            // SEE_THROUGH is inverted into the mask, so both raycasts cover every layer except it.
            LayerMask mask = 1 << (int)Layer.SEE_THROUGH;

            ray = mainCamera.ScreenPointToRay(Input.mousePosition);

            // The return value is ignored; when nothing is hit, hitInfo.transform is null and the
            // else branch below clears the world fields.
            Physics.Raycast(ray, out hitInfo, 100f, ~mask);

            RaycastHit[] hitAll = Physics.RaycastAll(ray, 100f, ~mask);

            for (int i = 0; i < hitAll.Length; i++)
            {
                RaycastHit thisHit = hitAll[i];
                // The first gizmo found sets productHit to it and clears all world fields,
                // skipping the nearest-hit logic.
                if (thisHit.transform.tag == "Gizmo")
                {
                    rayHitMetadata.worldHitPosition = Vector3.zero;
                    rayHitMetadata.isWorldHit = false;
                    rayHitMetadata.worldTag = "UnTagged";
                    rayHitMetadata.worldElementHit = null;
                    rayHitMetadata.productHit = hitAll[i].transform?.gameObject;
                    return;
                }

            }

            // A nearest hit that is not a wall, floor or ceiling, such as a product, leaves the
            // world fields from the previous frame untouched.
            if (hitInfo.transform != null)
            {
                if (hitInfo.transform.CompareTag("Wall")
                        || hitInfo.transform.CompareTag("Floor")
                        || hitInfo.transform.CompareTag("Ceiling"))
                {
                    rayHitMetadata.worldHitPosition = hitInfo.point;
                    rayHitMetadata.worldElementHit = hitInfo.transform.gameObject;
                    rayHitMetadata.isWorldHit = true;
                    rayHitMetadata.worldTag = hitInfo.transform.gameObject.tag.ToString();
                    rayHitMetadata.worldHitInfo = hitInfo;
                }
            }
            else
            {
                rayHitMetadata.worldHitPosition = Vector3.zero;
                rayHitMetadata.isWorldHit = false;
                rayHitMetadata.worldTag = "UnTagged";
                rayHitMetadata.worldElementHit = null;
            }

            // should always default to the hoveredObject being hit, otherwise it can be null if theres no hitInfo
            rayHitMetadata.productHit = hitInfo.transform?.gameObject;


        }

        /// <summary>
        /// While dragging, the selected placeable product may land on another product, so every hit
        /// along the ray is scanned rather than just the nearest.
        /// </summary>
        public void UpdateRayHitMetadataDragging()
        {
            LayerMask mask = 1 << (int)Layer.SEE_THROUGH;

            ray = mainCamera.ScreenPointToRay(Input.mousePosition);

            RaycastHit[] hitAll = Physics.RaycastAll(ray, 100f, ~mask);

            // The selected drawing is read once per call and compared against each hit below.
            DrawingObject currentlySelectedDrawing = DrawingPlacer.Instance.GetSelectedDrawing();

            for (int i = 0; i < hitAll.Length; i++)
            {
                // The shared hitInfo field is overwritten for each hit, so after the loop it holds
                // the last hit examined, and the final productHit line reads it.
                hitInfo = hitAll[i];

                if (hitInfo.transform != null )
                {
                    // A product other than the selected drawing's own main product takes priority
                    // and ends the scan, and only when that product is placeable.
                    if (currentlySelectedDrawing != null && currentlySelectedDrawing.mainProduct.IsPlaceableObject && hitInfo.transform.CompareTag("Product") && currentlySelectedDrawing.mainProduct.gameObject != hitInfo.transform.gameObject)
                    {

                        rayHitMetadata.worldHitPosition = hitInfo.point;
                        rayHitMetadata.worldElementHit = hitInfo.transform.gameObject;
                        rayHitMetadata.isWorldHit = true;
                        rayHitMetadata.worldTag = hitInfo.transform.gameObject.tag.ToString();
                        rayHitMetadata.worldHitInfo = hitInfo;

                        rayHitMetadata.productHit = hitInfo.transform?.gameObject;

                        return;
                    }
                    else if(hitInfo.transform.CompareTag("Wall")
                        || hitInfo.transform.CompareTag("Floor"))
                    {
                        // Wall and floor hits do not return, so a later wall or floor hit in the
                        // array overwrites an earlier one.
                        rayHitMetadata.worldHitPosition = hitInfo.point;
                        rayHitMetadata.worldElementHit = hitInfo.transform.gameObject;
                        rayHitMetadata.isWorldHit = true;
                        rayHitMetadata.worldTag = hitInfo.transform.gameObject.tag.ToString();
                        rayHitMetadata.worldHitInfo = hitInfo;

                        rayHitMetadata.productHit = hitInfo.transform?.gameObject;
                    }
                    
                }
            }

            // set to none when the raycaster hits no tags we're looking for
            if (rayHitMetadata.worldTag == "Wall" || rayHitMetadata.worldTag == "Floor")
            {
                // When a wall or floor set worldTag, the world fields are kept as they are.
                return;
            }

            // Otherwise the world fields are cleared, and productHit falls back to whatever
            // hitInfo last held.
            rayHitMetadata.worldHitPosition = Vector3.zero;
            rayHitMetadata.isWorldHit = false;
            rayHitMetadata.worldTag = "UnTagged";
            rayHitMetadata.worldElementHit = null;

            rayHitMetadata.productHit = hitInfo.transform?.gameObject;
        }


        /// <summary>
        /// Subscribed to state exit, so leaving first-person view turns interaction back on.
        /// </summary>
        public void UseSceneViewControls(DORRATECState state)
        {
            if (state == DORRATECState.FirstPersonView)
            {
                playerInteractionEnabled = true;
            }
        }

        /// <summary>
        /// Subscribed to state entry, so entering first-person view turns off every mouse event
        /// this class gates.
        /// </summary>
        public void UseFirstPersonViewControls(DORRATECState state)
        {
            if (state == DORRATECState.FirstPersonView)
            {
                playerInteractionEnabled = false;
            }
        }

        /// <summary>
        /// Checks if a double click is triggered within the given time window on the same mouse button
        /// </summary>
        private void CheckForDoubleClick(int mouseButton, GameObject hoveredObject, bool isMouseOverUI)
        {
            // Uses unscaled time, so time scale has no effect. With sensitivity 0.3, clicks at
            // 10.0 and 10.2 give a gap of 0.2 and fire a double click; a third click at 10.4 fires
            // again, because the timestamp is updated on every click.
            if ((Time.unscaledTime - timeOfLastClick < DoubleClickSensitivity) && mouseButtonLastClicked == mouseButton)
            {
                if (DoubleClickEvent != null && playerInteractionEnabled)
                {
                    DoubleClickEvent(mouseButton, hoveredObject, isMouseOverUI);
                }
            }
            timeOfLastClick = Time.unscaledTime;
            mouseButtonLastClicked = mouseButton;
        }

        /// <summary>
        /// Raises ClickEvent for button 1 directly; it is not gated by playerInteractionEnabled,
        /// and the click is also timed for double clicks.
        /// </summary>
        public void RightClick()
        {
            ClickEvent(1, hoveredObject, mouseBeenPressedOnUI);
        }
    }
}
