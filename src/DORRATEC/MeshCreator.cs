using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;

namespace DORRATEC
{
    /// <summary>
    /// Main class for creating the Room using the ProBuilder API
    /// Handles the instantiation, editing and homogenizing of all meshes as a singular 'Room' GameObject
    /// </summary>
    public class MeshCreator : MonoBehaviour
    {
        #region PROPERTIES

        /// <summary>
        /// The Room related wall and light settings for the current room
        /// </summary>
        [Space(10)]
        public float ceilingHeight = 7f;
        public float backWallDistance = .5f;

        /// <summary>
        /// The list of light related metadata to apply onto the room
        /// </summary>
        [SerializeField] public List<RoomDefinition.CustomLight> lights = new List<RoomDefinition.CustomLight>();
        /// <summary>
        /// The actual list of lights in the current room scene
        /// </summary>
        [SerializeField] public List<GameObject> lightObjects = new List<GameObject>();

        /// <summary>
        /// Transform container for all the wall points for the room
        /// </summary>
        public Transform wallPointsLocation;
        /// <summary>
        /// Transform holder for the in-scene created room, holds the surface meshes and materials
        /// </summary>
        public Transform roomCreationLocation;

        /// <summary>
        /// Singleton for this class
        /// </summary>
        public static MeshCreator instance;

        /// <summary>
        /// The serialized list of wall properties for the current room task
        /// </summary>
        [Space(10)] [SerializeField] public List<WallProperties> wallProperties = new List<WallProperties>();
        /// <summary>
        /// The vertex points of the back wall currently being built
        /// </summary>
        private List<Vector3> backWallPoints = new List<Vector3>();
        /// <summary>
        /// The list of each unique angle of wall placement
        /// </summary>
        public List<float> backWallAngles = new List<float>();
        /// <summary>
        /// Container for the vertices of the surface meshes
        /// </summary>
        [HideInInspector] public List<Vector3> vertPoints = new List<Vector3>();
        /// <summary>
        /// The list of back walls/background walls in GameObject form
        /// </summary>
        public List<GameObject> backWalls = new List<GameObject>();
        /// <summary>
        /// GameObjects holding the individual surface meshes for the room ('Floor', 'Walls/ClosetSurface', 'Ceiling')
        /// </summary>
        public List<GameObject> meshSurfaces = new List<GameObject>();
        /// <summary>
        /// A distance buffer to fix the geometry when exporting the room due to wall misplacement from using the ProBuilder API
        /// </summary>
        public List<float> IntersectingDistance = new List<float>();


        /// <summary>
        /// The material of the back/background walls
        /// </summary>
        [Space(10)] public Material backWallMat;
        /// <summary>
        /// The material of the wall faces facing the inside of the room
        /// </summary>
        public Material frontWallMat;
        /// <summary>
        /// Container for the room floor material
        /// </summary>
        public MaterialTileObject floorMat;
        /// <summary>
        /// ID selector for the 'floorMat' variable, for serialization purposes
        /// </summary>
        public int floorMatId = 0;
        /// <summary>
        /// Container for the room Ceiling material
        /// </summary>
        public Material ceilingMat;
        /// <summary>
        /// Container for the room Ceiling color
        /// </summary>
        public Color roomDefCeilingColor;
        /// <summary>
        /// Container for the room Ceiling material
        /// </summary>
        public MaterialTileObject roomDefCeilingMat;
        /// <summary>
        /// ID selector for the 'roomDefCeilingMat' variable, for serialization purposes
        /// </summary>
        public int roomDefCeilingMatId = 0;

        /// <summary>
        /// Used to store the floor surface renderer for post origin recalculation execution
        /// </summary>
        private Renderer floorRenderer;
        /// <summary>
        /// Used to store the ceiling surface renderer
        /// </summary>
        private Renderer ceilingRenderer;

        /// <summary>
        /// The center of the current Floor.  Used for placing the default light
        /// </summary>
        [SerializeField] private Vector3 centerOffloor;
        /// <summary>
        /// index of the last deleted wall point
        /// </summary>
        int newPointIndex = 0;
        /// <summary>
        /// Flag variable that dictates when the wall edit is called and should it also recalculate the current room etc
        /// </summary>
        int wasRoomEdited = 0;

        /// <summary>
        /// Getter for the floor location
        /// <para> used for post process calculations and evaluations</para>
        /// </summary>
        /// <returns> the in-scene center of the current Floor object</returns>
        public Vector3 GetCenterOfFloor()
        {
            return centerOffloor;
        }

        #endregion properties


        #region METHODS
        /// <summary>
        /// For init state for this monobehaviour instance type
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Param : <c> editMode </c> is for creating the ceiling, which the task creator and exporter mode dont want
        /// 
        /// Main method for creating a new room 
        /// Creates the floor, ceiling, back/background walls and all wall surface meshes
        /// </summary>
        /// <param name="editMode"></param>
        public void CreateRoom(bool editMode = true, bool saveSurfaces = false, bool hideLights = false)
        {
            //Detach the wall decor from the walls before they are destroyed
            DisplaceWallDecor();
            //when calling the export methods and Task Creator methods. The surface materials need be recorded before the ClearAll & CreateRoom is called
            if (saveSurfaces == true)
            {
                RecordSurfaceMaterials();
            }
            //clear meshes if exist
            ClearAll();

            //Clear the recorded room surfaces of the room template
            RoomManager.Instance.currentRoomTemplate.roomSurfaces.Clear();

            //do the math to eliminate wall overlaps
            IntersectingPointCalculation();

            //create each individual surface mesh
            CreateFloor();
            if (editMode){
                CreateCeiling();
            }
            // Back walls must exist before CreateWallFaces, which names and parents every band to
            // backWalls[i].
            CreateAllBackWalls();
            CreateWallFaces();

            //set the wall points correctly
            ReorientWalls();

            //The surface meshes need to be sorted in a particular array order (floor, ceiling, walls) for export purposes
            RoomManager.Instance.currentRoomTemplate.SortAllSurface();

            // Decor is reparented only after the new back walls exist and have been placed, since
            // it uses local positions on backWalls[i].
            ApplyWallDecor(hideLights);
            RoomManager.Instance.UpdateCurrentRoomDefinition(
                wallProperties,
                roomDefCeilingColor,
                roomDefCeilingMat,
                roomDefCeilingMatId,

                this.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial,
                this.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial.materialId,

                backWallDistance,
                ceilingHeight,
                UIRoomEditor.instance.dimensions,
                this.lights
            );
        }

        /// <summary>
        /// Helper method to correct the wall orientation, ReOrient them for the export of the back/background walls
        /// </summary>
        public void ReorientWalls()
        {
            for (int i = 0; i < this.backWalls.Count; i++)
            {
                // backWalls and wallProperties share indices; this loop reads wallProperties[i]
                // for every back wall and needs the two lists to be the same length.
                this.backWalls[i].transform.position = this.wallProperties[i].wallPoints;
                if (i < this.backWalls.Count - 1)
                {
                    this.backWalls[i].transform.right =
                        this.backWalls[i].transform.position - this.wallProperties[i + 1].wallPoints;
                }
                else
                {
                    this.backWalls[i].transform.right =
                        this.backWalls[i].transform.position - this.wallProperties[0].wallPoints;
                }
            }
        }

