using UnityEngine;
using DORRATEC.UndoRedo;

namespace DORRATEC {
    /// <summary>
    /// Lets the user pick a drawing in the room and move it along the walls and the floor, turn it
    /// with the transform gizmo and change its mounting height. Each change goes into the undo
    /// history. Driven by EventManager's mouse events: a left press on a placed drawing and a drag
    /// moves it, a left click selects it, a drag of the gizmo's arrow turns the selected drawing, a
    /// drawing picked from the UI follows the pointer until a left click places it, and a right
    /// click cancels that.
    /// </summary>
    public class DrawingPlacer : MonoBehaviour {
        /// <summary>
        /// None: no new drawing is held. Wall: a new drawing follows the pointer over the room's
        /// walls and floor until it is placed.
        /// </summary>
        public enum PlacementMode {
            None,
            Wall
        }

        /// <summary>
        /// True from a left press on a placed drawing until the release, so the camera does not orbit.
        /// </summary>
        public static bool draggingObject = false;

        /// <summary>
        /// True from a left press on the gizmo until the release.
        /// </summary>
        public static bool draggingGizmo = false;

        /// <summary>
        /// True while a drawing follows the pointer, a new one or a placed one being dragged.
        /// </summary>
        public static bool movingObject = false;

        public UIDrawingFloatingOptions selectedDrawingOptionsUI;
        public PlacementMode placementMode = PlacementMode.None;

        private DrawingObject selectedDrawing;
        private DrawingObject heldDrawing;
        private DrawingObject pressedDrawing;
        private GameObject pressedGizmo;
        private bool selectWhenPlaced;
        private bool heldOverWorld;
        private Vector2 pressPosition;
        private Vector2 lastDragPosition;
        private Vector3 previousPosition;
        private Vector3 previousRotation;
        // The held drawing's colliders and their layers, which the drag's raycast is kept off until it is let go.
        private Collider[] heldColliders = new Collider[0];
        private int[] heldLayers = new int[0];

