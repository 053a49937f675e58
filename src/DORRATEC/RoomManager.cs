/*
 * Holds the room definitions in three lists (spec, project and default) and keeps the one
 * currently shown in currentRoomDefinition. It builds the live room from a chosen definition
 * through MeshCreator and UIRoomEditor. Definitions are copied with a JsonUtility round trip
 * before they are loaded, so editing the live room works on a separate RoomDefinition instance.
 * Click events select room surfaces, and the tile and paint events change those surfaces and write
 * the results back into currentRoomDefinition. Any change to the lists is pushed to
 * SpecSceneManager and ProjectConfigManager by UpdateConfigs, which also shows the sync panel.
 * SaveRoomTemplatesRemotely uploads the changes later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORRATEC;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using UnityEngine.XR.Interaction.Toolkit;

namespace DORRATEC
{
    public class RoomManager : MonoBehaviour
    {

        public UIManager uiManager;
        public UITabsMaterialManager uITabsMaterialManager;
        /// <summary>
        /// Set by the click and double-click handlers. The tile and paint handlers apply their
        /// change to this object.
        /// </summary>
        public GameObject selectedObject;
        public Material whitePaintMaterial;
        
        public Material whitePaintCutoutMaterial;
        public Camera thumbnailCamera;

        /// <summary>
        /// ClearRoomMaterials clears the surfaces of this template, not the surfaces of
        /// currentRoomTemplate.
        /// </summary>
        public RoomTemplate initialRoomTemplate;
        /// <summary>
        /// Its first surface's collider bounds frame the thumbnail camera, and Update refreshes its
        /// surface visibility every frame.
        /// </summary>
        public RoomTemplate currentRoomTemplate;
        /// <summary>
        /// The source that CreateNewRoomDefinition copies. It is read through JSON, so it is never
        /// modified.
        /// </summary>
        public RoomDefinition initialRoomDefiniton;

        [FormerlySerializedAs("roomDefinition")]
        [SerializeField] public List<RoomDefinition> specRoomDefinitions = new List<RoomDefinition>();
        public List<RoomDefinition> projectRoomDefinitions = new List<RoomDefinition>();
        /// <summary>
        /// SetProjectTemplatesToDefault copies these into projectRoomDefinitions.
        /// </summary>
        public List<RoomDefinition> defaultRoomDefinitions = new List<RoomDefinition>();
        public RoomDefinition currentRoomDefinition;
        

        public Camera mainCamera;
        public WallDecorPlacer wallDecorPlacer;
        public List<GameObject> wallDecorPrefabs;
        
        public MaterialTileObject defaultFloorMaterial;
        public Color defaultWallColour;

        private static RoomManager instance;

        /// <summary>
        /// Lazily finds the scene instance if Awake has not set it yet, so early callers still get
        /// a reference.
        /// </summary>
        public static RoomManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<RoomManager>();
                }

                return instance;
            }
        }

        public RoomTemplate savedRoomTemplate;
        
        [Header("VR")]
        public TeleportationArea_NoRotation teleportArea;
        public XRInteractionManager interactionManager;
        public XRInteractionManager interactionManager_Temp;

        public Sprite test;
        
        private void Awake()
        {
            instance = this;
            whitePaintMaterial.color = Color.white;
        }

        void OnEnable()
        {
            EventManager.ClickEvent += OnClickEventHandler;
            EventManager.DoubleClickEvent += OnDoubleClickEventHandler;
            UITabsMaterialManager.OnMaterialTileSelected += OnMaterialTileSelected;
            UITabsMaterialManager.OnPaintTileSelected += OnPaintTileSelected;
            
            // Unlike OnDisable, this does not null-check StateManager.Instance, so StateManager
            // must exist when this component is enabled.
            StateManager.Instance.OnStateEnterCallback += ClearRoomMaterials;
        }

        void OnDisable()
        {
            EventManager.ClickEvent -= OnClickEventHandler;
            EventManager.DoubleClickEvent -= OnDoubleClickEventHandler;
            UITabsMaterialManager.OnMaterialTileSelected -= OnMaterialTileSelected;
            UITabsMaterialManager.OnPaintTileSelected -= OnPaintTileSelected;

            if (StateManager.Instance != null)
            {
                StateManager.Instance.OnStateEnterCallback -= ClearRoomMaterials;
            }
        }
        
        /// <summary>
        /// Replaces the teleport colliders with only the given floor. The area ends up using
        /// interactionManager, which is assigned right after interactionManager_Temp.
        /// </summary>
        public void AddFloorColliderToTeleportArea(Collider floorCollider)
        {
            teleportArea.colliders.Clear();
            teleportArea.colliders.Add(floorCollider);
            teleportArea.interactionManager = interactionManager_Temp;
            teleportArea.interactionManager = interactionManager;
        }
        
        // Set Given RoomDefinition As Current Room
        private void SetRoomDefinitionAsRoom(RoomDefinition roomdef, bool createRoom = true)
        {
            // Pushes the definition's settings into MeshCreator and UIRoomEditor. The lights are
            // copied into a new list, so later changes in MeshCreator do not alter roomdef's list.
            // currentRoomDefinition becomes roomdef itself, so callers pass JSON copies. With
            // createRoom false it stops once the state is loaded, and the caller builds the mesh.
            // Otherwise a 3D room is created, except in RoomEdit2D, where the 2D editor is
            // re-initialised instead.
            MeshCreator.instance.backWallDistance = roomdef.wallThickness;
            MeshCreator.instance.ceilingHeight = roomdef.ceilingHeight;
            MeshCreator.instance.lights = new List<RoomDefinition.CustomLight>(roomdef.lights);
            // Set up room editor variables
            UIRoomEditor.instance.dimensions = roomdef.snappingValue;

            MeshCreator.instance.PopulateWallPoints(roomdef);
            UIRoomEditor.instance.roomName = roomdef.roomName;

            currentRoomDefinition = roomdef;

            if (!createRoom)
                return;
            
            if (!StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                MeshCreator.instance.CreateRoom(true, false, false);
            }
            else
            {
                UIRoomEditor.instance.Init();
            }
        }
        
        public void UpdateCurrentRoomDefinition(List<WallProperties> wallProperties, Color ceilingColor,
            MaterialTileObject ceilingMat, int ceilingMatId,
            MaterialTileObject floorMat, int floorMatId, 
            float wallThickness, float ceilingHeight, float snappingValue, List<RoomDefinition.CustomLight> lights)
        {
            // Both lists are copied, so later edits to MeshCreator's lists do not reach the
            // definition. currentRoomDefinition must not be null here.
            currentRoomDefinition.wallProperties = new List<WallProperties>(wallProperties);
            currentRoomDefinition.ceilingColor = ceilingColor;
            currentRoomDefinition.ceilingMat = ceilingMat;
            currentRoomDefinition.ceilingMatId = ceilingMatId;
            currentRoomDefinition.floorMat = floorMat;
            currentRoomDefinition.floorMatId = floorMatId;
            currentRoomDefinition.wallThickness = wallThickness;
            currentRoomDefinition.ceilingHeight = ceilingHeight;
            currentRoomDefinition.snappingValue = snappingValue;
            currentRoomDefinition.lights = new List<RoomDefinition.CustomLight>(lights);
            Debug.Log($"{lights.Count} lights added to current room definition");
        }

        public void OverrideWithCurrentRoomDefinition(Sprite icon, bool isSavingToProject = false)
        {
            // Replaces the entry whose roomId matches the current one in the chosen list. If there
            // is no match, it saves as a new entry and returns early; SaveAsNewRoomDefinition runs
            // UpdateConfigs itself, so it does not run twice.
            string defId = currentRoomDefinition.roomId;
            if (isSavingToProject)
            {
                int indexToEdit = projectRoomDefinitions.FindIndex(x => string.Equals(x.roomId, defId));
                if (indexToEdit < 0)
                {
                    SaveAsNewRoomDefinition(icon, isSavingToProject);
                    return;
                }
                // The stored entry is a new RoomDefinition built from the current one with the
                // given icon.
                projectRoomDefinitions[indexToEdit] = new RoomDefinition(currentRoomDefinition, icon);
            }
            else
            {
                int indexToEdit = specRoomDefinitions.FindIndex(x => string.Equals(x.roomId, defId));
                if (indexToEdit < 0)
                {
                    SaveAsNewRoomDefinition(icon);
                    return;
                }
                specRoomDefinitions[indexToEdit] = new RoomDefinition(currentRoomDefinition, icon);
            }
            UpdateConfigs();
        }

        public void DeleteRoomDefinition(string defId)
        {
            // A spec entry is removed with no permission check. A project entry is removed only
            // when a current project exists and the user is its creator or a listed collaborator.
            // Otherwise the method returns with nothing changed and UpdateConfigs is not called.
            int indexForRemoval = specRoomDefinitions.FindIndex(x => string.Equals(x.roomId, defId));
            if (indexForRemoval < 0)
            {
                indexForRemoval = projectRoomDefinitions.FindIndex(x => string.Equals(x.roomId, defId));
                if (indexForRemoval < 0)
                {
                    return;
                }
                
                var project = ProjectConfigManager.Instance.currentProject;
                if (project == null)
                {
                    return;
                }

                var currentEmail = UIManager.Instance.remoteDataService.GetEmail();
                var currentUserId = UIManager.Instance.remoteDataService.GetUserId();
                
                var isAdmin = false;
                if (project?.createdBy.user.id == currentUserId)
                {
                    isAdmin = true;
                }
                else
                {
                    // Collaborators are matched by email, while the creator is matched by user id.
                    foreach (var collaborator in project?.collaborators)
                    {
                        if (string.Equals(collaborator.email, currentEmail))
                        {
                            isAdmin = true;
                            break;
                        }
                    }
                }
                
                if (isAdmin)
                {
                    projectRoomDefinitions.RemoveAt(indexForRemoval);
                }
                else
                {
                    return;
                }
            }
            else
            {
                specRoomDefinitions.RemoveAt(indexForRemoval);
            }

            UpdateConfigs();
            
            uiManager.PopulateRoomTemplatesUI();
        }

        public void CreateNewRoomDefinition()
        {
            // Two independent copies of the initial definition are made. SetRoomDefinitionAsRoom
            // then points currentRoomDefinition at the second copy before the state switches to
            // the 2D editor.
            var jsonRoomDef = JsonUtility.ToJson(initialRoomDefiniton);
            var savedRoomDef = JsonUtility.FromJson<RoomDefinition>(jsonRoomDef);
            currentRoomDefinition = savedRoomDef;
            var copiedRoomDef = JsonUtility.FromJson<RoomDefinition>(jsonRoomDef);
            
            SetRoomDefinitionAsRoom(copiedRoomDef, true);
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit2D);
        }

        public void SaveAsNewRoomDefinition(Sprite icon, bool isSavingToProject = false)
        {
            // The copy has its roomId cleared to an empty string before it is added.
            var json = JsonUtility.ToJson(currentRoomDefinition);
            var copiedRoomDef = JsonUtility.FromJson<RoomDefinition>(json);
            
            copiedRoomDef.roomId = "";
            
            if (isSavingToProject)
            {
                projectRoomDefinitions.Add(copiedRoomDef);
                // UpdateConfigs runs before the entry is read back from the list. The icon copy
                // and the id lookup therefore see the list as it stands after the config update.
                UpdateConfigs();
                projectRoomDefinitions[projectRoomDefinitions.Count-1] = new RoomDefinition(projectRoomDefinitions[projectRoomDefinitions.Count-1], icon);
                // This string overload selects the UI button a frame later, after
                // PopulateRoomTemplatesUI below has run, and it calls UpdateConfigs again.
                SetCurrentRoomTemplate(projectRoomDefinitions[projectRoomDefinitions.Count - 1].roomId);
            }
            else
            {
                specRoomDefinitions.Add(copiedRoomDef);
                UpdateConfigs();
                specRoomDefinitions[specRoomDefinitions.Count-1] = new RoomDefinition(specRoomDefinitions[specRoomDefinitions.Count-1], icon);
                SetCurrentRoomTemplate(specRoomDefinitions[specRoomDefinitions.Count - 1].roomId);
            }
            
            uiManager.PopulateRoomTemplatesUI();
        }

        public void ClearRoomMaterials(DORRATECState state)
        {
            // Acts only when entering SpecSelection and ignores every other state.
            if (state != DORRATECState.SpecSelection)
                return;

            foreach (var surface in initialRoomTemplate.roomSurfaces)
            {
                surface.ClearSurface();
            }
        }

        public void SetProjectTemplatesToDefault(long projectId)
        {
            Debug.Log("Setting project templates to default");
            
            // Clear project definitions
            projectRoomDefinitions.Clear();
            
            // Add default to project definitions
            foreach (var definition in defaultRoomDefinitions)
            {
                // JSON round trip so the project list never shares instances with the defaults.
                // Ids are kept only when projectId is 0. This does not call UpdateConfigs.
                var defCopy = JsonUtility.FromJson<RoomDefinition>(JsonUtility.ToJson(definition));
                if (projectId != 0)
                {
                    defCopy.roomId = "";
                }
                projectRoomDefinitions.Add(defCopy);
            }
        }

        public void SetCurrentRoomTemplate(RoomDefinition roomDef, bool updateConfigs = true)
        {
            // roomDef is loaded as a copy, so live edits never change the caller's object. The
            // button is selected using the original roomId after the UI list is rebuilt.
            var copiedRoomDef = JsonUtility.ToJson(roomDef);

            GlowController.Instance.DisableAllOutline();
            SetRoomDefinitionAsRoom(JsonUtility.FromJson<RoomDefinition>(copiedRoomDef));
            // set button selected
            uiManager.PopulateRoomTemplatesUI();
            UIManager.Instance.uIRoomTemplatesManager.SetSelected(roomDef.roomId);
            if (updateConfigs)
            {
                UpdateConfigs();
            }
        }
        
        public async void SetCurrentRoomTemplate(string defId, bool updateConfigs = true)
        {
            // Find returns null when nothing matches, and Contains(null) is then false, so the
            // project list is searched next.
            RoomDefinition roomDef = specRoomDefinitions.Find(x => string.Equals(defId, x.roomId));
            if (!specRoomDefinitions.Contains(roomDef))
            {
                roomDef = projectRoomDefinitions.Find(x => string.Equals(defId, x.roomId));
            }

            var copiedRoomDef = JsonUtility.ToJson(roomDef);
            GlowController.Instance.DisableAllOutline();
            SetRoomDefinitionAsRoom(JsonUtility.FromJson<RoomDefinition>(copiedRoomDef));
            
            // Resumes after the end of the frame before selecting the button. Because the method
            // is async void, callers continue before this point and cannot await it.
            await new WaitForEndOfFrame();
            UIManager.Instance.uIRoomTemplatesManager.SetSelected(defId);
            if (updateConfigs)
            {
                UpdateConfigs();
            }
        }
        
        public async Task<bool> CreateThumbnails()
        {
            Debug.Log(thumbnailCamera.aspect);
            // Snapshots the current definition so the room can be restored after each stored
            // definition has been rebuilt for its thumbnail.
            var jsonRoomDef = JsonUtility.ToJson(currentRoomDefinition);
            var currentRoom = JsonUtility.FromJson<RoomDefinition>(jsonRoomDef);
            
            var rt = thumbnailCamera.targetTexture;

            foreach (var drawing in SpecSceneManager.Instance.drawingsInScene)
            {
                drawing.gameObject.SetActive(false);
            }
            
            // Create thumbnail for project definitions
            for (int i = 0; i < projectRoomDefinitions.Count; i++)
            {
                // Entries are processed one at a time, because each call rebuilds the shared live
                // room and thumbnail camera. Project entries come first, then spec entries, and
                // each is replaced with a copy that carries its thumbnail.
                projectRoomDefinitions[i] = await GetRoomDefinitionWithThumbnail(projectRoomDefinitions[i]);
            }

            // Create thumbnail for spec definitions
            for (int i = 0; i < specRoomDefinitions.Count; i++)
            {
                specRoomDefinitions[i] = await GetRoomDefinitionWithThumbnail(specRoomDefinitions[i]);
            }

            // Restores the camera's earlier render texture only if it had one; otherwise the
            // target stays null, as GetRoomDefinitionWithThumbnail left it.
            if (rt != null)
            {
                thumbnailCamera.targetTexture = rt;
            }
            // Rebuilds the snapshot room, which also sets currentRoomDefinition back to it. The
            // result is always true.
            SetRoomDefinitionAsRoom(currentRoom);
            uiManager.PopulateRoomTemplatesUI();
            
            foreach (var drawing in SpecSceneManager.Instance.drawingsInScene)
            {
                drawing.gameObject.SetActive(true);
            }

            return true;
        }
        
        public async Task<Sprite> GetThumbnailForRoomDefinition()
        {
            // Renders the room currently in the scene without rebuilding it. currentRoomTemplate
            // needs at least one surface, and its first surface must have a collider.
            PrepareThumbnailCamera(currentRoomTemplate.roomSurfaces[0].GetComponent<Collider>().bounds);

            var originalRt = thumbnailCamera.targetTexture;
            
            // hide the drawings in the scene
            foreach (var drawing in SpecSceneManager.Instance.drawingsInScene)
                drawing.gameObject.SetActive(false);
            
            // save to texture
            var rt = RenderTexture.GetTemporary(512, 512, 0, RenderTextureFormat.ARGB32);
            thumbnailCamera.targetTexture = rt;
            // Waits for the end of the frame so the camera has rendered into rt before it is read.
            await new WaitForEndOfFrame();
            var tex = Utils.ToTexture2D(rt);
            // The camera is detached before the temporary texture is released, so it never targets
            // a released texture.
            thumbnailCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt);

            // restore visiblity of drawings
            foreach (var drawing in SpecSceneManager.Instance.drawingsInScene)
                drawing.gameObject.SetActive(true);
            
            // reassign original RT back to camera
            if (originalRt != null)
                thumbnailCamera.targetTexture = originalRt;

            // convert to sprite
            var rect = new Rect(0, 0, tex.width, tex.height);
            // Pivot at the centre with 100 pixels per unit, so a 512-pixel-wide texture gives a
            // sprite 5.12 units wide.
            return Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 100.0f);
        }
        
        public async Task<RoomDefinition> GetRoomDefinitionWithThumbnail(RoomDefinition room)
        {
            // create room 
            var jsonRoomDef = JsonUtility.ToJson(room);
            // Loads a copy without building it, then creates the room with its own CreateRoom
            // flags. This leaves the live room and currentRoomDefinition set to this definition;
            // the caller must restore them.
            SetRoomDefinitionAsRoom(JsonUtility.FromJson<RoomDefinition>(jsonRoomDef), false);
            MeshCreator.instance.CreateRoom(false, false, true);

            // One frame lets the new room's surfaces and colliders exist before their bounds are
            // read. The second wait below lets the camera render into rt.
            await new WaitForEndOfFrame();
            
            PrepareThumbnailCamera(currentRoomTemplate.roomSurfaces[0]
                .GetComponent<Collider>().bounds);

            var rt = RenderTexture.GetTemporary(512, 512, 0, RenderTextureFormat.ARGB32);
            thumbnailCamera.targetTexture = rt;
            
            await new WaitForEndOfFrame();

            var tex = Utils.ToTexture2D(rt);
            thumbnailCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(rt);

            var rect = new Rect(0, 0, tex.width, tex.height);
            var thumbnail = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 100.0f);
            // The thumbnail is attached to a copy of the passed room, not to the JSON copy that
            // was loaded.
            return new RoomDefinition(room, thumbnail);
        }

        private void PrepareThumbnailCamera(Bounds roomBounds)
        {
            foreach (var drawing in SpecSceneManager.Instance.drawingsInScene)
            {
                drawing.gameObject.SetActive(false);
            }
            
            // Keeps the camera's height and moves it over the room's centre on x and z.
            thumbnailCamera.transform.position = new Vector3(roomBounds.center.x,
                thumbnailCamera.transform.position.y, roomBounds.center.z);
            // Uses the length of the 3D half-extent vector plus 10 percent. For example, extents
            // of (3, 1.5, 4) give a length of about 5.22 and a size of about 5.74.
            thumbnailCamera.orthographicSize = roomBounds.extents.magnitude * 1.1f;
        }

        public void UpdateConfigs()
        {
            // Update the spec room configs first
            SpecSceneManager.Instance.UpdateLocalRoomTemplate(specRoomDefinitions.ToArray(),
                currentRoomDefinition, currentRoomDefinition.roomId);
            
            // Update the project room configs
            ProjectConfigManager.Instance.UpdateLocalRoomTemplate(projectRoomDefinitions.ToArray());
            
            // Since there were updates done, show the room tempalte sync panel
            uiManager.ShowRoomTemplateSyncPanel(true);
        }

        public async void SaveRoomTemplatesRemotely()
        {
            ConnectivityChecker.Instance.CheckInternetConnection();

            // When offline, it returns with the sync panel still shown and nothing uploaded.
            if (!ConnectivityChecker.Instance.isConnected)
            {
                return;
            }

            uiManager.ShowRoomTemplateSyncPanel(false);
            // Spec rooms are uploaded first and project scenes second. Each waits for the previous
            // one, and because the method is async void, failures are not returned to the caller.
            await SpecSceneManager.Instance.SaveSpecRoomsRemotely();
            await ProjectConfigManager.Instance.SaveProjectSceneRemotely();
        }

        void Update()
        {
            if (currentRoomTemplate != null)
                currentRoomTemplate.UpdateRoomSurfacesVisibility(mainCamera);
        }


        public void DeselectWall()
        {
            // The outline is removed only from room wall elements, but the selection is cleared
            // for any object.
            if (selectedObject != null)
            {
                if (ProductUtils.IsRoomWallElement(selectedObject))
                {
                    var glowObj = selectedObject.GetComponent<GlowObjectCmd>();
                    GlowController.Instance.EnableOutline(glowObj, false);
                }
                
                selectedObject = null;
            }
        }

        void OnClickEventHandler(int mouseButton, GameObject obj, bool isOnUI)
        {
            // deselect on right mouse button click
            if (mouseButton == 1)
            {
                DeselectWall();
                uiManager.ShowRightPanel(false);

                return;
            }

            // Left clicks are ignored while a drawing is being moved. Any click over UI, or while
            // the drawing editor camera is active, is ignored, and the current selection is kept.
            if (isOnUI || (mouseButton == 0 && DrawingPlacer.movingObject) || DrawingEditorManager.Instance.drawingEditorCamera.gameObject.activeSelf)
                return;


            DeselectWall();
            DrawingPlacer.Instance.DeselectDrawing();
            selectedObject = obj;

            if (selectedObject != null)
            {
                Debug.Log("<color=#8aaa20>" + selectedObject.tag + "</color> was clicked", selectedObject);

                // A tagged Floor, Ceiling or Wall opens the wall options tab for its RoomSurface;
                // any other object, or clicking empty space, hides the right panel.
                if (selectedObject.CompareTag("Floor") || selectedObject.CompareTag("Ceiling") || selectedObject.CompareTag("Wall"))
                {
                    uiManager.uITabWallOptionsManager.ActivateTab(selectedObject.GetComponent<RoomSurface>());
                }
                else
                {
                    uiManager.ShowRightPanel(false);
                }
            }
            else
            {
                uiManager.ShowRightPanel(false);
            }
        }

        /// <summary>
        /// Same flow as a single click, but it does not deselect drawings and does not log.
        /// </summary>
        void OnDoubleClickEventHandler(int mouseButton, GameObject obj, bool isOnUI)
        {
            // deselect on right mouse button click
            if (mouseButton == 1)
            {
                DeselectWall();
                uiManager.ShowRightPanel(false);

                return;
            }

            if (isOnUI || (mouseButton == 0 && DrawingPlacer.movingObject) || DrawingEditorManager.Instance.drawingEditorCamera.gameObject.activeSelf)
                return;

            DeselectWall();
            selectedObject = obj;

            if (selectedObject != null)
            {
                if (selectedObject.CompareTag("Floor") || selectedObject.CompareTag("Ceiling") || selectedObject.CompareTag("Wall"))
                {
                    uiManager.uITabWallOptionsManager.ActivateTab(selectedObject.GetComponent<RoomSurface>());
                }
                else
                {
                    uiManager.ShowRightPanel(false);
                }
            }
            else
            {
                uiManager.ShowRightPanel(false);
            }
        }

        /// <summary>
        /// Linear search by GameObject name that returns the first match, or null when there is no
        /// template or no match.
        /// </summary>
        public RoomSurface GetCurrentRoomSurface(string roomSurfaceName)
        {
            if (currentRoomTemplate != null)
            {
                foreach (RoomSurface roomSurface in currentRoomTemplate.roomSurfaces)
                {
                    if (roomSurface.gameObject.name.Equals(roomSurfaceName))
                    {
                        return roomSurface;
                    }
                }
            }
            
            return null;
        }

        void OnMaterialTileSelected(MaterialTileObject materialTile)
        {
            Debug.Log("MaterialTileSelected: " + materialTile.productTitle);
            
            if (selectedObject != null)
            {
                RoomSurface roomSurface = selectedObject.GetComponent<RoomSurface>();
                // Any object with a RoomSurface accepts a tile, floor included. The change goes
                // through the undo system with the surface's previous colour and material.
                if (roomSurface)
                {
                    DORRATEC.UndoRedo.UndoRedoSystem.Instance.ExecuteChangeWallTexturedMaterial(roomSurface, roomSurface.gameObject.name, materialTile, roomSurface.assignedColor, roomSurface.assignedMaterial);
                    MeshCreator.instance.RecordSurfaceMaterials();
                    // After recording, meshSurfaces[1]'s material is stored as the definition's
                    // ceiling material, with an id of -1 when there is none. meshSurfaces[0]'s
                    // material is stored as the floor material.
                    MaterialTileObject wallMaterial = MeshCreator.instance.meshSurfaces[1].GetComponent<RoomSurface>().assignedMaterial;
                    int wallMaterialId = wallMaterial != null ? wallMaterial.materialId : -1;
                    UpdateCurrentRoomDefinition(MeshCreator.instance.wallProperties, MeshCreator.instance.roomDefCeilingColor, wallMaterial, wallMaterialId, MeshCreator.instance.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial, MeshCreator.instance.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial.materialId, MeshCreator.instance.backWallDistance, MeshCreator.instance.ceilingHeight, UIRoomEditor.instance.dimensions, MeshCreator.instance.lights);
                }
                else
                {
                    Debug.LogWarning("Could not apply tile material to a non room surface");
                }
            }
        }
        
        void OnPaintTileSelected(Color colour)
        {
            Debug.Log("PaintTileSelected: " + colour.ToString());
            
            if (selectedObject != null)
            {
                // Paint applies only to wall or ceiling objects; other selections, floors
                // included, are ignored without a warning.
                if (ProductUtils.IsWallObject(selectedObject) || ProductUtils.IsCeilingObject(selectedObject))
                {
                    RoomSurface roomSurface = selectedObject.GetComponent<RoomSurface>();
                    if (roomSurface)
                    {
                        DORRATEC.UndoRedo.UndoRedoSystem.Instance.ExecuteChangeWallPaintMaterial(roomSurface, roomSurface.gameObject.name, colour, roomSurface.assignedColor, roomSurface.assignedMaterial);                        
                        MeshCreator.instance.RecordSurfaceMaterials();
                        MaterialTileObject wallMaterial = MeshCreator.instance.meshSurfaces[1].GetComponent<RoomSurface>().assignedMaterial;
                        int wallMaterialId = wallMaterial != null ? wallMaterial.materialId : -1;
                        UpdateCurrentRoomDefinition(MeshCreator.instance.wallProperties, MeshCreator.instance.roomDefCeilingColor, wallMaterial, wallMaterialId, MeshCreator.instance.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial, MeshCreator.instance.meshSurfaces[0].GetComponent<RoomSurface>().assignedMaterial.materialId, MeshCreator.instance.backWallDistance, MeshCreator.instance.ceilingHeight, UIRoomEditor.instance.dimensions, MeshCreator.instance.lights);
                    }
                    else
                    {
                        Debug.LogWarning("Could not apply paint material to a non room surface");
                    }
                }
            }
        }

        /// <summary>
        /// Passes straight to the surface. Unlike the tile and paint handlers, it neither records
        /// an undo step nor updates currentRoomDefinition.
        /// </summary>
        public void UpdateWallPaintMaterial(RoomSurface roomSurface, Color paintColor)
        {
            roomSurface.UpdateWallPaintMaterial(paintColor);
        }

        public void UpdateWallTexturedMaterial(RoomSurface roomSurface, MaterialTileObject materialTile)
        {
            roomSurface.UpdateWallTexturedMaterial(materialTile);
        }
    }
}