        /// <summary>
        /// Core method to calculate the wall point offset.  This prevents backwalls from intersecting and misplacement of walls within the containing geometry
        /// </summary>
        public void IntersectingPointCalculation()
        {
            IntersectingDistance.Clear();

            Vector3 last = Vector3.zero;
            Vector3 now = Vector3.zero;
            Vector3 next = Vector3.zero;

            //For each wall point transform
            for (int i = 0; i < this.wallProperties.Count; i++)
            {
                //Fetch the proximity points/transform positions, so that the path/line segment and distances can be defined
                //Points handled as an "L" line segment for edge iterations, or a "Z" line segment for all other iterations
                if (i - 1 >= 0)
                {
                    // The first point uses the last point as its previous neighbour and the last
                    // point uses the first as its next neighbour, so the loop is closed. This
                    // needs at least two wall points, or the [i + 1] read at the first point goes
                    // out of range.
                    if (i + 1 != wallProperties.Count)
                    {
                        last = this.wallProperties[i - 1].wallPoints;
                        now = this.wallProperties[i].wallPoints;
                        next = this.wallProperties[i + 1].wallPoints;
                    }
                    else //i.e its the very last loop case
                    {
                        last = this.wallProperties[i - 1].wallPoints;
                        now = this.wallProperties[i].wallPoints;
                        next = this.wallProperties[0].wallPoints; //will connect to the first point
                    }
                }
                else // thus it will be the very first loop/wallPointModel shift
                {
                    last = this.wallProperties[wallProperties.Count - 1].wallPoints; //will connect to the earlier last point
                    now = this.wallProperties[i].wallPoints;
                    next = this.wallProperties[i + 1].wallPoints;
                }


                //we need find the NormalVector of the path, calculated in this manner, Up.cross(moveDirection)
                Vector3 tmpLastUp = Vector3.Cross(now - last, Vector3.up).normalized * backWallDistance + last;
                Vector3 tmpNextUp = Vector3.Cross(next - now, Vector3.up).normalized * backWallDistance + next;
                // This normal is built from the offset point of the previous segment, so it points
                // at an angle to the previous wall rather than straight out from it.
                Vector3 tmpNowUp = Vector3.Cross(now - tmpLastUp, Vector3.up).normalized * backWallDistance + now;
                Vector3 tmpNextUp2 = Vector3.Cross(tmpNextUp - now, Vector3.up).normalized * backWallDistance + now;

                //To find the distance of the intersected line (if any)
                float tmpNowTmpNextDis = Vector3.Distance(tmpNextUp2, tmpNextUp);
                // Only the direction matters here; the 0.1 length is cancelled by the scale factor
                // returned from LineIntersection.
                Vector3 lastToNow = (tmpLastUp - tmpNowUp).normalized * 0.1f; 
                Vector3 nextToIntersect = (tmpNextUp - tmpNextUp2).normalized * 0.1f;

                // Meets the offset line on the previous side with the offset line on the next
                // side; the distance from there to tmpNextUp2 is how far this corner's back wall
                // must be moved along x.
                Vector3 intersectPoint = LineIntersection(tmpLastUp, lastToNow, tmpNextUp, nextToIntersect);
                float tmpIntersectTmpNext = Vector3.Distance(intersectPoint, tmpNextUp);
                float tmpIntersectTmpNowNext = Vector3.Distance(tmpNextUp2, intersectPoint);
                // When the corner point lies past the intersection the distance is made negative,
                // so the back wall is shortened instead of stretched. The 0.025 and 0.015 added
                // after are fixed adjustments that do not depend on the room size.
                if (tmpNowTmpNextDis > tmpIntersectTmpNext)
                {
                    tmpIntersectTmpNowNext *= -1;
                    tmpIntersectTmpNowNext += 0.025f; //additional adjustments
                }
                else
                {
                    tmpIntersectTmpNowNext += 0.015f; //additional adjustments
                }
                // One entry per wall point, in the same order as wallProperties; CreateBackWall
                // reads entries by wall index and by the next index, wrapping to 0.
                IntersectingDistance.Add(tmpIntersectTmpNowNext);
            }
        }

        /// <summary>
        /// Supplemental function to calculate the line intersect based on distance parameters
        /// </summary>
        /// <returns> the canculated surface distance to fix in Vector3 </returns>
        public Vector3 LineIntersection(Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
        {
            // Solves linePoint1 + lineVec1*s = linePoint2 + lineVec2*t for s using cross products.
            // Parallel direction vectors give a zero cross product and a division by zero, which
            // in float gives NaN or infinity instead of throwing.
            Vector3 lineVec3 = linePoint2 - linePoint1;

            Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
            Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);
            // s is the signed multiple of lineVec1, so the result can fall behind linePoint1 when
            // s is negative.
            float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;

            return linePoint1 + (lineVec1 * s);
        }
        
        /// <summary>
        /// Main method to clear the surface mesh data, re-calculate the positions
        /// </summary>
        public void ClearAll()
        {
            // backWallPoints and backWalls are cleared only when meshSurfaces had content. The
            // back wall objects are not destroyed here because they are children of the walls in
            // meshSurfaces only through the list of created meshes.
            if (meshSurfaces.Count > 0)
            {
                foreach (GameObject mesh in meshSurfaces)
                {
                    Destroy(mesh);
                }
                meshSurfaces.Clear();
                backWallPoints.Clear();
                backWalls.Clear();
            }
            if (lightObjects.Count > 0)
            {
                // Lights are destroyed from the end of the list backwards, then the list is
                // emptied, so ApplyWallDecor builds every light again from the lights data.
                for (int i = lightObjects.Count - 1; i > -1; i--)
                {
                    Destroy(lightObjects[i]);
                }
                lightObjects.Clear();
            }
        }

        #region CONSTRUCT ALL MESH SURFACES (FLOOR, CEILING, WALLS) + HELPER METHODS
        /// <summary>
        /// Param <c>quad: </c> the specific wall point for the current process
        /// <para>Helper method for the proBuilder API.  Applies the wall points the proper point-order in a quad array (x4 wall surface) </para>
        /// Each quad/polygon has a mesh triangle/bounding box porpagated onto the surface mesh (the actual in scene collider)
        ///    which defined here as : {0,1,2,2,1,3}
        /// </summary>
        /// <param name="quad"></param>
        /// <returns> the wall point ordering for the next iteration in a "Z" zig zag pattern </returns>
        public int[] CreateQuadFaces(List<Vector3> quad)
        {
            // A list of n points gives n-2 triangles; the array holds 3 indices per triangle, so
            // n=4 gives 6 indices (one quad), n=8 gives 18.
            int wallPointQuadAmount = quad.Count - 3 + 1;
            int[] meshPointQuad = new int[wallPointQuadAmount * 3];

            var counter = 0;
            var j = 0;
            var k = 0;

            // Each pass writes one quad (6 indices) from four consecutive points: j, j+1, j+2 then
            // j+2, j+1, j+3. With 8 points there are 6/2 = 3 passes, covering points 0-3, 2-5 and
            // 4-7, so each pass shares its top edge with the bottom of the next.
            for (var i = 0; i < wallPointQuadAmount/2; i++)
            {
                meshPointQuad[k] = j;
                meshPointQuad[k + 1] = meshPointQuad[k + 4] = j + 1;
                meshPointQuad[k + 2] = meshPointQuad[k + 3] = j + 2;
                meshPointQuad[k + 5] = j + 3;

                counter++;

                // The counter is reset every pass, so j advances by 2 and k by 6 after each quad.
                // For an odd triangle count the last triangle is never written and stays as index
                // 0.
                if (counter == 1)
                {
                    counter = 0;
                    j = j + 2;
                    k = k + 6;
                }
            }
            return meshPointQuad;
        }

