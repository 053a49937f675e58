/*
 * A wall-dragging handle for the room editor: a UI element at a wall's midpoint that moves every
 * linked wall point together. Init places and rotates the handle from the first two linked points.
 * On pointer down it records each linked point's offset from the handle's floor position. While
 * dragging, it reapplies those offsets to the new location, pushes the points to MeshCreator and
 * rebuilds the room and wall scales. OnDrag relies on offsets that only OnPointerDown fills in,
 * and OnEndDrag clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace DORRATEC
{
    public class WallDrag : UIFollowPoint
    {
        /// <summary>
        /// Holds one offset per linkedWallPoints entry, in the same order, because OnDrag reads
        /// both lists with the same index.
        /// </summary>
        [SerializeField] private List<Vector3> followPointOffset = new List<Vector3>();
        [SerializeField] private List<UIFollowPoint> linkedWallPoints = new List<UIFollowPoint>();


        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list show up here.
        /// </summary>
        public void SetLinkedWallPoints(List<UIFollowPoint> followPoints)
        {
            linkedWallPoints = followPoints;
        }

        void Awake()
        {
            rt = GetComponent<RectTransform>();
            img = GetComponent<Image>();
        }

        public void Init(Camera roomEditorCamera, Canvas mainCanvas, float dimensions, int followPointCount)
        {
            // Reading indices 0 and 1 below needs at least two linked points.
            if (linkedWallPoints.Count > 0)
            {
                var wallVector = linkedWallPoints[1].target - linkedWallPoints[0].target;

                // The wall's midpoint, moved 0.1 units along the negated horizontal perpendicular:
                // for points (0,0,0) and (2,0,0), the cross product with up is (0,0,2), giving
                // (1,0,-0.1).
                var handlePosition = wallVector * 0.5f + linkedWallPoints[0].target + Vector3.Cross(wallVector, Vector3.up).normalized * -.1f;

                // Vector3.Angle is unsigned, from 0 to 180, so the sign comes from which point has
                // the smaller z.
                var wallRot = linkedWallPoints[0].target.z < linkedWallPoints[1].target.z
                    ? Vector3.Angle(Vector3.right, wallVector)
                    : -Vector3.Angle(Vector3.right, wallVector);


                transform.position = roomEditorCamera.WorldToScreenPoint(handlePosition);
                transform.rotation = Quaternion.Euler(0, 0, wallRot);
                rt = GetComponent<RectTransform>();
                img = GetComponent<Image>();
                mainCam = roomEditorCamera;
                myCanvas = mainCanvas;
                dimensionValue = dimensions;
                id = followPointCount - 1 + 1;
                name = "Wall Drag Point";
            }
        }

        /// <summary>
        /// Each offset is target minus handle position: a point at (3,0,1) with the handle at
        /// (1,0,0) gets (2,0,1), so dragging the handle to (2,0,0) puts it at (4,0,1).
        /// </summary>
        private void CalulateFollowPointOffsets()
        {
            followPointOffset.Clear();
            foreach (var followPoint in linkedWallPoints)
            {
                var offset = followPoint.target - worldLocation;
                followPointOffset.Add(offset);
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            dimensionValue = UIRoomEditor.instance.dimensions;
            UIRoomEditor.instance.HideDeletePointOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            UIRoomEditor.instance.HideWallOption();
            previousPosition = rt.position;
            // Unprojects at the near clip plane, then sets y to zero so the position stays on the
            // floor plane.
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(worldLocation.x, 0f, worldLocation.z);
            previousWorldPosition = worldLocation;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            pos = mainCam.WorldToScreenPoint(target);
            img.color = deselectedColor;
            foreach (var wallPoint in linkedWallPoints)
            {
                wallPoint.Unselected();
            }

            followPointOffset.Clear();
        }


        public override void OnDrag(PointerEventData eventData)
        {
            GetAndSetWorldSpacePos();

            if (linkedWallPoints.Count > 0)
            {
                for (int i = 0; i < linkedWallPoints.Count; i++)
                {
                    linkedWallPoints[i].GetAndSetWorldSpacePos();
                    // The offsets are added to worldLocation as it stands after the call at the
                    // top of this method.
                    var endPos = worldLocation + followPointOffset[i];

                    linkedWallPoints[i].transform.position = endPos;
                    MeshCreator.instance.UpdateWallPointLocation(linkedWallPoints[i].id, endPos);
                    // The room mesh, colliders and wall scales are rebuilt once per linked point,
                    // not once per drag event.
                    MeshCreator.instance.CreateRoom(false, false, false);
                    MeshCreator.instance.BackWallColliders(true);
                    linkedWallPoints[i].target = endPos;

                    UIRoomEditor.instance.RemoveWallScales();
                    UIRoomEditor.instance.CreateWallScales();

                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // Snaps the handle to the screen projection of its target before the drag starts.
            pos = mainCam.WorldToScreenPoint(target);

            rt.position = pos;
            UIRoomEditor.instance.HideWallOption();
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            worldLocation = mainCam.ScreenToWorldPoint(new Vector3(rt.position.x, rt.position.y, mainCam.nearClipPlane));
            worldLocation = new Vector3(worldLocation.x, 0f, worldLocation.z);
            GetAndSetWorldSpacePos();
            Selected();

            // Must run after worldLocation is set above, since every offset is measured from it.
            CalulateFollowPointOffsets();
            foreach (var wallPoint in linkedWallPoints)
            {
                wallPoint.Selected();
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            print($"Up on wall drag");
            // Markers and scales are removed before being recreated, so each pointer release
            // leaves one fresh set.
            UIRoomEditor.instance.RemoveWallScales();
            UIRoomEditor.instance.RemoveMarkers();
            UIRoomEditor.instance.CreateMarkers();
            UIRoomEditor.instance.CreateWallScales();
        }

        /// <summary>
        /// The empty override replaces the base class click handling.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
       
        }
    }
}
