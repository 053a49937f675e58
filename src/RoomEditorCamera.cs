/*
 * Orthographic camera control for the room editor: the mouse wheel zooms and left-button dragging
 * pans, and both are ignored while the pointer is over UI. Wall markers and scales are removed
 * while the wheel turns and rebuilt on the first frame it stops. The marker holder is kept at the
 * screen position of the camera's parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RoomEditorCamera : MonoBehaviour
{
    private static RoomEditorCamera instance;
    public static RoomEditorCamera Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<RoomEditorCamera>();
            }
            return instance;
        }
    }
    
    public float moveSpeed;
    public float zoomSpeed;
    public float maxZoom;
    public float minZoom;
    public bool isScrolling;
    Camera myCam;
    bool isDragging;
    float mouseScroll = 0;
    float previousMouseScroll = 0;
    Transform anchorReference;
    private void Awake()
    {
        myCam = GetComponent<Camera>();
        anchorReference = transform.parent;
        // Needs a parent transform to act as the anchor, and the holder starts where that anchor
        // appears on screen.
        DORRATEC.UIRoomEditor.instance.wallMarkerHolder.position = myCam.WorldToScreenPoint(anchorReference.position);
    }
    // Update is called once per frame
    void Update()
    {
        if(!EventSystem.current.IsPointerOverGameObject())
        {
            mouseScroll = Input.mouseScrollDelta.y;

            //Room Camera Scroll
            if (mouseScroll != 0)
            {
                DORRATEC.UIRoomEditor.instance.isScrolling = true;
                DORRATEC.UIRoomEditor.instance.RemoveWallScales();
                DORRATEC.UIRoomEditor.instance.RemoveMarkers();
                DORRATEC.UIRoomEditor.instance.HideDeletePointOption();
                DORRATEC.UIRoomEditor.instance.HideWallOption();
                float newZoom = myCam.orthographicSize - mouseScroll * zoomSpeed;
                // Mathf.Clamp takes maxZoom as the lower bound and minZoom as the upper. For
                // example, size 10, scroll 1 and zoomSpeed 2 give 8, which is then held inside
                // that range.
                myCam.orthographicSize = Mathf.Clamp(newZoom, maxZoom, minZoom);
            }
            else if (previousMouseScroll != 0)
            {
                DORRATEC.UIRoomEditor.instance.isScrolling = false;
                DORRATEC.UIRoomEditor.instance.wallMarkerHolder.position = myCam.WorldToScreenPoint(anchorReference.position);
                DORRATEC.UIRoomEditor.instance.CreateMarkers();
                DORRATEC.UIRoomEditor.instance.CreateWallScales();
                DORRATEC.UIRoomEditor.instance.UpdateRoomDecorIcons();
            }
            previousMouseScroll = mouseScroll;
        }

        //Room camera drag
        if (Input.GetMouseButtonDown(0))
        {
            if(EventSystem.current.IsPointerOverGameObject() || DORRATEC.RoomManager.Instance.wallDecorPlacer.DraggingWallObj)
            {
                // Returning also skips the rest of this frame's Update, so a press on UI or during
                // a wall object drag never starts a pan.
                return;
            }
            isDragging = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }

        if (isDragging)
        {
            float translationX = Input.GetAxis("Mouse X");
            float translationY = Input.GetAxis("Mouse Y");
            Vector2 translation = new Vector2(translationX, translationY) * moveSpeed;
            // Moves opposite to the mouse delta so the view follows the cursor, then re-anchors
            // the markers to match.
            transform.Translate(-translation);
            DORRATEC.UIRoomEditor.instance.wallMarkerHolder.position = myCam.WorldToScreenPoint(anchorReference.position);
        }
    }
}