        /// <summary>
        /// Create the room floor <c>GameObject</c> with its <c>mesh renderer</c> and <c>mesh collider</c>
        /// <para> The top surface of the container GameObject (the floor) is the room floor </para>
        /// </summary>
        public void CreateFloor()
        {
            // The negative extrusion gives the floor slab its thickness below its points; the
            // ceiling uses +0.01 instead.
            float floorWallDistOffset = -0.010f;
            GameObject floorGO = new GameObject();
            List<Vector3> floorWallPoints = new List<Vector3>();
            for (int i = 0; i < wallProperties.Count; i++)
            {
                floorWallPoints.Add(wallProperties[i].wallPoints);
            }
            ProBuilderMesh floorMesh = floorGO.gameObject.AddComponent<ProBuilderMesh>();
            AppendElements.CreateShapeFromPolygon(floorMesh, floorWallPoints, floorWallDistOffset, false);
            floorRenderer = floorMesh.gameObject.GetComponent<MeshRenderer>();
            floorMesh.name = "Floor";
            floorMesh.gameObject.tag = "Floor";
            floorMesh.transform.SetParent(roomCreationLocation.transform);
            Collider floorCollider = floorMesh.gameObject.AddComponent<MeshCollider>();
            // The centre is read from the collider bounds right after creation, for use as the
            // default light position.
            centerOffloor = floorCollider.bounds.center;
            //Define the Collider element as a 'RoomSurface' collider.
            //Note.  this class stores render data for room exporting used in third-party application
            floorMesh.gameObject.AddComponent<RoomSurface>().assignedSurface = RoomSurface.surface.floor;
            //Assign the current floor material to the mesh being created, the same as the previous assigned mesh
            if (floorMat == null)
            {
                floorMat = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(floorMatId);
            }
            floorMesh.gameObject.GetComponent<RoomSurface>().assignedMaterial = floorMat;
            floorRenderer.material = floorMat.tileMaterial;
            Utils.SetRendererMaterialTileScale(floorMesh.gameObject, floorMesh.gameObject.GetComponent<RoomSurface>().tilingScale);
            meshSurfaces.Add(floorMesh.gameObject);
            // The floor collider is given to the teleport system so users can teleport onto the
            // floor.
            RoomManager.Instance.AddFloorColliderToTeleportArea(floorMesh.gameObject.GetComponent<Collider>());
        }

        /// <summary>
        /// Create the room Ceiling <c>GameObject</c> with it <c>mesh renderer</c> and <c>mesh collider</c>
        /// <para> The bottom surface of the container GameObject (the floor) is the room ceiling</para>
        /// </summary>
        public void CreateCeiling()
        {
            float offsetC = 0.01f;
            GameObject ceilingGO = new GameObject();
            List<Vector3> ceilingWallPoints = new List<Vector3>();
            for (int i = 0; i < wallProperties.Count; i++)
            {
                // Points are copied at their stored height; the ceiling is raised afterwards by
                // moving its transform to ceilingHeight.
                ceilingWallPoints.Add(new Vector3(wallProperties[i].wallPoints.x, wallProperties[i].wallPoints.y, wallProperties[i].wallPoints.z));
            }
            ProBuilderMesh ceilingMesh = ceilingGO.gameObject.AddComponent<ProBuilderMesh>();
            AppendElements.CreateShapeFromPolygon(ceilingMesh, ceilingWallPoints, offsetC, false);
            ceilingRenderer = ceilingMesh.gameObject.GetComponent<MeshRenderer>();
            ceilingRenderer.material = ceilingMat;

            ceilingMesh.name = "Ceiling";
            ceilingMesh.gameObject.tag = "Ceiling";
            ceilingMesh.transform.SetParent(roomCreationLocation.transform);
            Collider ceilingCollider = ceilingMesh.gameObject.AddComponent<MeshCollider>();
            ceilingMesh.gameObject.AddComponent<RoomSurface>().assignedSurface = RoomSurface.surface.ceiling;
            // A ceiling material id of -1 or lower means painted: the colour is set on _BaseColor
            // and the colour is stored instead of a material.
            if (roomDefCeilingMatId > -1)
            {
                if (roomDefCeilingMat == null)
                {
                    roomDefCeilingMat = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefCeilingMatId);
                }
                ceilingMesh.gameObject.GetComponent<RoomSurface>().assignedMaterial = roomDefCeilingMat;
                ceilingRenderer.material = roomDefCeilingMat.tileMaterial;
                Utils.SetRendererMaterialTileScale(ceilingMesh.gameObject, ceilingMesh.gameObject.GetComponent<RoomSurface>().tilingScale);
            }
            else
            {
                // .material gives this renderer its own material instance, so setting the colour
                // does not change the shared ceilingMat.
                ceilingRenderer.material.SetColor("_BaseColor", roomDefCeilingColor);
                ceilingMesh.gameObject.GetComponent<RoomSurface>().assignedColor = roomDefCeilingColor;
            }
            //add the ceiling height to the room.
            Vector3 pos = ceilingMesh.transform.position;
            ceilingMesh.transform.position = new Vector3(pos.x, ceilingHeight, pos.z);
            meshSurfaces.Add(ceilingMesh.gameObject);
        }

        /// <summary>
        /// Create the wall mesh surfaces for the room based on point location (Execution for the main Back Wall iterations)
        /// </summary>
        public void CreateWallFaces()
        {
            float lastLength;

            Vector3 last = Vector3.zero;
            Vector3 next = Vector3.zero;
            // This process should adjust the different walls one by one.
            for (int i = 0; i < wallProperties.Count-1; i++)
            {
                //determining the closing wall(s), and recalculationg the wall position and the wall location based on their divisions
                lastLength = Vector3.Distance(wallProperties[i].wallPoints, wallProperties[i + 1].wallPoints);
                last = Vector3.zero;
                next = new Vector3(-lastLength, 0, 0);
                WallSurface(last, next, i);
            }
            //determining the very last closing wall
            //asserting that the last wall connects to the first near wallPoint location, and therefore also re-adjust the wall divisions etc
            lastLength = Vector3.Distance(wallProperties[wallProperties.Count-1].wallPoints, wallProperties[0].wallPoints);
            last = Vector3.zero;
            next = new Vector3(-lastLength, 0, 0);
            WallSurface(last, next, wallProperties.Count - 1);

            // Resets the edit flag set by DeleteWallPoint once all wall faces are rebuilt.
            wasRoomEdited = 0;
        }