        private static DrawingPlacer instance;
        public static DrawingPlacer Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<DrawingPlacer>();
                }
                return instance;
            }
        }

        private void Awake() {
            instance = this;
        }

        private void OnEnable() {
            EventManager.MouseMoveEvent += OnMouseMove;
            EventManager.MouseDownEvent += OnMouseDown;
            EventManager.DraggingEvent += OnDragging;
            EventManager.MouseUpEvent += OnMouseUp;
        }

        private void OnDisable() {
            EventManager.MouseMoveEvent -= OnMouseMove;
            EventManager.MouseDownEvent -= OnMouseDown;
            EventManager.DraggingEvent -= OnDragging;
            EventManager.MouseUpEvent -= OnMouseUp;
            // The release of a press in progress will not be heard.
            draggingObject = false;
            draggingGizmo = false;
        }

        /// <summary>
        /// The drawing being moved while one is, else the selected drawing, else null.
        /// </summary>
        public DrawingObject GetSelectedDrawing() {
            return movingObject ? heldDrawing : selectedDrawing;
        }

        /// <summary>
        /// Holds a drawing that is not in the scene yet: it follows the pointer over the room until a
        /// left click places it (recorded as an add) or a right click destroys it.
        /// </summary>
        public void PickAndMoveNewDrawing(GameObject drawingObject, bool selectWhenPlaced) {
            CancelProductPlacement();
            placementMode = PlacementMode.Wall;
            this.selectWhenPlaced = selectWhenPlaced;
            StartMoving(drawingObject.GetComponent<DrawingObject>());
        }

        private void SelectDrawing(DrawingObject drawing) {
            DeselectDrawing();
            selectedDrawing = drawing;
            GlowController.Instance.EnableOutline(drawing.GetComponent<GlowObjectCmd>(), true);
            selectedDrawingOptionsUI.SetTargetDrawing(drawing);
            selectedDrawingOptionsUI.Show(true);
            TransformGizmo.Instance.Show(true);
            TransformGizmo.Instance.SetTargetObject(drawing.transform);
        }

        public void DeselectDrawing() {
            if (selectedDrawing == null) {
                return;
            }
            GlowController.Instance.EnableOutline(selectedDrawing.GetComponent<GlowObjectCmd>(), false);
            selectedDrawingOptionsUI.Show(false);
            TransformGizmo.Instance.Show(false);
            selectedDrawing = null;
        }

        /// <summary>
        /// Ends a move without placing: a new drawing is destroyed, a placed one goes back where it was.
        /// </summary>
        public void CancelProductPlacement() {
            if (!movingObject) {
                return;
            }
            if (placementMode == PlacementMode.Wall) {
                Destroy(heldDrawing.gameObject);
            }
            else {
                heldDrawing.transform.position = previousPosition;
                heldDrawing.transform.eulerAngles = previousRotation;
            }
            StopMoving();
        }

        /// <summary>
        /// Changes the selected drawing's mounting height as an undoable command.
        /// </summary>
        public void MoveSelectedDrawingByVerticalOffset(OffsetHeight offsetHeight) {
            DrawingObject drawing = GetSelectedDrawing();
            if (drawing == null || drawing.mainProduct == null) {
                return;
            }
            UndoRedoSystem.Instance.ExecuteChangeMountOffsetHeightCommand(drawing, offsetHeight, drawing.mainProduct.currentOffsetHeight);
        }

        /// <summary>
        /// Puts a mount-dependent drawing at the given height; a mount-independent one stays where it is.
        /// </summary>
        public void MoveDrawingByVerticalOffset(DrawingObject drawing, OffsetHeight offsetHeight) {
            if (drawing.mainProduct == null || drawing.mainProduct.IsMountIndependent) {
                return;
            }
            Vector3 position = drawing.transform.position;
            position.y = Utils.InchToMetre(offsetHeight.heightValue);
            drawing.transform.position = position;

            if (drawing == selectedDrawing) {
                TransformGizmo.Instance.uiMountingController.SetActiveMountButton(offsetHeight);
            }
        }

        private void StartMoving(DrawingObject drawing) {
            DeselectDrawing();
            heldDrawing = drawing;
            heldOverWorld = false;
            previousPosition = drawing.transform.position;
            previousRotation = drawing.transform.eulerAngles;
            heldColliders = drawing.GetComponentsInChildren<Collider>();
            heldLayers = new int[heldColliders.Length];
            for (int i = 0; i < heldColliders.Length; i++) {
                heldLayers[i] = heldColliders[i].gameObject.layer;
                heldColliders[i].gameObject.layer = (int)Layer.SEE_THROUGH;
            }
            movingObject = true;
            EventManager.isDragging = true;
        }

        private void StopMoving() {
            // Backwards, so an object with two colliders gets back the layer it had before the first.
            for (int i = heldColliders.Length - 1; i >= 0; i--) {
                if (heldColliders[i] != null) {
                    heldColliders[i].gameObject.layer = heldLayers[i];
                }
            }
            heldDrawing = null;
            placementMode = PlacementMode.None;
            movingObject = false;
            draggingObject = false;
            EventManager.isDragging = false;
        }

        private void OnMouseMove(Vector2 mouseScreenPos, GameObject objUnderMouse, RayHitMetadata rayHitMetadata) {
            if (movingObject && rayHitMetadata.isWorldHit) {
                SpecSceneManager.Instance.worldPlacementRulesEngine.PlaceDrawingInWorld(heldDrawing, rayHitMetadata.worldHitPosition, rayHitMetadata);
                heldOverWorld = true;
            }
        }

        private void OnMouseDown(int mouseButton, Vector2 mouseScreenPos, GameObject objUnderMouse, bool isOnUI) {
            if (mouseButton == 1) {
                CancelProductPlacement();
                return;
            }
            if (mouseButton != 0 || isOnUI) {
                return;
            }
            pressPosition = mouseScreenPos;
            lastDragPosition = mouseScreenPos;
            if (movingObject || objUnderMouse == null) {
                return;
            }

            if (objUnderMouse.CompareTag("Gizmo") && selectedDrawing != null) {
                draggingGizmo = true;
                pressedGizmo = objUnderMouse;
                pressedDrawing = selectedDrawing;
                previousRotation = selectedDrawing.transform.eulerAngles;
                return;
            }

            DrawingObject drawing = objUnderMouse.GetComponent<DrawingObject>();
            if (drawing != null && SpecSceneManager.Instance.drawingsInScene.Contains(drawing)) {
                draggingObject = true;
                pressedDrawing = drawing;
            }
        }

        private void OnDragging(int mouseButton, Vector2 mouseScreenPos, GameObject objUnderMouse, RayHitMetadata rayHitMetadata, bool mouseDownWasOnUI) {
            if (mouseButton != 0) {
                return;
            }
            if (draggingGizmo) {
                TransformGizmo.Instance.ApplyDrag(mouseScreenPos - lastDragPosition, pressedGizmo);
                lastDragPosition = mouseScreenPos;
            }
            else if (draggingObject && !movingObject) {
                selectWhenPlaced = true;
                StartMoving(pressedDrawing);
            }
        }

        private void OnMouseUp(int mouseButton, GameObject objUnderMouse, bool mouseDownWasOnUI, bool mouseUpOnUI) {
            if (mouseButton != 0) {
                return;
            }

            if (draggingGizmo) {
                draggingGizmo = false;
                TransformGizmo.Instance.EndDrag(pressedGizmo);
                // A click on the gizmo went through RoomManager's deselection first.
                if (selectedDrawing != pressedDrawing) {
                    SelectDrawing(pressedDrawing);
                }
                Vector3 rotation = pressedDrawing.transform.eulerAngles;
                if (rotation != previousRotation) {
                    UndoRedoSystem.Instance.ExecuteRotateDrawingCommand(pressedDrawing, rotation, previousRotation);
                }
            }
            else if (draggingObject && !movingObject) {
                // A click on a placed drawing selects it, after RoomManager's click deselected any.
                SelectDrawing(pressedDrawing);
            }
            else if (movingObject && placementMode == PlacementMode.None) {
                PlaceHeldDrawing();
            }
            else if (movingObject && heldOverWorld && !mouseDownWasOnUI && !mouseUpOnUI && (Vector2)Input.mousePosition == pressPosition) {
                PlaceHeldDrawing();
            }

            draggingObject = false;
            pressedDrawing = null;
            pressedGizmo = null;
        }

        private void PlaceHeldDrawing() {
            DrawingObject drawing = heldDrawing;
            if (placementMode == PlacementMode.Wall) {
                UndoRedoSystem.Instance.ExecuteAddDrawingCommand(drawing);
            }
            else if (drawing.transform.position != previousPosition || drawing.transform.eulerAngles != previousRotation) {
                UndoRedoSystem.Instance.ExecuteMoveDrawingCommand(drawing, drawing.transform.position, drawing.transform.eulerAngles, previousPosition, previousRotation);
            }
            StopMoving();
            if (selectWhenPlaced) {
                SelectDrawing(drawing);
            }
        }
    }
}
