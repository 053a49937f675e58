using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DORRATEC
{
    /// <summary>
    /// Draggable screen marker for one wall corner; drags snap to the grid and are recorded for
    /// undo.
    /// </summary>
    public class UIFollowPoint : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /*this class set position and world position of the marker and the markers related image*/
        public int id;
        public bool followMouse;
        public Camera mainCam;
        public RectTransform rt; //rectTransform component
        public Canvas myCanvas;
        public float dimensionValue;
        public Image img;
        public Vector2 pos;
        public Vector2 previousPosition;
        public Vector3 worldLocation;
        public Vector3 target;
        public Vector3 previousWorldPosition;
        public Color deselectedColor;

        public virtual void OnDrag(PointerEventData eventData)
        {
            GetAndSetWorldSpacePos(); //sets world space pos from mouse position
            MeshCreator.instance.UpdateWallPointLocation(id, worldLocation); //update the mesh creator with new location

            // The room and its wall scales are rebuilt on every drag event so the drag shows live.
            MeshCreator.instance.CreateRoom(false, false, false); //show it
            MeshCreator.instance.BackWallColliders(true);
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.CreateWallScales();
            target = worldLocation; //this is the location (to be avoided, should be the same though) but kept just incase
            Selected();
        }

        /// <summary>
        /// Saves the start position in screen and world space so the move can be undone.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) //sets a target and the prev position for an undo
        {
            // The grid step is read once per drag, so a change mid-drag applies from the next
            // drag.
            dimensionValue = UIRoomEditor.instance.dimensions;
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            UIRoomEditor.instance.HideWallOption();
            previousPosition = rt.position; //get world pos an unity screen space pos off screen
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            // Markers live on the floor plane, so height is always forced to zero.
            worldLocation = new Vector3(worldLocation.x, 0, worldLocation.z);
            previousWorldPosition = worldLocation; //get world space
            UIRoomEditor.instance.deleteWallPointOption.SetPoint(id, img, this.transform.position); //add it to a delete option that follows it

        }

        public virtual void OnEndDrag(PointerEventData eventData) //trigger undo command
        {
            // The undo command takes the new and the saved positions, so both must be known before
            // it runs.
            pos = (Vector2)mainCam.WorldToScreenPoint(target); //get and add the new location
            UndoRedo.UndoRedoSystemRoomEditor.Instance.ExecuteMoveWallMarkerCommand(this, pos, previousPosition, worldLocation, previousWorldPosition);
            UIRoomEditor.instance.deleteWallPointOption.SetPoint(id, img, this.transform.position); //update ui position
        }

        public virtual void OnPointerClick(PointerEventData eventData){
            print("Click");
            pos = (Vector2)mainCam.WorldToScreenPoint(target); //get and add the new location
            
            rt.position = pos;
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(worldLocation.x, 0, worldLocation.z);
            
            Selected();
            UIRoomEditor.instance.deleteWallPointOption.SetPoint(id, img, this.transform.position);
        }

        public virtual void OnPointerUp(PointerEventData eventData){

        }

        public virtual void OnPointerDown(PointerEventData eventData){
            // Pressing a marker clears any wall drag point before a click or drag starts.
            UIRoomEditor.instance.DestroyWallDragPoint();
        }

        void Start()
        {
            
        }
        
        /// <summary>
        /// Also caches the rect transform and image, so it must run before Selected, Unselected or
        /// any drag.
        /// </summary>
        public void SetToTarget()
        {
            rt = GetComponent<RectTransform>(); // get the rect transform and set to targer target
            pos = (Vector2)mainCam.WorldToScreenPoint(target);
            img = GetComponent<Image>();
            // The starting image colour is kept as the colour restored by Unselected.
            deselectedColor = img.color;
            rt.position = pos;
            // The delete option is moved only when it already belongs to this marker.
            if (UIRoomEditor.instance.deleteWallPointOption.id == id)
            {
                UIRoomEditor.instance.deleteWallPointOption.SetPoint(id, img, this.transform.position); //add it to a delete option that follows it
            }
        }

        public void Selected()
        {
            img.color = ColorSchema.Instance.GetColor(PaletteSchema.primaryMain);
        }

        public void Unselected()
        {
            img.color = deselectedColor;
        }

        public void GetAndSetWorldSpacePos()
        {
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(worldLocation.x, 0, worldLocation.z);
            // Snaps to the grid by dropping the remainder; with step 0.5, x = 1.7 becomes 1.5 and
            // x = -1.7 becomes -1.5, since % keeps the sign. A step of 0 makes % return NaN.
            worldLocation = new Vector3(worldLocation.x - worldLocation.x % dimensionValue, worldLocation.y, worldLocation.z - worldLocation.z % dimensionValue);
            transform.position = mainCam.WorldToScreenPoint(worldLocation);
            // The screen position is snapped with the same step value, in pixels.
            transform.position = new Vector3(transform.position.x - transform.position.x % dimensionValue, transform.position.y, transform.position.z - transform.position.z % dimensionValue);
        }
    }
}