        /// <summary>
        /// Param <c>pointA</c>, <c>pointB</c> the head points of the wall segment.
        /// Compound method for creating the wall surfaces (called by CreateWallFaces) and Back/background walls for the current room
        /// <para>Calculates the wall points and what number of divisions the wall will contain</para>
        /// </summary>
        /// <param name="pointA"></param>
        /// <param name="pointB"></param>
        /// <param name="i"></param>
        public void WallSurface(Vector3 pointA, Vector3 pointB, int i)
        {
            //which would be defined in the wall segment array for each segment, (this is as a declaration)
            List<Vector3> WallPoint = new List<Vector3>();
            if (i < wallProperties.Count)
            {
                float lastHeight = 0;
                //Wall division calculation based on height
                
                for (int j = 0; j < wallProperties[i].division.Count; j++)
                {
                    //The height of this division, as a fraction of the ceiling height
                    float newHeight = ceilingHeight * wallProperties[i].division[j];

                    //Asserts for a wall, invert further values, in relation to the very last height value discovered when initializing the list
                    if (j < 1)
                    {
                        WallPoint.Add(pointA);
                    }
                    else
                    {//splits the wall into segments based on every division and the respective 
                        WallPoint.Add(new Vector3(pointA.x, pointA.y + lastHeight, pointA.z));
                    }
                    WallPoint.Add(new Vector3(pointA.x, pointA.y + newHeight, pointA.z));

                    //Asserts for a wall, invert further values, in relation to the very last height value discovered when initializing the list
                    if (j < 1)
                    {
                        WallPoint.Add(pointB);
                    }
                    else {//splits the wall into segments based on every division and the respective wallPointHeight
                        WallPoint.Add(new Vector3(pointB.x, pointB.y + lastHeight, pointB.z));
                    }
                    WallPoint.Add(new Vector3(pointB.x, pointB.y + newHeight, pointB.z));

                    //for the next iteration
                    lastHeight = newHeight;

                    //Create the wall from the wall point lists and the wall material still held by the wallPropContainer
                    ProBuilderMesh wall = CreateMesh(WallPoint, frontWallMat, "Wall" + j.ToString() + backWalls[i].name, "Wall");
                    Transform wallTransform = wall.transform;
                    wallTransform.SetParent(backWalls[i].transform);
                    wall.gameObject.AddComponent<BoxCollider>();
                    //Define the Collider element as a 'RoomSurface' collider.
                    //Note.  this class stores render data for room exporting used in third-party application
                    RoomSurface roomSurface = wall.gameObject.AddComponent<RoomSurface>();
                    // Every band keeps a link to its back wall, which becomes its parent just
                    // above.
                    roomSurface.childObjects.Add(backWalls[i].transform);
                    
                    //Assign the current wall material to the mesh being created, based on wall editor settings.  
                    //The model constructor uses this format for divisions to exert depth and flexibility the the wall editor.
                    if (wallProperties.Count > i && wallProperties[i].divisionMat.Count > j)
                    {
                        // A negative material id means the band is painted with the colour at the
                        // same index rather than textured.
                        if (wallProperties[i].divisionMatIds[j] < 0) {
                            RoomManager.Instance.UpdateWallPaintMaterial(roomSurface, wallProperties[i].divisionColor[j]);
                        } else {
                            // A missing material object is looked up by id and stored back into
                            // wallProperties, so later builds use the cached object.
                            if (wallProperties[i].divisionMat[j] == null)
                            {
                                MaterialTileObject mto = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(wallProperties[i].divisionMatIds[j]);
                                wallProperties[i].divisionMat[j] = mto;
                            }
                            RoomManager.Instance.UpdateWallTexturedMaterial(roomSurface, wallProperties[i].divisionMat[j]);
                        }
                    }
                    else if (wallProperties.Count > i && wallProperties[i].divisionMat.Count > 0)
                    {
                        if (wallProperties[i].divisionMatIds[wallProperties[i].divisionMatIds.Count-1] < 0)
                        {
                            RoomManager.Instance.UpdateWallPaintMaterial(roomSurface, wallProperties[i].divisionColor[wallProperties[i].divisionColor.Count-1]);
                        }
                        else
                        {
                            if (wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count-1] == null)
                            {
                                MaterialTileObject mto = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(wallProperties[i].divisionMatIds[wallProperties[i].divisionMatIds.Count - 1]);
                                wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count-1] = mto;
                            }
                            RoomManager.Instance.UpdateWallTexturedMaterial(roomSurface, wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count - 1]);
                        }
                    }
                    Vector3 p = pointB - pointA;
                    PivotDirection(wallTransform, p, false);
                    // The list is emptied so the next band gets its own four points.
                    WallPoint.Clear();
                }
                //Creates the very top of the wall above the final ceiling height
                //Asserts for a wall, invert further values, in relation to the very last height value discovered when initializing the list
                WallPoint.Add(new Vector3(pointA.x, pointA.y + lastHeight, pointA.z));
                WallPoint.Add(new Vector3(pointA.x, pointA.y + ceilingHeight, pointA.z));
                WallPoint.Add(new Vector3(pointB.x, pointB.y + lastHeight, pointB.z)); 
                WallPoint.Add(new Vector3(pointB.x, pointB.y + ceilingHeight, pointB.z));

                ProBuilderMesh wall2 = CreateMesh(WallPoint, frontWallMat, "Wall" + wallProperties[i].division.Count.ToString() + backWalls[i].name, "Wall");
                wall2.gameObject.AddComponent<BoxCollider>();
                //Define the Collider element as a 'RoomSurface' collider.
                //Note.  this class stores render data for room exporting used in third-party application
                RoomSurface roomSurface2 = wall2.gameObject.AddComponent<RoomSurface>();
                roomSurface2.childObjects.Add(backWalls[i].transform);
                //Assign the current wall material to the mesh being created, based on wall editor settings.  
                //The model constructor uses this format for divisions to exert depth and flexibility the the wall editor.
                if (wallProperties.Count > i && wallProperties[i].divisionMat.Count > 0)
                {
                    if (wallProperties[i].divisionMatIds[wallProperties[i].divisionMatIds.Count-1] < 0)
                    {
                        RoomManager.Instance.UpdateWallPaintMaterial(roomSurface2, wallProperties[i].divisionColor[wallProperties[i].divisionColor.Count-1]);
                    }
                    else
                    {
                        if (wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count-1] == null)
                        {
                            MaterialTileObject mto = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(wallProperties[i].divisionMatIds[wallProperties[i].divisionMatIds.Count - 1]);
                            wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count-1] = mto;
                        }
                        RoomManager.Instance.UpdateWallTexturedMaterial(roomSurface2, wallProperties[i].divisionMat[wallProperties[i].divisionMat.Count - 1]);
                    }
                }
                Transform wallTransform2 = wall2.transform;
                wallTransform2.SetParent(backWalls[i].transform);
                Vector3 relativePos = pointB - pointA;
                PivotDirection(wallTransform2, relativePos, false);
            }
        }

        /// <summary>
        /// Param <c>current</c> represents the current loop of the current wall divisions of the lastLength of the wall
        /// <para>supplemental math method for determining wall divisions based on length</para>
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public float WallDivisions(int current)
        {
            // Returns the height of the last division only, as ceilingHeight times its fraction,
            // or 0 for an unknown index or no divisions.
            float division = 0;
            
            if (current < wallProperties.Count)
            {
                for (int i = 0; i < wallProperties[current].division.Count; i++)
                {
                    division = ceilingHeight * wallProperties[current].division[i];
                }
            }
            return division;
        }
        #endregion CONSTRUCT ALL MESH SURFACES (FLOOR, CEILING, WALLS) + HELPER METHODS

        #region BACK WALLS AND NORMAL CALC
        /// <summary>
        /// Method to clear and assemble each Backwall mesh and assign the apropriate mesh data
        /// </summary>
        public void CreateAllBackWalls()
        {
            float lastLength;
            List<Vector3> wallPoints = new List<Vector3>();
            //first we need to get the line length for all but last to create the wall
            //i.e each individual wall point is a vertex head origin for a background wall
            for (int i = 0; i < wallProperties.Count - 1; i++)
            {
                lastLength = Vector3.Distance(wallProperties[i].wallPoints, wallProperties[i + 1].wallPoints);
                wallPoints.Add(Vector3.zero);
                wallPoints.Add(new Vector3(-lastLength, 0, 0));
                CreateBackWall(wallPoints, i);
                wallPoints.Clear();
            }
            //For the last backwall segment, which connects the first point to the last
            lastLength = Vector3.Distance(wallProperties[wallProperties.Count-1].wallPoints, wallProperties[0].wallPoints);
            wallPoints.Add(Vector3.zero);
            wallPoints.Add(new Vector3(-lastLength, 0, 0));
            CreateBackWall(wallPoints, wallProperties.Count - 1);
            wallPoints.Clear();
        }

        /// <summary>
        /// Main execution for constructing back / background wall meshes
        /// </summary>
        /// <param name="points"></param>
        /// <param name="id"></param>
        public void CreateBackWall(List<Vector3> points, int id)
        {
            backWallPoints.Clear();

            List<Vector3> capPoints = new List<Vector3>();

            // We need to seal the gap between the wall of different angles, therefore internal faces
            // need to be created. This normal vector is to determina the normal vector of each wall.
            // Therefore also the new face can be attached perpendicularly, as the wall 
            Vector3 normal = Vector3.zero;
            int intersectingDistanceCurrent = id;

            for (int i = points.Count - 1; i > 0; i--)
            {
                // The next index wraps to 0 at the last wall, matching the closed loop in
                // IntersectingPointCalculation.
                int intersectingDistanceIndex = id + 1;

                //To adjust and to calculate the intersecting line between two walls with different angles,
                //there will be other ways to realize it (getting shorter by changing the wall position)
                if (intersectingDistanceIndex > IntersectingDistance.Count - 1) {
                    intersectingDistanceIndex = 0;
                }

                // Vertices are added as bottom/top pairs: inner end, outer end, outer start, inner
                // start. This makes a strip of three quads: the end face, the back face and the
                // start face.
                backWallPoints.Add(points[i]);
                backWallPoints.Add(new Vector3(points[i].x, points[i].y + ceilingHeight, points[i].z));

                Vector3 LastUpN = Vector3.Cross(points[i] - points[i - 1], Vector3.up).normalized * backWallDistance + points[i];
                // The outer corners are moved along local x by this corner's and the next corner's
                // IntersectingDistance, so thick walls meet at corners without overlapping.
                backWallPoints.Add(new Vector3(LastUpN.x - IntersectingDistance[intersectingDistanceIndex], LastUpN.y, LastUpN.z));
                backWallPoints.Add(new Vector3(LastUpN.x - IntersectingDistance[intersectingDistanceIndex], LastUpN.y + ceilingHeight, LastUpN.z));

                Vector3 NowUpN = Vector3.Cross(points[i] - points[i - 1], Vector3.up).normalized * backWallDistance + points[i-1];
                backWallPoints.Add(new Vector3(NowUpN.x + IntersectingDistance[intersectingDistanceCurrent], NowUpN.y, NowUpN.z));
                backWallPoints.Add(new Vector3(NowUpN.x + IntersectingDistance[intersectingDistanceCurrent], NowUpN.y + ceilingHeight, NowUpN.z));

                backWallPoints.Add(points[i - 1]);
                backWallPoints.Add(new Vector3(points[i - 1].x, points[i - 1].y + ceilingHeight, points[i - 1].z));

                // The cap points pair the inner and outer top edges so the cap closes the top of
                // the wall between them.
                capPoints.Add(new Vector3(points[i - 1].x, points[i - 1].y + ceilingHeight, points[i - 1].z));
                capPoints.Add(new Vector3(NowUpN.x + IntersectingDistance[intersectingDistanceCurrent], NowUpN.y + ceilingHeight, NowUpN.z));
                capPoints.Add(new Vector3(points[i].x, points[i].y + ceilingHeight, points[i].z));
                capPoints.Add(new Vector3(LastUpN.x - IntersectingDistance[intersectingDistanceIndex], LastUpN.y + ceilingHeight, LastUpN.z));

                normal = points[i-1] - points[i];
            }

            //to handle the potential intersecting issues, walls will be combined after they have been built.
            ProBuilderMesh[] BackWallBuildArray =
            {
                CreateMesh(backWallPoints, backWallMat, "BackWall"+ id.ToString(), "Untagged"),
                CreateMesh(capPoints, backWallMat, "cap", "Untagged", false)
            };
            // The cap is merged into the back wall mesh, then its own object is destroyed.
            CombineMeshes.Combine(BackWallBuildArray, BackWallBuildArray[0]);
            Destroy(BackWallBuildArray[1].gameObject);

            //Adds the combined back wall to the back wall list
            backWalls.Add(BackWallBuildArray[0].gameObject);
            BackWallBuildArray[0].transform.SetParent(roomCreationLocation.transform);
            // The collider starts disabled; BackWallColliders turns it on where wall points can be
            // added on back walls.
            BackWallBuildArray[0].gameObject.AddComponent<BoxCollider>().enabled = false;
            BackWallBuildArray[0].gameObject.tag = "BackWall";

            PivotDirection(BackWallBuildArray[0].transform, normal, true);
        }

        /// <summary>
        /// The keystone method for constructing each individual mesh surface on demand (floor, ceiling, backwalls, etc)
        /// </summary>
        /// <param name="points"> the wall points for the current surface</param>
        /// <param name="mat"> the material for this mesh surface</param>
        /// <param name="meshName"> a custom name or identifier for the mesh being created</param>
        /// <param name="tag">the section of the surface being created</param>
        /// <param name="addToSurfaceMesh"></param>
        /// <returns></returns>
        public ProBuilderMesh CreateMesh(List<Vector3> points, Material mat, string meshName, string tag = "Untagged", bool addToSurfaceMesh = true)
        {
            // Points must come in bottom/top pairs along the strip, with the two top points of one
            // quad reused as the bottom of the next, or the faces will cross.
            int[] WallQuad = CreateQuadFaces(points);
            Face[] WQuadFace = new Face[] { new Face(WallQuad) };
            ProBuilderMesh CreateQuadWalls = ProBuilderMesh.Create(points, WQuadFace);
            // The single face built from the strip is split into triangles before Refresh so the
            // renderer gets plain triangle data.
            SurfaceTopology.ToTriangles(CreateQuadWalls, CreateQuadWalls.faces);
            CreateQuadWalls.Refresh();
            CreateQuadWalls.gameObject.name = meshName;
            CreateQuadWalls.gameObject.tag = tag;
            // Every mesh built here goes on the RoomWithCutout layer, including back walls and wall bands.
            CreateQuadWalls.gameObject.layer = (int)Layer.RoomWithCutout;
            CreateQuadWalls.gameObject.GetComponent<Renderer>().material = mat;

            // Caps pass false so they are not put into meshSurfaces; they are destroyed once
            // merged into their back wall.
            if (addToSurfaceMesh)
                meshSurfaces.Add(CreateQuadWalls.gameObject);
            return CreateQuadWalls;
        }

        /// <summary>
        /// Helper method calculating the pivot rotation of a mesh from its direction.
        /// The transform itself is left as it is; the walls are oriented by ReorientWalls
        /// </summary>
        /// <param name="thisTransform"></param>
        /// <param name="relativePos"></param>
        /// <param name="inverse"></param>
        public void PivotDirection(Transform thisTransform, Vector3 relativePos, bool inverse = false)
        {
            // relativePos must not be zero, or LookRotation gives the identity with a log message.
            Quaternion directRot = Quaternion.LookRotation(relativePos, Vector3.up);
            float invert = 90;
            if (inverse)
            {
                invert = -90;
            }
            Quaternion pivotRot = directRot * Quaternion.Euler(0f, invert, 0f);
        }

        #endregion BACK WALLS AND NORMAL CALC

        #region GETTERS AND UPDATERS
        /// <summary>
        /// Use for parsing legacy room definition structure 
        /// <para> This method uses legacy room structure type format for loading tasks that use it</para>
        /// </summary>
        /// <param name="roomDef"> the legacy room definition</param>
        public void PopulateWallPoints(RoomDefinition roomDef)
        {
            wallProperties.Clear();
            for (int i = 0; i < roomDef.wallProperties.Count; i++)
            {
                wallProperties.Add(roomDef.wallProperties[i]);
            }
            // A ceiling colour with zero alpha is treated as unset and replaced by the default
            // wall colour.
            this.roomDefCeilingColor = roomDef.ceilingColor.a == 0 ? RoomManager.Instance.defaultWallColour : roomDef.ceilingColor;
            this.roomDefCeilingMat = roomDef.ceilingMat;
            this.roomDefCeilingMatId = roomDef.ceilingMatId;

            this.floorMat = roomDef.floorMat;
            this.floorMatId = roomDef.floorMatId;
            Debug.Log("RePopulatedWallPoint");
        }

        /// <summary>
        /// Param: <c>worldLocation</c> current calculated position 
        /// <para> Param: <c>hitObj</c>is the raycast, vr controller, or editor UI hit location </para>
        /// 
        /// Main method for adding a new wall point
        /// </summary>
        /// <param name="worldLocation"></param>
        /// <param name="hitObj"></param>
        public void AddWallPoint(Vector3 worldLocation, Transform hitObj)
        {
            Vector3 tmpWallPoint = new Vector3();
            // New points are flattened to y 0 so every wall point lies on the floor plane.
            tmpWallPoint = new Vector3(worldLocation.x, 0, worldLocation.z);
            for (int i = 0; i < backWalls.Count; i++)
            {
                if (backWalls[i].transform == hitObj)//search out the hit location
                {
                    // The new point copies the bands, materials and trims of the wall it splits
                    // and is placed right after that wall's start point.
                    WallProperties tmpWallProp = new WallProperties(wallProperties[i]);
                    tmpWallProp.wallPoints = tmpWallPoint;

                    wallProperties.Insert(i + 1, tmpWallProp);
                    UIRoomEditor.instance.CreateMarker(i + 1, tmpWallProp, true);
                    UIRoomEditor.instance.SortFollowPoints();
                }
            }
            // Rebuilt without the ceiling; back wall colliders are turned back on so more points
            // can be added.
            CreateRoom(editMode: false);
            BackWallColliders(true);
        }

        /// <summary>
        /// Method handles for the re-creation of a previously destroyed wall point
        /// <para><c>Reinsert</c> into the wallProperties list</para>
        /// </summary>
        /// <param name="worldLocation"> the current calculated position </param>
        /// <param name="hitObj"> vr raycast, editor raycast or vr controller hit object</param>
        /// <param name="id">the last array index </param>
        public void ReAddWallPoint(Vector3 worldLocation, Transform hitObj, int id) {
            Vector3 tmpWallPoint = new Vector3();
            tmpWallPoint = new Vector3(worldLocation.x, 0, worldLocation.z);
            for (int i = 0; i < backWalls.Count; i++)
            {
                //update the position of the tmp wallPoint located at i index in the array
                if (backWalls[i].transform == hitObj)
                {
                    WallProperties tmpWallProp = new WallProperties(wallProperties[i]);
                    tmpWallProp.wallPoints = tmpWallPoint;

                    //Call for the wall point creation marker, asserting for the last entry in array
                    wallProperties.Insert(id, tmpWallProp);
                    UIRoomEditor.instance.ReCreateMarker(id, tmpWallPoint);
                    UIRoomEditor.instance.SortFollowPoints();
                }
            }

            //recalculate the room
            CreateRoom(editMode: false);
            BackWallColliders(true);
        }

        /// <summary>
        /// Param: <c>hitObj</c> - used to traverse the wall array and find the same instance type
        /// <para> Getter method to fetch floats</para>
        /// </summary>
        /// <param name="hitObj"></param>
        /// <returns></returns>
        public List<float> GetWallDivisions(Transform hitObj)
        {
            for (int i = 0; i < backWalls.Count; i++)
            {
                if (backWalls[i].transform == hitObj)
                {
                    return wallProperties[i].division;
                }
            }
            return null;
        }

        /// <summary>
        /// Getter for the top and bottom trim settings of the hit wall
        /// </summary>
        /// <param name="hitObj"></param>
        /// <returns></returns>
        public (bool, bool) GetTrims(Transform hitObj)
        {
            bool topTrim = false, bottomTrim = false;
            for (int i=0;i< backWalls.Count; i++)
            {
                if (backWalls[i].transform == hitObj)
                {
                    topTrim = wallProperties[i].trimTop;
                    bottomTrim = wallProperties[i].trimBottom;
                }
            }
            return (topTrim, bottomTrim);
        }

        /// <summary>
        /// Param: <c>hitObj</c> ray/VR drag controller hit position
        /// <para>Setter method for updating the wall divisions </para>
        /// </summary>
        /// <param name="divisions">  the altered divisions </param>
        /// <param name="hitObj"> the ray/VR drag controller hit position</param>
        public void SetWallDivision(List<float> divisions, Transform hitObj, bool trimTop, bool trimBottom)
        {
            //assign the given wall wall division to the wallPointsProperty array
            for (int i = 0; i < backWalls.Count; i++)
            {
                if (backWalls[i].transform == hitObj)
                {
                    // The wall at index i is changed through the array. WallProperties appears to
                    // be a reference type, since its fields are set through list entries
                    // elsewhere, so this copy refers to the same objects.
                    WallProperties[] tmpWallPropertyUpdate = wallProperties.ToArray();
                    tmpWallPropertyUpdate[i].division = divisions;
                    tmpWallPropertyUpdate[i].trimTop = trimTop;
                    tmpWallPropertyUpdate[i].trimBottom = trimBottom;
                    wallProperties = new List<WallProperties>(tmpWallPropertyUpdate);
                    Debug.Log(string.Format("Set wall divisions: {0}, top:{1}, bottom:{2}", divisions.Count, trimTop, trimBottom));
                }
            }

            //From 3D scene 
            //do not shut off the back wall colliders --> reused method maybe for different editor setting
            //otherwise turn off during 2D task creator mode
            CreateRoom(!(StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D)));
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                BackWallColliders(true);
            }
        }

        /// <summary>
        /// Setter for updating a walls location
        /// </summary>
        /// <param name="id"> the wallPointsID</param>
        /// <param name="newLocation">the updated position</param>
        public void UpdateWallPointLocation(int id, Vector3 newLocation)
        {
            // Only the stored point is changed; the room is not rebuilt until CreateRoom is
            // called.
            this.wallProperties[id].wallPoints = newLocation;
        }
        
        /// <summary>
        /// Removes a current wall Point from the wall point array
        /// </summary>
        /// <param name="id"> the ArrayIndex of the item being removed</param>
        public void DeleteWallPoint(int id)
        {
            // Removing a point joins its two neighbouring walls into one wall that keeps the
            // earlier wall's settings.
            wallProperties.RemoveAt(id);
            newPointIndex = id;
            wasRoomEdited = 2; //flagging for a wall deleted edit
            CreateRoom(editMode: false);
            BackWallColliders(true);
            UIRoomEditor.instance.SortFollowPoints();
        }

        /// <summary>
        /// for toggling the back wall and VR colliders
        /// <para>used for the VR task creator tool</para>
        /// </summary>
        /// <param name="state"></param>
        public void BackWallColliders(bool enable)
        {
            foreach (GameObject wall in backWalls)
            {
                wall.GetComponent<BoxCollider>().enabled = enable;
            }
        }

        /// <summary>
        /// Moves the wall Decor off the walls onto the room manager, recreating any that were deleted
        /// </summary>
        private void DisplaceWallDecor()
        {
            for (int i = 0; i < this.wallProperties.Count; i++)
            {
                for (int j = 0; j < this.wallProperties[i].wallDecor.Count; j++)
                {
                    if (this.wallProperties[i].wallDecor[j] == null)
                    {
                        //it has been deleted from room. recreate it.
                        GameObject tmpPrefab = Instantiate(RoomManager.Instance.wallDecorPrefabs.Find(x => string.Equals(x.GetComponent<WallDecorType>().type.ToString(), this.wallProperties[i].wallDecorTypes[j]))) as GameObject;
                        this.wallProperties[i].wallDecor[j] = tmpPrefab;
                    }
                    this.wallProperties[i].wallDecor[j].transform.SetParent(RoomManager.Instance.transform);
                }
            }
        }

        /// <summary>
        /// Variation of the badkwards DisplaceWallDecor() method,
        /// handles updating the decor object array, so that the wall decor will be referenced to the correct position and datavalues
        /// </summary>
        private void ApplyWallDecor(bool skipLights = false)
        {
            // Decor is read per back wall index, so wallProperties must have at least as many
            // entries as backWalls.
            for (int i = 0; i < this.backWalls.Count; i++)
            {
                for (int j = 0; j < this.wallProperties[i].wallDecor.Count; j++)
                {
                    if (this.wallProperties[i].wallDecor[j] == null)
                    {
                        //it has been deleted from room. recreate it.
                        GameObject tmpPrefab = Instantiate(RoomManager.Instance.wallDecorPrefabs.Find(x => string.Equals(x.GetComponent<WallDecorType>().type.ToString(), this.wallProperties[i].wallDecorTypes[j]))) as GameObject;
                        this.wallProperties[i].wallDecor[j] = tmpPrefab;
                    }
                    this.wallProperties[i].wallDecor[j].transform.SetParent(this.backWalls[i].transform);
                    // Decor is placed at its saved local position with zero local rotation, so it
                    // faces the same way as the back wall.
                    this.wallProperties[i].wallDecor[j].transform.localEulerAngles = Vector3.zero;
                    this.wallProperties[i].wallDecor[j].transform.localPosition = this.wallProperties[i].wallDecorLocalPos[j];
                }
            }
            if (skipLights)
            {
                return;
            }
            // Lights are created only while there are fewer light objects than light entries.
            // After ClearAll the list is empty, so every light is recreated.
            if (this.lightObjects.Count < 1)
            {
                this.lightObjects = new List<GameObject>();
            }
            for (int i = 0; i < this.lights.Count; i++)
            {
                if (this.lightObjects.Count < this.lights.Count)
                {
                    //new sconse. create it
                    GameObject newLight = Instantiate<GameObject>(RoomManager.Instance.wallDecorPrefabs.Find(x => x.GetComponent<WallDecorType>().type == WALL_DECOR_TYPE.Light), this.roomCreationLocation);
                    this.lightObjects.Add(newLight);
                    
                    //apply light data
                    CustomLightData clData = newLight.GetComponent<CustomLightData>();

                    // The default light is placed at the floor centre at ceiling height, and its
                    // new position is written back into lights.
                    if (lights[i].isDefaultLight)
                    {
                        //get center of floor
                        Vector3 fPos = GetCenterOfFloor();
                        //set it
                        newLight.transform.position = new Vector3() { x = fPos.x, y = RoomManager.Instance.currentRoomDefinition.ceilingHeight, z = fPos.z };
                        //update the lightdata
                        clData.customLight.lightPosition = newLight.transform.position;
                        //tell the room def
                        this.lights[i] = new RoomDefinition.CustomLight(clData.customLight);
                    }
                    else
                    {
                        // Other lights keep their saved x and z but are always set to the current
                        // ceiling height.
                        newLight.transform.position = new Vector3() { x = lights[i].lightPosition.x, y = RoomManager.Instance.currentRoomDefinition.ceilingHeight, z = lights[i].lightPosition.z };
                        clData.SetCustomLight(this.lights[i]);
                    }
                }
            }
        }

        public void RecordSurfaceMaterials()
        {
            if (this.floorRenderer != null)
            {
                this.floorMat = this.floorRenderer.GetComponent<RoomSurface>().assignedMaterial;
                this.floorMatId = this.floorRenderer.GetComponent<RoomSurface>().assignedMaterial.materialId;
            }
            if (this.ceilingRenderer != null)
            {
                this.roomDefCeilingMat = this.ceilingRenderer.GetComponent<RoomSurface>().assignedMaterial;
                this.ceilingMat = this.ceilingRenderer.material;
                this.roomDefCeilingColor = this.ceilingMat.GetColor("_BaseColor");
                
                if (this.ceilingRenderer.GetComponent<RoomSurface>().assignedMaterial != null)
                {
                    this.roomDefCeilingMatId = this.ceilingRenderer.GetComponent<RoomSurface>().assignedMaterial.materialId;
                }
                else
                {
                    this.roomDefCeilingMatId = -1;
                }
            }

            // Rebuilds each wall's band lists from the live RoomSurface children in child order,
            // one entry for each band and the top piece. An unset material gives id -1, which
            // later means painted.
            for (int i = 0; i < this.backWalls.Count; i++)
            {
                if (this.backWalls.Count <= 0)
                {
                    //catch a runtime error. sometimes user does things too fast.
                    //skip this loop
                    return;
                }
                else
                {
                    this.wallProperties[i].divisionMat.Clear();
                    this.wallProperties[i].divisionMatIds.Clear();
                    this.wallProperties[i].divisionColor.Clear();

                    RoomSurface[] rs = this.backWalls[i].GetComponentsInChildren<RoomSurface>();
                    for (int j = 0; j < rs.Length; j++)
                    {
                        this.wallProperties[i].divisionMat.Add(rs[j].assignedMaterial);
                        this.wallProperties[i].divisionColor.Add(rs[j].assignedColor);
                        if (rs[j].assignedMaterial != null)
                        {
                            this.wallProperties[i].divisionMatIds.Add(rs[j].assignedMaterial.materialId);
                        }
                        else
                        {
                            this.wallProperties[i].divisionMatIds.Add(-1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Handles updating and assigning the wall decor transform location
        /// 
        /// </summary>
        /// <param name="wallDecor">the wall decor to be evaluated by the main method</param>
        public void AddWallDecor(GameObject wallDecor)
        {
            for (int i = 0; i < backWalls.Count; i++)
            {
                if (this.backWalls[i].transform == wallDecor.transform.parent)
                {
                    this.wallProperties[i].wallDecor.Add(wallDecor);
                    this.wallProperties[i].wallDecorTypes.Add(wallDecor.GetComponent<WallDecorType>().type.ToString());
                    this.wallProperties[i].wallDecorLocalPos.Add(wallDecor.transform.localPosition);
                }
            }
            if (wallDecor.GetComponent<WallDecorType>().type == WALL_DECOR_TYPE.Light)
            {
                //If it already exists try removing it
                //this will update it with updated values
                int index = this.lightObjects.FindIndex(x => x == wallDecor);
                if (index > -1)
                {
                    this.lightObjects.RemoveAt(index);
                    this.lights.RemoveAt(index);
                }
                //not null, add data
                //we're adding a light, in the case of deleting one of the lights we need to be ready to rebuild that data
                lightObjects.Add(wallDecor);
                CustomLightData clData = wallDecor.GetComponent<CustomLightData>();
                
                // The saved light position is taken from the decor's world position at the time it
                // is added.
                lights.Add(new RoomDefinition.CustomLight(
                    wallDecor.transform.position,
                    clData.customLight.lightIntensity,
                    clData.customLight.lightTemperature,
                    clData.customLight.lightColor,
                    clData.customLight.lightTemperatureSetting
                ));

                //Update this task light data
                RoomManager.Instance.UpdateCurrentRoomDefinition(
                    wallProperties,
                    roomDefCeilingColor,
                    roomDefCeilingMat,
                    roomDefCeilingMatId,

                    this.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial,
                    this.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial.materialId,
                    backWallDistance,
                    ceilingHeight,
                    UIRoomEditor.instance.dimensions,
                    lights
                );
            }
        }

        /// <summary>
        /// Helper method for when a user deletes a loaded wall decor object in this task scene.
        /// Parse the internal variables and updates the appropriate revelant data based on indexing
        /// </summary>
        /// <param name="wallDecor">the wall decor GameObject with its relevant data</param>
        public void RemoveWallDecor(GameObject wallDecor)
        {
            for (int i = 0; i < wallProperties.Count; i++)
            {
                for (int j = 0; j < wallProperties[i].wallDecor.Count; j++)
                {
                    if (wallProperties[i].wallDecor[j] == wallDecor)
                    {
                        // Remove takes out the first matching type string and the first equal
                        // position, which need not be entry j when two decor items share a type or
                        // position.
                        wallProperties[i].wallDecor.Remove(wallDecor);
                        wallProperties[i].wallDecorTypes.Remove(wallDecor.GetComponent<WallDecorType>().type.ToString());
                        wallProperties[i].wallDecorLocalPos.Remove(wallProperties[i].wallDecorLocalPos[j]);
                    }
                }
            }
            //Remove lights as well, as a double check
            int index = this.lightObjects.FindIndex(x => x == wallDecor);
            if (index > -1)
            {
                this.lightObjects.RemoveAt(index);
                this.lights.RemoveAt(index);
            }
        }

        /// <summary>
        /// Helper method for the wall decor interpolate technique.
        /// This method fetches the wall position in a Vector2, specifically to compare the normals during execution
        /// </summary>
        /// <param name="backWall"></param>
        public (Vector2, Vector2) GetWallPoints(GameObject backWall)
        {
            (Vector2, Vector2) backWallPos = (new Vector2(), new Vector2());
            for (int i = 0; i < backWalls.Count; i++)
            {
                if (backWalls[i] == backWall)
                {
                    // The last back wall pairs its point with the first point, closing the loop as
                    // the walls do.
                    if (i < backWalls.Count - 1)
                    {
                        Vector2 wallpoints1 = new Vector2(wallProperties[i].wallPoints.x, wallProperties[i].wallPoints.z);
                        Vector2 wallpoints2 = new Vector2(wallProperties[i+1].wallPoints.x, wallProperties[i+1].wallPoints.z);
                        backWallPos = (wallpoints1, wallpoints2);
                    }
                    else
                    {
                        Vector2 wallpoints1 = new Vector2(wallProperties[i].wallPoints.x, wallProperties[i].wallPoints.z);
                        Vector2 wallpoints2 = new Vector2(wallProperties[0].wallPoints.x, wallProperties[0].wallPoints.z);
                        backWallPos = (wallpoints1, wallpoints2);
                    }
                }
            }
            // A wall not in the list gives two zero vectors.
            return backWallPos;
        }
        #endregion GETTERS AND UPDATERS
        #endregion METHODS
    }
}
