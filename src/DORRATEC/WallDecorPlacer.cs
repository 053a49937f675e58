/*
 * Places and moves wall decor and ceiling lights in the 2D room edit state. On a click, Update
 * opens the wall options when a back wall is hit; on decor it selects it, or starts dragging it if
 * it is already the selected one. Two modes share heldObj: holding, a new copy from
 * StartHoldingWallDecorMode placed on the next click and dropped on right-click or a state change;
 * and dragging, an existing piece taken out of MeshCreator and put back on mouse release. While
 * either runs, lights follow the mouse at ceiling height and other decor slides along the last
 * wall hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DORRATEC.UndoRedo;
using static DORRATEC.MeshCreator;

namespace DORRATEC
{
    public class WallDecorPlacer : MonoBehaviour
    {
        public Texture2D cursorGrab;
        public UIHeldDrawingIndicator heldWallIndicator;

        /// <summary>
        /// The object in hand for either mode.
        /// </summary>
        private GameObject heldObj;

        /// <summary>
        /// Last back wall under the mouse while moving decor; kept across frames, so decor stays on
        /// it when the mouse leaves the wall.
        /// </summary>
        private GameObject lastHitWall;

        private bool holdingWallObj = false;

        private bool draggingWallObj = false;

        public bool DraggingWallObj
        {
            get
            {
                return draggingWallObj;
            }
        }

        /// <summary>
        /// Extra gap kept between decor and each wall end, in the same units as the collider width.
        /// </summary>
        public float padding = 0.1f;

        private static WallDecorPlacer instance;

        /// <summary>
        /// Found by a scene search on first use and cached after that.
        /// </summary>
        public static WallDecorPlacer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<WallDecorPlacer>();
                }

                return instance;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Leaving the 2D room edit state drops a newly held object.
            if (holdingWallObj && !StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                CancelPlacingHeldObj();
                return;
            }

            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                // Releasing the mouse ends a drag before the click handling below runs.
                if (draggingWallObj && Input.GetMouseButtonUp(0))
                {
                    PlaceDraggedWallDecor();
                }

                if (Input.GetMouseButtonDown(0))
                {
                    // Clicks over UI are ignored.
                    if (!EventSystem.current.IsPointerOverGameObject())
                    {
                        RaycastHit hit;
                        Ray ray = UIRoomEditor.instance.roomEditorCamera.ScreenPointToRay(Input.mousePosition);

                        if (Physics.Raycast(ray, out hit))
                        {
                            if (hit.transform.tag == "BackWall")
                            {
                                
                                // Mouse point on the camera's near plane, handed to the wall
                                // options as the click position in the world.
                                var wallHit = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, UIRoomEditor.instance.roomEditorCamera.nearClipPlane));
                                if (!holdingWallObj)
                                {
                                    UIRoomEditor.instance.wallOptions.SetPosition(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0), wallHit, hit.transform);
                                    UIRoomEditor.instance.HideDeletePointOption();
                                    UIRoomEditor.instance.HideDeleteWallDecorOption();
                                }
                            }

                            if (hit.transform.tag == "WallDecor")
                            {
                                if (!holdingWallObj)
                                {
                                    // Colliders sit on a child, so the decor root is the parent.
                                    // Clicking the decor already shown in the delete option picks
                                    // it up; any other decor is only selected.
                                    if (hit.transform.parent.gameObject == UIRoomEditor.instance.deleteWallDecorOption.wallDecor)
                                    {
                                        StartDraggingWallDecorMode(hit.transform.parent.gameObject);
                                    }
                                    else
                                    {
                                        WallDecorSelect(hit.transform.parent.gameObject);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Clicking empty space removes the wall drag point.
                            UIRoomEditor.instance.DestroyWallDragPoint();
                        }
                    }
                }

                if (holdingWallObj || draggingWallObj)
                {
                    if (holdingWallObj)
                    {
                        // Right-click cancels a new object.
                        if (Input.GetMouseButtonDown(1) || !StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
                        {
                            CancelPlacingHeldObj();
                            return;
                        }
                    }
                    UIRoomEditor.instance.UpdateRoomDecorIcons();
                    Vector3 wallHit = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, UIRoomEditor.instance.roomEditorCamera.nearClipPlane));
                    RaycastHit hit;
                    Ray ray = UIRoomEditor.instance.roomEditorCamera.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.transform.tag == "BackWall")
                        {
                            // Only back walls change the target wall; other hits leave the
                            // previous one.
                            lastHitWall = (hit.transform.gameObject);
                        }
                    }
                    

                    if (heldObj.GetComponent<WallDecorType>().type == WALL_DECOR_TYPE.Light)
                    {
                        // Lights ignore walls: they take the mouse x and z and the room's ceiling
                        // height.
                        heldObj.transform.position = new Vector3
                        {
                            x = wallHit.x,
                            y = RoomManager.Instance.currentRoomDefinition.ceilingHeight,
                            z = wallHit.z
                        };

                        // Parented to the room template once.
                        if(heldObj.transform.parent == null)
                        {
                            heldObj.transform.SetParent(RoomManager.Instance.currentRoomTemplate.transform);
                        }

                        // A held object is placed on press, a dragged one on release.
                        if (Input.GetMouseButtonDown(0) && holdingWallObj)
                        {
                            //Place Light
                            PlaceHeldObj();
                        }

                        if (Input.GetMouseButtonUp(0) && draggingWallObj)
                        {
                            PlaceHeldObj();
                            return;
                        }
                    }
                    else
                    {
                        // Other decor does not move until a back wall has been hit.
                        if(lastHitWall != null)
                        {
                            UpdateWallDecorLocation(wallHit, lastHitWall);

                            if (Input.GetMouseButtonDown(0) && holdingWallObj)
                            {
                                //Place Wall Decor
                                PlaceHeldObj();
                            }

                            if (Input.GetMouseButtonUp(0) && draggingWallObj)
                            {
                                PlaceHeldObj();
                            }
                        }

                    }

                }
            }
        }

        public void StartDraggingWallDecorMode(GameObject wallDecor)
        {
            heldObj = wallDecor;

            Debug.Log(heldObj.gameObject.name);

            draggingWallObj = true;

            // Removed from MeshCreator while it moves; PlaceDraggedWallDecor or PlaceHeldObj adds
            // it back.
            MeshCreator.instance.RemoveWallDecor(heldObj);

            UIRoomEditor.instance.HideDeleteWallDecorOption();

            // Grab cursor with its hotspot at the image centre, e.g. 32x32 gives (16,16).
            Cursor.SetCursor(cursorGrab, new Vector2(cursorGrab.width / 2, cursorGrab.height / 2), CursorMode.Auto);
        }

        private void PlaceDraggedWallDecor()
        {
            if(draggingWallObj)
            {
                draggingWallObj = false;
                MeshCreator.instance.AddWallDecor(heldObj);
                WallDecorSelect(heldObj);
                ExitWallDecorMode();
            }
        }

        /// <summary>
        /// Source object to instantiate and start Holding wall obj mode
        /// </summary>
        /// <param name="objToHold"></param>
        public async void StartHoldingWallDecorMode(GameObject objToHold)
        {
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();

            Cursor.SetCursor(cursorGrab, new Vector2(cursorGrab.width/2, cursorGrab.height/2), CursorMode.Auto);

            // The copy appears and holdingWallObj is set only after this wait, so Update does not
            // treat anything as held until then.
            await new WaitForSeconds(0.125f);
            GameObject newWallDecor = Instantiate(objToHold);
            newWallDecor.transform.position = UIRoomEditor.instance.roomEditorCamera.ScreenToWorldPoint(Input.mousePosition);

            holdingWallObj = true;
            heldObj = newWallDecor;
        }

        public void CancelPlacingHeldObj()
        {
            // Destroys the held object without registering it.
            Destroy(heldObj.gameObject);
            heldObj = null;
            ExitWallDecorMode();
        }

        public void PlaceHeldObj()
        {
            // Registers the object with MeshCreator, then shows its options panel.
            MeshCreator.instance.AddWallDecor(heldObj);
            WallDecorSelect(heldObj);
            heldObj = null;
            ExitWallDecorMode();
        }

        /// <summary>
        /// Clears only the holding flag; drags are ended in PlaceDraggedWallDecor. The icon refresh
        /// waits until the end of the frame, and callers continue without waiting for it.
        /// </summary>
        private async void ExitWallDecorMode()
        {
            holdingWallObj = false;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            await new WaitForEndOfFrame();
            UIRoomEditor.instance.UpdateRoomDecorIcons();
        }

        public void WallDecorSelect(GameObject wallDecor)
        {
            // Opens the light options for lights and the delete option for other decor at the
            // decor's screen position, then hides the point and wall panels.
            Vector3 wallDecorPois = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(wallDecor.transform.position);
            if (wallDecor.GetComponent<WallDecorType>().type == WALL_DECOR_TYPE.Light)
            {
                UIRoomEditor.instance.lightOptions.SetPosition(new Vector3(wallDecorPois.x, wallDecorPois.y, 0), wallDecor);
            }
            else
            {
                UIRoomEditor.instance.deleteWallDecorOption.SetPosition(new Vector3(wallDecorPois.x, wallDecorPois.y, 0), wallDecor);
            }
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideWallOption();
        }

        /// <summary>
        /// Parents the decor to the wall under the mouse, then projects the mouse onto that wall's
        /// segment.
        /// </summary>
        private void UpdateWallDecorLocation(Vector3 worldLocation, GameObject hitObj)
        {
            if (hitObj.transform.gameObject.tag == "BackWall")
            {
                if (heldObj.transform.parent == null || heldObj.transform.parent!= hitObj.transform)
                {
                    heldObj.transform.SetParent(hitObj.transform);

                    // Zero local rotation makes the decor take on the rotation of its new wall.
                    heldObj.transform.localEulerAngles = Vector3.zero;
                }
            }

            if(lastHitWall != null)
            {           
                // Wall end points as 2D x/z positions, matching the Vector2 built from
                // worldLocation below.
                var wallPoints = MeshCreator.instance.GetWallPoints(lastHitWall);

                var wallVector = wallPoints.Item2 - wallPoints.Item1;

                var wallLength = wallVector.magnitude;

                BoxCollider heldCollider = heldObj.GetComponentInChildren<BoxCollider>();

                // Half the scaled collider width plus padding: the nearest the decor centre may
                // come to either end.
                var sizeOffset = ((heldCollider.size.x * heldCollider.transform.localScale.x) / 2) + padding;

                // A wall too short for the decor gets an upper bound of 0.01.
                if (wallLength - sizeOffset > 0)
                {
                    wallLength = wallLength - sizeOffset;
                }
                else
                {
                    wallLength = 0.01f;
                }
                //Normialize so dot product work correct and makes for simpler calculations
                wallVector.Normalize();

                // Signed distance along the wall from its first point to the mouse's projection.
                float t = Vector2.Dot(new Vector2(worldLocation.x, worldLocation.z) - wallPoints.Item1, wallVector);

                //Clamp to limit to within wall points!;
                t = Mathf.Clamp(t, sizeOffset, wallLength);
                // Example: wall (0,0) to (4,0), collider width 1 at scale 1, padding 0.1: the
                // offset is 0.6 and the upper bound 3.4, so a mouse at x = 5 gives t = 3.4 and the
                // decor sits at (3.4, 0, 0).
                Vector2 closestPointOnWallFull = wallPoints.Item1 + wallVector * t;

                // World y is fixed at 0; only x and z come from the wall point.
                heldObj.transform.position = new Vector3(closestPointOnWallFull.x, 0, closestPointOnWallFull.y);
            }

        }
    }
}
