/*
 * Runs the 2D room editing screen, placing screen-space UI markers over the room that MeshCreator
 * builds from its wall properties. Init opens edit mode: it rebuilds the room with back-wall
 * colliders, creates one point marker per wall property, draws a length scale along every wall
 * edge, and then matches door, window and light markers to the decor objects in the room.
 * ExitEditMode undoes the same steps. followPoints, followDoors, followWindows, followLights and
 * wallScales are owned here, and each rebuild removes them before creating them again. The unit
 * fields write clamped values back into MeshCreator or the snapping value, and the save handlers
 * choose between spec and project storage before asking RoomManager to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DORRATEC
{
    /// <summary>
    /// Room Editor UI Controller - manages the 2D room editing markers, wall scales, unit input fields and room saving
    /// </summary>
    public class UIRoomEditor : MonoBehaviour
    {

        //General
        public Canvas mainCanvas;
        /// <summary>
        /// Orthographic camera that every marker and scale uses to turn world positions into screen
        /// positions; its orthographicSize also sets the marker scale.
        /// </summary>
        public Camera roomEditorCamera;
        public MeshCreator meshCreator;

        /// <summary>
        /// The single floating drag handle for a selected wall; it is replaced on each
        /// CreateWallDragPoint and cleared by DestroyWallDragPoint.
        /// </summary>
        [SerializeField]
        GameObject wallDragPoint;

        //Markers
        #region Markers

        #region UI References
        [Space(10)]
        public Transform wallMarkerHolder;
        /// <summary>
        /// Prefabs instantiated under wallMarkerHolder; the wall guide needs a UIFollowPoint, and
        /// the door and window guides need a UIFollowTarget.
        /// </summary>
        public GameObject wallMarkerGuide;
        public GameObject windowMarkerGuide;
        public GameObject doorMarkerGuide;

        /// <summary>
        /// Floating option widgets that HideDeletePointOption, HideDeleteWallDecorOption and
        /// HideWallOption deselect or park; they are also hooked to the screenshot event.
        /// </summary>
        public UIDeletePoint deleteWallPointOption;
        public UIDeleteWallDecor deleteWallDecorOption;
        public UIWallEditorFloating wallOptions;
        public UIWallDivisionEditor finishTabWallDivisions;
        #endregion UI References

        /// <summary>
        /// One point marker per wall property, kept in the same order, with each marker's id equal
        /// to its list index (SortFollowPoints restores this). The decor marker lists are matched
        /// by running index to the decors found in the room.
        /// </summary>
        [Space(10)]
        public List<UIFollowPoint> followPoints;
        public List<UIFollowTarget> followDoors;
        public List<UIFollowTarget> followWindows;

        /// <summary>
        /// Scratch list of every WallDecorType under the room root, rebuilt from scratch on each
        /// UpdateRoomDecorIcons call.
        /// </summary>
        private List<WallDecorType> followDecors = new List<WallDecorType>();


        
        /// <summary>
        /// Snapping value in metres, passed to each new point marker and to the drag handle when
        /// they are created; markers that already exist keep the value they were given.
        /// </summary>
        [Space(10)]
        public float dimensions;

        /// <summary>
        /// Set in Awake; the last enabled instance to wake becomes the one that is shared.
        /// </summary>
        public static UIRoomEditor instance;

        #endregion Markers

        /// <summary>
        /// True from Init until ExitEditMode.
        /// </summary>
        [SerializeField]
        public bool ROOMEDIT;

        /// <summary>
        /// Read only by UpdateRoomDecorIcons, which removes the drag handle while this is set.
        /// </summary>
        public bool isScrolling;

        #region Wall Scale

        /// <summary>
        /// The prefab's first two children must carry RectTransforms (the left and right border
        /// lines), and it must hold a TMP_Text child for the length label.
        /// </summary>
        [Header("Wall Scale")]
        public GameObject wallScalePrefab;
        /// <summary>
        /// World-space distance by which each scale is pushed sideways off its wall edge.
        /// </summary>
        public float wallScaleOffset;
        /// <summary>
        /// Instances created by CreateWallScale; RemoveWallScales destroys them all and clears the
        /// list.
        /// </summary>
        public List<GameObject> wallScales = new List<GameObject>();

        #endregion

        #region Lights
        /// <summary>
        /// The light guide prefab also needs an Image, which is handed to the light's
        /// CustomLightData.
        /// </summary>
        [Header("Lights")]
        public GameObject lightMarkerGuide;
        public GameObject addLightButton;
        public UILightOptionsFloating lightOptions;
        public List<UIFollowTarget> followLights;
        #endregion


        #region Room Name

        /// <summary>
        /// Last committed room name; it fills the name field when editing opens and is overwritten
        /// from the field on save.
        /// </summary>
        [Header("Room Name")]
        [Space(10)]
        public string roomName;
        public GameObject roomNamePanel;
        public TMP_InputField roomNameField;

        /// <summary>
        /// Panel offering override or save-as-new when the room already exists in the chosen list.
        /// </summary>
        public GameObject saveWarningPanel;
        public TMP_Text saveWarningTitleText;

        /// <summary>
        /// Panel letting a user with project rights pick spec or project as the save target.
        /// </summary>
        public GameObject saveLocationPanel;
        public TMP_Text saveLocationTitleText;

        #endregion

        #region User Input

        [Header("Metric")]

        [Header("User Input")]
        [Space(10)]
        public GameObject inputOptionsPanel_Metric;
        // Metric (metres)
        public TMP_InputField wallThicknessField_Meters;
        public TMP_InputField ceilingHeightField_Meters;
        public TMP_InputField snappingValueField_Meters;

        // Imperial (feet/inch)
        [Header("Imperial")]
        [Space(10)]
        public GameObject inputOptionsPanel_Imperial;
        public TMP_InputField wallThicknessField_Feet;
        public TMP_InputField wallThicknessField_Inches;
        public TMP_InputField ceilingHeightField_Feet;
        public TMP_InputField ceilingHeightField_Inches;
        public TMP_InputField snappingValueField_Feet;
        public TMP_InputField snappingValueField_Inches;

        /// <summary>
        /// Clamp limits in metres: x is the minimum and y the maximum.
        /// </summary>
        [Space(10)]
        public Vector2 wallThicknessRange;
        public Vector2 ceilingHeightRange;
        public Vector2 snappingValueRange;

        #endregion

        /// <summary>
        /// Set by the save-target choice and read later by OnSaveAsNewButton and OnOverrideButton,
        /// so it has to be set before either of them runs.
        /// </summary>
        private bool isSavingToProject;

        #region Init

        /// <summary>
        /// Registers the shared instance early, so that other components' Start methods can already
        /// reach it.
        /// </summary>
        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Fetched in Start, after every Awake in the scene has run; this replaces any reference
        /// set in the Inspector.
        /// </summary>
        void Start()
        {
            meshCreator = MeshCreator.instance;
        }   

        /// <summary>
        /// Hides the floating option widgets whenever a 2D screenshot begins.
        /// </summary>
        void OnEnable()
        {
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += HideDeletePointOption;
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += HideDeleteWallDecorOption;
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart += HideWallOption;
        }

        void OnDisable()
        {
            // ScreenShooter may already be gone during teardown, and then there is nothing to
            // unsubscribe from.
            if (ScreenShooter.Instance == null)
            {
                return;
            }
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= HideDeletePointOption;
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= HideDeleteWallDecorOption;
            ScreenShooter.Instance.OnRoomEdit2DScreenshotStart -= HideWallOption;
        }
        #endregion Init

        #region General


        /// <summary>
        /// reAdding selects ReAddWallPoint, which uses the given id; otherwise the point is added
        /// as a new one. Point markers are not rebuilt here, so the caller has to keep followPoints
        /// in step.
        /// </summary>
        public void CreateWallPoint(Vector3 worldLocation, Transform hitObj, bool reAdding = false, int id = 0)
        {
            if (reAdding == false)
            {
                meshCreator.AddWallPoint(worldLocation, hitObj);
            }

            else
            {
                meshCreator.ReAddWallPoint(worldLocation, hitObj, id);
            }

            // The selected wall may no longer exist after the edit, so its option panel is closed
            // and every scale is redrawn from the new geometry.
            HideWallOption();
            RemoveWallScales();
            CreateWallScales();
        }

        /// <summary>
        /// Enters edit mode and builds all editing UI from MeshCreator's current wall properties.
        /// </summary>
        public void Init()
        {
            UIManager.Instance.ShowRightPanel(false);
            ROOMEDIT = true;
            ToggleInputOptions(true);
            roomNameField.text = roomName;
            roomNamePanel.SetActive(true);
            // The back-wall colliders are enabled after the rebuild, and they stay enabled while
            // editing.
            meshCreator.CreateRoom(false, true, false);
            meshCreator.BackWallColliders(enable:true);
            // Markers and scales are removed before they are created, so calling Init again does
            // not leave duplicates.
            RemoveMarkers();
            CreateMarkers();
            RemoveWallScales();
            CreateWallScales();
        }

        /// <summary>
        /// Rebuilds the panels, markers and scales without rebuilding the room mesh, then refreshes
        /// the division editor's unit display.
        /// </summary>
        public void ResetUI()
        {
            ToggleInputOptions(true);
            roomNameField.text = roomName;
            roomNamePanel.SetActive(true);
            RemoveMarkers();
            CreateMarkers();
            RemoveWallScales();
            CreateWallScales();
            wallOptions.wallDivisionEditor.RefreshUiMetrics();
        }

        /// <summary>
        /// Leaves edit mode: it rebuilds the room with a different set of arguments, turns the
        /// back-wall colliders off and tears down every marker, scale, drag handle and floating
        /// option.
        /// </summary>
        public void ExitEditMode()
        {
            MeshCreator.instance.CreateRoom(true, false, false);
            ROOMEDIT = false;
            meshCreator.BackWallColliders(enable: false);
            RemoveWallScales();
            RemoveMarkers();
            DestroyWallDragPoint();
            wallOptions.wallDivisionEditor.CloseWindow();            
            ToggleInputOptions(false);
            roomNamePanel.SetActive(false);
            HideDeletePointOption();
            HideWallOption();
            HideDeleteWallDecorOption();
        }

        /// <summary>
        /// These three hide handlers are also subscribed to the screenshot-start event in OnEnable.
        /// </summary>
        public void HideDeletePointOption()
        {
            deleteWallPointOption.DeselectPoint();
        }

        public void HideDeleteWallDecorOption()
        {
            // Parks the decor and light option widgets at a fixed point with no target.
            deleteWallDecorOption.SetPosition(new Vector3(-1000f, -1000f, 0), null);
            lightOptions.SetPosition(new Vector3(-1000f, -1000f, 0), null);
        }

        public void HideWallOption()
        {
            wallOptions.DeselectWall();
        }

        #endregion


        #region Markers

        /// <summary>
        /// Each list is walked from the end, so RemoveAt never shifts an index that is still to be
        /// visited. Destroy is deferred to the end of the frame, but the lists are emptied at once.
        /// </summary>
        public void RemoveMarkers()
        {
                for (int i = followPoints.Count - 1; i >= 0; i--)
                {
                    GameObject m = followPoints[i].gameObject;
                    followPoints.RemoveAt(i);
                    Destroy(m);
                }

                for (int i = followDoors.Count - 1; i >= 0; i--)
                {
                    GameObject m = followDoors[i].gameObject;
                    followDoors.RemoveAt(i);
                    Destroy(m);
                }

                for (int i = followWindows.Count - 1; i >= 0; i--)
                {
                    GameObject m = followWindows[i].gameObject;
                    followWindows.RemoveAt(i);
                    Destroy(m);
                }
                for (int i = followLights.Count - 1; i >= 0; i--)
                {
                    GameObject m = followLights[i].gameObject;
                    followLights.RemoveAt(i);
                    Destroy(m);
                }

        }

        /// <summary>
        /// Destroys every scale object and then empties the list; an empty list is a no-op.
        /// </summary>
        public void RemoveWallScales()
        {
            for (int i = wallScales.Count-1; i >= 0; i--)
            {
                Destroy(wallScales[i]);
            }
            wallScales.Clear();
        }
        
        /// <summary>
        /// Syncs the door, window and light markers with the WallDecorType objects under the room
        /// root. The decors are taken in hierarchy order, and each type has a running index into
        /// its marker list. An existing marker at that index is retargeted; when the index reaches
        /// the end of the list, a new marker is appended first. Leftover markers are trimmed
        /// afterwards. For example, with three door markers and two doors in the room, doorIndex
        /// ends at 2 and the third marker is destroyed.
        /// </summary>
        public void UpdateRoomDecorIcons()
        {
            followDecors.Clear();
            // GetComponentsInChildren also returns the root's own Transform, and it includes every
            // nested level.
            foreach (Transform start in MeshCreator.instance.roomCreationLocation.GetComponentsInChildren<Transform>())
            {
                if (start.GetComponent<WallDecorType>())
                {
                    WallDecorType wdt = start.GetComponent<WallDecorType>();
                    followDecors.Add(wdt);
                }
            }
            int doorIndex = 0;
            int windowIndex = 0;
            int lightIndex = 0;
            for (int i = 0; i < followDecors.Count; i++)
            {
                if (followDecors[i].type == WALL_DECOR_TYPE.Door)
                {
                    // Here doorIndex equals followDoors.Count, so CreateDoor appends the new
                    // marker at exactly doorIndex, and the indexing below stays valid.
                    if (doorIndex >= followDoors.Count)
                    {
                        CreateDoor(0, followDecors[i].GetComponent<Transform>()); 
                    }

                    for (int j = 0; j <= followDoors.Count - 1; j++)
                    {

                        followDoors[doorIndex].UpdateTarget(followDecors[i].GetComponent<Transform>());
                    }
                    
                    doorIndex++;
                }
                else if (followDecors[i].type == WALL_DECOR_TYPE.Window
                     || followDecors[i].type == WALL_DECOR_TYPE.Window01 
                     || followDecors[i].type == WALL_DECOR_TYPE.Window02)
                {
                    // Window, Window01 and Window02 all share one window marker list and one
                    // index.
                    if (windowIndex >= followWindows.Count)
                    {
                        CreateWindow(0, followDecors[i].GetComponent<Transform>());
                    }
                    for (int k = 0; k <= followWindows.Count - 1; k++) {
                        followWindows[windowIndex].UpdateTarget(followDecors[i].GetComponent<Transform>());
                    }

                    windowIndex++;
                }else if (followDecors[i].type == WALL_DECOR_TYPE.Light)
                {
                    // Light markers also give their Image to the light's CustomLightData, both on
                    // creation and on every retarget.
                    if (lightIndex >= followLights.Count)
                    {
                        CreateLight(0, followDecors[i].GetComponent<Transform>());
                    }
                    for (int k = 0; k <= followLights.Count - 1; k++)
                    {
                        followLights[lightIndex].UpdateTarget(followDecors[i].GetComponent<Transform>());
                        followDecors[i].GetComponent<CustomLightData>().SetMarkerImage(followLights[lightIndex].GetComponent<Image>());
                    }

                    lightIndex++;
                }
            }

            // Every surplus marker per type is removed, however many decors were deleted since
            // the last sync.
            while (followDoors.Count > doorIndex)
            {
                GameObject m = followDoors[followDoors.Count-1].gameObject;
                followDoors.RemoveAt(followDoors.Count - 1);
                Destroy(m);
            }

            while (followWindows.Count > windowIndex)
            {
                GameObject m = followWindows[followWindows.Count - 1].gameObject;
                followWindows.RemoveAt(followWindows.Count - 1);
                Destroy(m);
            }

            while (followLights.Count > lightIndex)
            {
                GameObject m = followLights[followLights.Count - 1].gameObject;
                followLights.RemoveAt(followLights.Count - 1);
                Destroy(m);
            }

            // Removes the drag handle while isScrolling is set.
            if (isScrolling)
            {
                DestroyWallDragPoint();
            }
        }

        #endregion Markers

        void Update()
        {
        }

        #region Markers

        /// <summary>
        /// async void: Init and ResetUI return before the decor sync runs. Point markers are
        /// created at once, and decor markers only after the awaited end of frame.
        /// </summary>
        public async void CreateMarkers()
        {
            for (int i = 0; i < meshCreator.wallProperties.Count; i++)
            {
                CreateMarker(i, meshCreator.wallProperties[i]);
            }
            
            // The decor sync is deferred until this await completes, after the point markers have
            // been instantiated.
            await new WaitForEndOfFrame();

            UpdateRoomDecorIcons();
        }

        #region Wall Scales

        /// <summary>
        /// Draws one scale per consecutive pair of wall points, plus the closing edge from the last
        /// point back to the first. With four points that gives 0-1, 1-2, 2-3 and 3-0. The loop
        /// bound comes from followPoints, but the points come from wallProperties, so the two lists
        /// are expected to have the same length. The closing edge needs at least one wall property.
        /// </summary>
        public void CreateWallScales()
        {
            for (int i = 1; i < followPoints.Count; i++)
            {
                CreateWallScale(meshCreator.wallProperties[i -1].wallPoints, meshCreator.wallProperties[i].wallPoints);
            }

            CreateWallScale(meshCreator.wallProperties[meshCreator.wallProperties.Count - 1].wallPoints, meshCreator.wallProperties[0].wallPoints);
        }

        /// <summary>
        /// Places a scale at the midpoint of edge A-B, pushed sideways by wallScaleOffset, and
        /// rotates it along the edge. The length of its two border lines comes from the screen
        /// distance from the midpoint to A, and the label shows the edge length in the current unit
        /// system.
        /// </summary>
        public void CreateWallScale(Vector3 pointA, Vector3 pointB)
        {
            GameObject wallScale = Instantiate(wallScalePrefab, wallMarkerHolder);

            // Child 0 and child 1 are the two border lines, and both get the same width below.
            RectTransform leftBorder = wallScale.transform.GetChild(0).GetComponent<RectTransform>();
            RectTransform rightBorder = wallScale.transform.GetChild(1).GetComponent<RectTransform>();

            // Shrinks UI as the camera zooms out; with orthographicSize 10 the factor is 0.5, and
            // with 2.5 it is 2.
            float scaleFactor = 5 / roomEditorCamera.orthographicSize;

            wallScale.transform.localScale = Vector3.one * scaleFactor;

            // The sideways shift is the cross product of the edge and world up. For A (0,0,0) and
            // B (2,0,0), direction is (2,0,0), the cross product is (0,0,2), normalised to
            // (0,0,1), so worldPos is (1,0,wallScaleOffset).
            Vector3 direction = pointB - pointA;
            Vector3 worldPos = direction * 0.5f + pointA + Vector3.Cross(direction, Vector3.up).normalized * wallScaleOffset;

            // Screen distance from the midpoint to A is scaled by 1024 over Screen.height, then
            // reduced by 24 times scaleFactor. For example, with Screen.height 1080, a 540 px
            // half-edge and scaleFactor 0.5: 1024·540/1080 = 512, minus 12 gives 500.
            float scaleDistance = 1024 * (Vector2.Distance(roomEditorCamera.WorldToScreenPoint(worldPos), roomEditorCamera.WorldToScreenPoint(pointA))) / Screen.height - 24 * scaleFactor;

            // Vector3.Angle is unsigned (0 to 180), so the sign comes from comparing z: A.z below
            // B.z gives a positive rotation. The edge from (0,0,0) to (0,0,2) gives +90, and the
            // horizontal edge from (0,0,0) to (2,0,0) gives 0.
            float angle = (pointA.z < pointB.z) ? Vector3.Angle(Vector3.right, direction) : -Vector3.Angle(Vector3.right, direction);

            wallScale.transform.position = roomEditorCamera.WorldToScreenPoint(worldPos);
            wallScale.transform.rotation = Quaternion.Euler(0, 0, angle);

            TMP_Text textField = wallScale.GetComponentInChildren<TMP_Text>();

            // Metric shows the edge length with two decimals, such as 2.00. Imperial shows whole
            // feet and inches in the form 6'7".
            if (UISettingsManager.isMetric)
            {
                textField.text = direction.magnitude.ToString("F2");
            }
            else
            {
                int inches, feet;
                Utils.MetreToFootAndInch(direction.magnitude, out inches, out feet);
                textField.text = $"{feet}'{inches}\"";
            }
            // Undoes the scale's rotation on the label's parent, so the text stays level whatever
            // the edge angle.
            textField.transform.parent.rotation = Quaternion.identity;

            // The borders are children of the scaled object, so dividing by scaleFactor gives the
            // intended width after scaling; the 500 from the example becomes 1000 at scaleFactor
            // 0.5.
            leftBorder.sizeDelta = new Vector2(scaleDistance / scaleFactor, leftBorder.sizeDelta.y);
            rightBorder.sizeDelta = new Vector2(scaleDistance / scaleFactor, rightBorder.sizeDelta.y);

            wallScales.Add(wallScale);
        }

        #endregion

        #region Wall Drag

        /// <summary>
        /// Builds the drag handle for one wall from the wall guide prefab. Its UIFollowPoint is
        /// replaced with a WallDrag, which is linked to the wall's two end markers and given the
        /// camera, canvas, snapping value and point count.
        /// </summary>
        public void CreateWallDragPoint(Transform wall)
        {
            // Only one drag handle exists at a time; any earlier one is removed first.
            DestroyWallDragPoint();

            wallDragPoint = Instantiate(wallMarkerGuide, wallMarkerHolder);
            // First sibling draws it under the markers created later in wallMarkerHolder.
            wallDragPoint.transform.SetAsFirstSibling();
            Destroy(wallDragPoint.GetComponent<UIFollowPoint>());
            WallDrag wallDrag = wallDragPoint._GetOrAddComponent<WallDrag>();

            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            wallDrag.transform.localScale = Vector3.one * scaleFactor;        

            // The wall has to sit exactly at the position of one marker's target, or no markers
            // are linked.
            wallDrag.SetLinkedWallPoints(GetUIFollowPoints(wall));
            wallDrag.Init(roomEditorCamera, mainCanvas, dimensions, followPoints.Count);


        }

        /// <summary>
        /// Returns pairs: each marker whose target equals the wall's position, followed by the next
        /// marker in the loop, wrapping from the last point to the first.
        /// </summary>
        public List<UIFollowPoint> GetUIFollowPoints(Transform wall)
        {
            List<UIFollowPoint> uIFollowPoints = new List<UIFollowPoint>();
            foreach (UIFollowPoint point in followPoints) { 
                if (point.target == wall.transform.position)
                {
                    uIFollowPoints.Add(point);
                    // This indexes by the marker's id, so it relies on ids equalling list
                    // positions, as SortFollowPoints keeps them.
                    uIFollowPoints.Add(followPoints[FollowPointRollOverCheck(point.id)]);
                }
            }
            return uIFollowPoints;
        }

        /// <summary>
        /// Returns the next index with wraparound: with 4 points, index 3 becomes 4, which is past
        /// the last index 3, so the result is 0. An empty list also gives 0.
        /// </summary>
        public int FollowPointRollOverCheck(int index)
        {
            index++;

            if (index > followPoints.Count -1)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Safe to call when no handle exists. The handle's WallDrag is removed from followPoints
        /// before the object is destroyed.
        /// </summary>
        public void DestroyWallDragPoint()
        {
            if (wallDragPoint != null)
            { 
                followPoints.Remove(wallDragPoint.GetComponent<WallDrag>()); 
                Destroy(wallDragPoint);
            }
        }

        #endregion

        #region Wall Points

        /// <summary>
        /// Creates a point marker for one wall property and appends it to followPoints, so callers
        /// pass ids in list order. With newWallPoint set, the new point is also selected in the
        /// delete-point option.
        /// </summary>
        public void CreateMarker(int id, WallProperties target, bool newWallPoint = false)
        {
            GameObject marker = Instantiate(wallMarkerGuide, wallMarkerHolder);
            // Each new marker becomes the first sibling, so markers created later draw underneath
            // earlier ones.
            marker.transform.SetAsFirstSibling();
            UIFollowPoint follow = marker.GetComponent<UIFollowPoint>();

            // target is a Vector3 copied from wallPoints, so the marker does not follow later
            // changes until it is retargeted (SortFollowPoints does this).
            follow.target = target.wallPoints;
            follow.mainCam = roomEditorCamera;
            follow.myCanvas = mainCanvas;
            follow.id = id;
            follow.dimensionValue = dimensions;

            // This is the same zoom factor as for the scales; markers made at different zoom
            // levels keep the size they had when created.
            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            follow.transform.localScale = Vector3.one * scaleFactor;

            follow.SetToTarget();
            followPoints.Add(follow);

            if (newWallPoint == true)
            {
                deleteWallPointOption.SetPoint(id, follow.img, follow.pos);
            }
        }
        #endregion Wall Points

        #region Doors

        /// <summary>
        /// Door, window and light markers follow a Transform, so they track the decor as it moves.
        /// Their rotation is copied once from the decor's parent.
        /// </summary>
        public void CreateDoor(int id, Transform target)
        {
            GameObject marker = Instantiate(doorMarkerGuide, wallMarkerHolder);
            marker.transform.SetAsFirstSibling();
            UIFollowTarget follow = marker.GetComponent<UIFollowTarget>();

            follow.target = target;

            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            follow.transform.localScale = Vector3.one * scaleFactor;

            follow.rotation = target.parent.transform.rotation;
            follow.mainCam = roomEditorCamera;
            follow.myCanvas = mainCanvas;

            follow.SetToTarget();
            followDoors.Add(follow);
        }

        #endregion Doors

        #region Window
        /// <summary>
        /// Same setup as CreateDoor, but it uses the window guide and appends to followWindows.
        /// </summary>
        public void CreateWindow(int id, Transform target)
        {
            GameObject marker = Instantiate(windowMarkerGuide, wallMarkerHolder);
            marker.transform.SetAsFirstSibling();
            UIFollowTarget follow = marker.GetComponent<UIFollowTarget>();

            follow.target = target;

            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            follow.transform.localScale = Vector3.one * scaleFactor;

            follow.rotation = target.parent.transform.rotation;
            follow.mainCam = roomEditorCamera;
            follow.myCanvas = mainCanvas;

            follow.SetToTarget();
            followWindows.Add(follow);
        }
        #endregion Window
        #region Light
        /// <summary>
        /// Same setup as CreateDoor, with the light guide; the marker's Image is also registered
        /// with the light's CustomLightData.
        /// </summary>
        public void CreateLight(int id, Transform target)
        {
            GameObject marker = Instantiate(lightMarkerGuide, wallMarkerHolder);
            marker.transform.SetAsFirstSibling();
            UIFollowTarget follow = marker.GetComponent<UIFollowTarget>();

            follow.target = target;

            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            follow.transform.localScale = Vector3.one * scaleFactor;

            follow.rotation = target.parent.transform.rotation;
            follow.mainCam = roomEditorCamera;
            follow.myCanvas = mainCanvas;

            follow.SetToTarget();
            target.GetComponent<CustomLightData>().SetMarkerImage(marker.GetComponent<Image>());
            followLights.Add(follow);
        }
        #endregion
        #region Editing Markers

        /// <summary>
        /// Inserts a point marker at position id instead of appending it. Later markers shift up
        /// one place, and their ids stay stale until SortFollowPoints runs.
        /// </summary>
        public void ReCreateMarker(int id, Vector3 target)
        {
            GameObject marker = Instantiate(wallMarkerGuide, wallMarkerHolder);
            marker.transform.SetAsFirstSibling();
            UIFollowPoint follow = marker.GetComponent<UIFollowPoint>();

            follow.target = target;
            follow.mainCam = roomEditorCamera;
            follow.myCanvas = mainCanvas;
            follow.id = id;
            follow.dimensionValue = dimensions;

            float scaleFactor = 5 / roomEditorCamera.orthographicSize;
            follow.transform.localScale = Vector3.one * scaleFactor;

            follow.SetToTarget();

            followPoints.Insert(id, follow);
        }

        /// <summary>
        /// Reconciles followPoints with wallProperties. Surplus markers at the end are destroyed,
        /// and every remaining marker gets id = index and is re-aimed at its wall point. For
        /// example, with 5 markers and 4 properties, the marker at index 4 is destroyed and markers
        /// 0 to 3 are retargeted. Missing markers are not created here.
        /// </summary>
        public void SortFollowPoints()
        {

            for (int i = followPoints.Count - 1; i >= 0; i--)
            {
                if (i >= meshCreator.wallProperties.Count)
                {
                    Transform r = followPoints[i].transform;
                    followPoints.RemoveAt(i);
                    Destroy(r.gameObject);
                }
                else
                {
                    followPoints[i].id = i;
                    followPoints[i].target = meshCreator.wallProperties[i].wallPoints;
                    followPoints[i].SetToTarget();
                }

            }
        }

        #endregion Editing Markers

        public void ChangeDimensions()
        {
        }
        #endregion Markers

        #region SettingsPanel

        /// <summary>
        /// Fills in the field values first, then shows only the panel for the current unit system;
        /// passing false hides both panels.
        /// </summary>
        void ToggleInputOptions(bool enable)
        {
            InitInputValues();

            if (UISettingsManager.isMetric)
            {
                inputOptionsPanel_Imperial.SetActive(false);
                inputOptionsPanel_Metric.SetActive(enable);
            }
            else
            {
                inputOptionsPanel_Imperial.SetActive(enable);
                inputOptionsPanel_Metric.SetActive(false);
            }
        }

        /// <summary>
        /// Writes the current wall thickness (backWallDistance), ceiling height and snapping value
        /// into the fields. Metric uses two decimals; imperial splits each value into whole feet
        /// and inches.
        /// </summary>
        void InitInputValues()
        {
            if (UISettingsManager.isMetric)
            {
                wallThicknessField_Meters.text = meshCreator.backWallDistance.ToString("F2");
                ceilingHeightField_Meters.text = meshCreator.ceilingHeight.ToString("F2");
                snappingValueField_Meters.text = dimensions.ToString("F2");
            }
            else
            {
                int inch;
                int feet;

                Utils.MetreToFootAndInch(meshCreator.backWallDistance, out inch, out feet);
                wallThicknessField_Feet.text = feet.ToString();
                wallThicknessField_Inches.text = inch.ToString();

                Utils.MetreToFootAndInch(meshCreator.ceilingHeight, out inch, out feet);
                ceilingHeightField_Feet.text = feet.ToString();
                ceilingHeightField_Inches.text = inch.ToString();

                Utils.MetreToFootAndInch(dimensions, out inch, out feet);
                snappingValueField_Feet.text = feet.ToString();
                snappingValueField_Inches.text = inch.ToString();
            }
        }

        #region Setting Walls

        /// <summary>
        /// Invoked with a metric field's text. The value is clamped, stored, written back to the
        /// field with two decimals, and the room is rebuilt.
        /// </summary>
        public void SetWallThickness_Meters(string value)
        {
            // Empty or non-numeric text counts as 0 before clamping, and parsing follows the
            // current culture's decimal separator.
            float.TryParse(value, out float newValue);
            // With range (0.1, 0.5), the text 0.8 is stored as 0.5 and shown as 0.50.
            newValue = Mathf.Clamp(newValue, wallThicknessRange.x, wallThicknessRange.y);
            meshCreator.backWallDistance = newValue;
            wallThicknessField_Meters.text = newValue.ToString("F2");

            // Rebuilding the room turns the back-wall colliders off or replaces them, so they are
            // enabled again here.
            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable:true);
        }

        /// <summary>
        /// Combines the edited feet text with the inches field, converts to metres and clamps. Both
        /// fields are then rewritten from the clamped metre value, so what they show matches what
        /// is stored.
        /// </summary>
        public void SetWallThickness_Feet(string value)
        {
            // Blank fields count as zero. Non-integer text such as 1.5 makes int.Parse throw, and
            // then nothing below runs.
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(wallThicknessField_Inches.text))
            {
                wallThicknessField_Inches.text = "0";
            }

            int feet = int.Parse(value);
            int inches = int.Parse(wallThicknessField_Inches.text);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, wallThicknessRange.x, wallThicknessRange.y);
            meshCreator.backWallDistance = newValue;

            // The out parameters come in the order inches, then feet.
            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            wallThicknessField_Feet.text = feet.ToString();
            wallThicknessField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable:true);
        }

        /// <summary>
        /// The same flow as SetWallThickness_Feet, with the roles of the two fields swapped.
        /// </summary>
        public void SetWallThickness_Inches(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(wallThicknessField_Feet.text))
            {
                wallThicknessField_Feet.text = "0";
            }

            int feet = int.Parse(wallThicknessField_Feet.text);
            int inches = int.Parse(value);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, wallThicknessRange.x, wallThicknessRange.y);
            meshCreator.backWallDistance = newValue;

            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            wallThicknessField_Feet.text = feet.ToString();
            wallThicknessField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable:true);
        }
        #endregion

        #region Setting Ceiling

        /// <summary>
        /// The ceiling-height counterpart of SetWallThickness_Meters; it follows the same parse,
        /// clamp, write-back and rebuild steps.
        /// </summary>
        public void SetCeilingHeight_Meters(string value)
        {
            float.TryParse(value, out float newValue);
            newValue = Mathf.Clamp(newValue, ceilingHeightRange.x, ceilingHeightRange.y);
            meshCreator.ceilingHeight = newValue;
            ceilingHeightField_Meters.text = newValue.ToString("F2");

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable:true);
        }

        /// <summary>
        /// Ceiling height from the edited feet text plus the inches field, clamped to
        /// ceilingHeightRange, then written back to both fields.
        /// </summary>
        public void SetCeilingHeight_Feet(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(ceilingHeightField_Inches.text))
            {
                ceilingHeightField_Inches.text = "0";
            }

            int feet = int.Parse(value);
            int inches = int.Parse(ceilingHeightField_Inches.text);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, ceilingHeightRange.x, ceilingHeightRange.y);
            meshCreator.ceilingHeight = newValue;

            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            ceilingHeightField_Feet.text = feet.ToString();
            ceilingHeightField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable:true);
        }
        /// <summary>
        /// Ceiling height from the feet field plus the edited inches text.
        /// </summary>
        public void SetCeilingHeight_Inches(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(ceilingHeightField_Feet.text))
            {
                ceilingHeightField_Feet.text = "0";
            }

            int feet = int.Parse(ceilingHeightField_Feet.text);
            int inches = int.Parse(value);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, ceilingHeightRange.x, ceilingHeightRange.y);
            meshCreator.ceilingHeight = newValue;

            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            ceilingHeightField_Feet.text = feet.ToString();
            ceilingHeightField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable: true);
        }
        #endregion

        #region Setting Snapping
        /// <summary>
        /// Updates only the snapping value and its field; no room rebuild happens on this path.
        /// Existing point markers keep their old dimensionValue until they are recreated.
        /// </summary>
        public void SetSnappingValue_Meters(string value)
        {
            float.TryParse(value, out float newValue);
            newValue = Mathf.Clamp(newValue, snappingValueRange.x, snappingValueRange.y);
            dimensions = newValue;
            snappingValueField_Meters.text = newValue.ToString("F2");
        }

        /// <summary>
        /// Snapping value from the edited feet text plus the inches field, clamped to
        /// snappingValueRange; this path also rebuilds the room.
        /// </summary>
        public void SetSnappingValue_Feet(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(snappingValueField_Inches.text))
            {
                snappingValueField_Inches.text = "0";
            }

            int feet = int.Parse(value);
            int inches = int.Parse(snappingValueField_Inches.text);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, snappingValueRange.x, snappingValueRange.y);
            dimensions = newValue;

            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            snappingValueField_Feet.text = feet.ToString();
            snappingValueField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable: true);
        }
        /// <summary>
        /// Snapping value from the feet field plus the edited inches text, followed by the same
        /// rebuild.
        /// </summary>
        public void SetSnappingValue_Inches(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            if (string.IsNullOrEmpty(snappingValueField_Feet.text))
            {
                snappingValueField_Feet.text = "0";
            }

            int feet = int.Parse(snappingValueField_Feet.text);
            int inches = int.Parse(value);

            float newValue = Utils.FootToMetre(feet);
            newValue += Utils.InchToMetre(inches);

            newValue = Mathf.Clamp(newValue, snappingValueRange.x, snappingValueRange.y);
            dimensions = newValue;

            Utils.MetreToFootAndInch(newValue, out inches, out feet);
            snappingValueField_Feet.text = feet.ToString();
            snappingValueField_Inches.text = inches.ToString();

            meshCreator.CreateRoom(editMode: false);
            meshCreator.BackWallColliders(enable: true);
        }
        #endregion
        #endregion

        #region SaveLocationPanel

        /// <summary>
        /// Chooses the spec list as the save target. A room whose id is not yet in that list is
        /// saved as new at once; otherwise the warning panel offers override or save as new.
        /// </summary>
        public void OnSaveToSpecButton()
        {
            isSavingToProject = false;

            // Matches the room by roomId with an ordinal string comparison; string.Equals treats
            // two nulls as equal.
            int index = RoomManager.Instance.specRoomDefinitions.FindIndex(x => string.Equals(x.roomId, RoomManager.Instance.currentRoomDefinition.roomId));

            if (index < 0)
            {
                OnSaveAsNewButton();
            }
            else
            {
                saveWarningTitleText.text = "Saving " + roomNameField.text;
                saveWarningPanel.SetActive(true);
            }
            saveLocationPanel.SetActive(false);
        }

        /// <summary>
        /// The project-list version of OnSaveToSpecButton; it sets isSavingToProject to true before
        /// OnSaveAsNewButton or the override path reads it.
        /// </summary>
        public void OnSaveToProjectButton()
        {
            isSavingToProject = true;

            int index = RoomManager.Instance.projectRoomDefinitions.FindIndex(x => string.Equals(x.roomId, RoomManager.Instance.currentRoomDefinition.roomId));

            if (index < 0)
            {
                OnSaveAsNewButton();
            }
            else
            {
                saveWarningTitleText.text = "Saving " + roomNameField.text;
                saveWarningPanel.SetActive(true);
            }
            saveLocationPanel.SetActive(false);
        }

        #endregion

        #region SaveWarningPanel

        /// <summary>
        /// Entry point of the save flow. Guests get the login popup and nothing is saved. When the
        /// spec belongs to a project, only the project creator (matched by user id) or a
        /// collaborator (matched by case-sensitive email) sees the save-location panel. Everyone
        /// else, and every spec with projectId 0, goes straight to the spec-list check.
        /// </summary>
        public void OnConfirmButton()
        {
            if (DorratecApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }

            // projectId 0 takes the else branch: the spec is not linked to a project, and only the
            // spec list is used.
            if (SpecBuilder.Instance.currentSpec.projectId != 0)
            {
                string uEmail = UIManager.Instance.remoteDataService.GetEmail();
                long uId = UIManager.Instance.remoteDataService.GetUserId();
                bool hasRights = false;

                if (ProjectConfigManager.Instance.currentProject.createdBy.user.id == uId)
                {
                    hasRights = true;
                }
                else
                {
                    foreach (var collab in ProjectConfigManager.Instance.currentProject.collaborators)
                    {
                        // Ordinal comparison is case-sensitive, so emails that differ only in
                        // letter case do not match.
                        if (string.Equals(collab.email, uEmail, StringComparison.Ordinal))
                        {
                            hasRights = true;
                            break;
                        }
                    }
                }

                if (hasRights)
                {
                    saveLocationTitleText.text = "Saving " + roomNameField.text;
                    saveLocationPanel.SetActive(true);
                }
                else
                {
                    // Users without rights are limited to the spec list; the same check as in
                    // OnSaveToSpecButton follows.
                    isSavingToProject = false;

                    int index = RoomManager.Instance.specRoomDefinitions.FindIndex(x => string.Equals(x.roomId, RoomManager.Instance.currentRoomDefinition.roomId));

                    if (index < 0)
                    {
                        OnSaveAsNewButton();
                    }
                    else
                    {
                        saveWarningTitleText.text = "Saving " + roomNameField.text;
                        saveWarningPanel.SetActive(true);
                    }
                }
            }
            else
            {
                isSavingToProject = false;

                int index = RoomManager.Instance.specRoomDefinitions.FindIndex(x => string.Equals(x.roomId, RoomManager.Instance.currentRoomDefinition.roomId));

                if (index < 0)
                {
                    OnSaveAsNewButton();
                }
                else
                {
                    saveWarningTitleText.text = "Saving " + roomNameField.text;
                    saveWarningPanel.SetActive(true);
                }
            }

        }

        /// <summary>
        /// Copies the name field into roomName and the current definition, awaits the thumbnail,
        /// then saves to the target chosen through isSavingToProject. async void: callers continue
        /// before the save happens.
        /// </summary>
        public async void OnSaveAsNewButton()
        {
            roomName = roomNameField.text;
            RoomManager.Instance.currentRoomDefinition.roomName = roomName;
            // The save call and the panel close wait for the thumbnail, so the state change to
            // RoomEdit3D only comes after the save call has returned.
            var tex = await RoomManager.Instance.GetThumbnailForRoomDefinition();
            RoomManager.Instance.SaveAsNewRoomDefinition(tex, isSavingToProject);
            saveWarningPanel.SetActive(false);

            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }

        /// <summary>
        /// Same sequence as OnSaveAsNewButton, but it overwrites the existing definition in the
        /// chosen list instead of adding a new one.
        /// </summary>
        public async void OnOverrideButton()
        {
            roomName = roomNameField.text;
            RoomManager.Instance.currentRoomDefinition.roomName = roomName;
            var tex = await RoomManager.Instance.GetThumbnailForRoomDefinition();
            RoomManager.Instance.OverrideWithCurrentRoomDefinition(tex, isSavingToProject);

            saveWarningPanel.SetActive(false);

            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }
        #endregion
    }
}
