/*
 * Keeps the drawings placed in the scene, the room definitions and the screenshots of one spec in
 * step with a serializable model, two JSON cache files and a remote config service. Drawings enter
 * through AddNewDrawing or AddNewDrawingInstance and are tracked twice: as live objects in
 * drawingsInScene and as models in drawingsInstancesInScene. Changes reach specSceneData through
 * UpdateDrawingsInstances, which also raises OnDrawingInstancesUpdated and usually writes the
 * cache file. Loading reads the cache, repairs missing room data with VerifySpecScene and rebuilds
 * rooms and drawings in ApplySpecDataToScene. The async remote check compares the stored server
 * response with a fresh one, then applies it, offers a sync, or uploads, and finally merges
 * screenshots. The spec ID held in specSceneData names both cache files, so it has to be set
 * before anything is saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DORRATEC.NetworkService;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace DORRATEC {
    public class SpecSceneManager : MonoBehaviour {
        /// <summary>
        /// Used only by Add, and only when a default offset is asked for, to place a drawing from
        /// the origin.
        /// </summary>
        public WorldPlacementRulesEngine worldPlacementRulesEngine;
        public ImageGallery imageGallery;

        /// <summary>
        /// Live drawing objects. A drawing is identified by the pair of drawing.id and
        /// drawingObjectInstanceId, and DrawingExistsInScene, RemoveDrawing and GetDrawingInstance
        /// all match on that pair.
        /// </summary>
        public List<DrawingObject> drawingsInScene = new List<DrawingObject>();
        /// <summary>
        /// Serializable mirror of drawingsInScene. Entries are appended only by
        /// AddDrawingInstanceModel, so a drawing added with processPlacement false is tracked here
        /// but never saved.
        /// </summary>
        public List<SpecSceneModel.DrawingInstanceModel> drawingsInstancesInScene = new List<SpecSceneModel.DrawingInstanceModel>();

        /// <summary>
        /// In this class the list is only cleared, by ClearRoomData.
        /// </summary>
        public List<SpecSceneModel.RoomSurfaceMaterial> roomSurfacesMaterials = new List<SpecSceneModel.RoomSurfaceMaterial>();
        
        /// <summary>
        /// Model written to "&lt;specId&gt;_scene.json". It starts with an empty spec ID, which
        /// GetSpecId treats as missing.
        /// </summary>
        [SerializeField] private SpecSceneModel specSceneData = new SpecSceneModel("");
        /// <summary>
        /// Last server response known locally, cached as "&lt;specId&gt;_vsbconfig.json". It is
        /// null when no such file was found, and CheckTheRemoteSpecDORRATECConfigForUpdates then
        /// treats the next server response as the first one.
        /// </summary>
        [SerializeField] private SpecDORRATECConfigResponse remoteSpecSceneDORRATECConfig;
        
        /// <summary>
        /// Raised by UpdateDrawingsInstances after the model array is refreshed, even when that
        /// call skips saving.
        /// </summary>
        public Action OnDrawingInstancesUpdated;
        //Singleton
        private static SpecSceneManager instance;
        /// <summary>
        /// Falls back to a scene search if read before Awake has run. Awake assigns this object
        /// unconditionally, so with several managers the last one to wake is the one returned.
        /// </summary>
        public static SpecSceneManager Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<SpecSceneManager>();
                }

                return instance;
            }
        }

        private void Awake() {
            instance = this;
        }

        /// <summary>
        /// Returns the spec ID from specSceneData, or else recovers it from SpecBuilder's current
        /// spec and writes it back so that later saves use it. It returns null only when both
        /// sources are empty.
        /// </summary>
        public string GetSpecId() {
            if (!string.IsNullOrEmpty(specSceneData.specId)) {
                return specSceneData.specId;
            }

            if (!string.IsNullOrEmpty(SpecBuilder.Instance.currentSpec.id.ToString())) {
                specSceneData.specId = SpecBuilder.Instance.currentSpec.id.ToString();
                Debug.LogWarning("Warning! SpecSceneManager lost reference to the spec. Retrieved ID from specBuilder");
                return specSceneData.specId;
            }

            Debug.LogError("No Spec ID Found!");
            return null;
        }

        /// <summary>
        /// Builds a new drawing and adds it with a default offset, so the placement engine
        /// positions it, and with processPlacement on, so a model is recorded and the cache file is
        /// written.
        /// </summary>
        public void AddNewDrawing(string drawingId) {
            DrawingObject drawingObject = SpecBuilder.Instance.BuildDrawing(drawingId);
            if (drawingObject != null) {
                Add(drawingObject, true, true);
            }
            else {
                Debug.LogWarning("The building of drawing " + drawingId + " failed");
            }
        }

        /// <summary>
        /// Rebuilds a drawing at a stored pose. CreateDrawingsInstances uses it to restore a saved
        /// spec, and UpdateDrawingInstancesInScene uses it to rebuild the copies of one drawing.
        /// </summary>
        public DrawingObject AddNewDrawingInstance(string drawingId, string drawingInstanceId, Vector3 drawingInstancePosition, Vector3 drawingInstanceRotation, 
            OffsetHeight offsetHeight, OffsetHeight.HeightName heightName = OffsetHeight.HeightName.Undefined, bool isOfflineDrawing = false, string offlineProductName = null) {
            DrawingObject drawingObject = SpecBuilder.Instance.BuildDrawing(drawingId, drawingInstanceId, isOfflineDrawing, offlineProductName);
            if (drawingObject != null) {
                // The requested ID is set on the object before Add runs, so the duplicate check
                // and the saved model both use it.
                drawingObject.drawingObjectInstanceId = drawingInstanceId;
                drawingObject.transform.position = drawingInstancePosition;
                drawingObject.transform.eulerAngles = drawingInstanceRotation;
                if (drawingObject.mainProduct != null) {
                    // A height with no label is restored from the enum name instead. A model read
                    // from JSON with a null label therefore falls back to
                    // mainProductOffsetHeightName, which is the value CreateDrawingsInstances
                    // passes as heightName.
                    if (offsetHeight.heightLabel == null) {
                        drawingObject.mainProduct.SetCurrentOffsetHeight(heightName);
                    }
                    else {
                        drawingObject.mainProduct.SetCurrentOffsetHeight(offsetHeight);
                    }

                    // The gizmo may not exist, for example while a spec loads, so the mount button
                    // is only synced when it does.
                    if (TransformGizmo.Instance != null) {
                        TransformGizmo.Instance.uiMountingController.SetActiveMountButton(
                            drawingObject.mainProduct.currentOffsetHeight);
                    }
                }

                // The default offset is off so that the stored position set above is not
                // overwritten by the placement engine.
                Add(drawingObject, false, true);
                return drawingObject;
            }
            else {
                Debug.LogWarning("The building of drawing " + drawingId + " failed");
                return null;
            }
        }

        /// <summary>
        /// Tracks a drawing and, when processPlacement is true, records its model and saves. A
        /// drawing whose ID pair is already tracked is only logged. It is neither added nor
        /// destroyed.
        /// </summary>
        public void Add(DrawingObject drawingObject, bool useDefaultOffset = true, bool processPlacement = true) {
            if (drawingObject == null) {
                Debug.LogWarning("Can't add null drawing");
                return;
            }

            if (!DrawingExistsInScene(drawingObject)) {
                // The placement engine runs only for drawings that have a main product. Any other
                // drawing keeps its current transform.
                if (useDefaultOffset && drawingObject.mainProduct != null) {
                    worldPlacementRulesEngine.PlaceDrawingInWorld(drawingObject, Vector3.zero);
                }

                drawingsInScene.Add(drawingObject);
                // With processPlacement false the object is tracked but has no model, so
                // UpdateDrawingsInstances is not called, no event is raised and nothing is saved.
                if (processPlacement) {
                    AddDrawingInstanceModel(drawingObject);
                }
            }
            else {
                Debug.LogWarning("Drawing with id " + drawingObject.drawing.id + " instanceId " +
                                 drawingObject.drawingObjectInstanceId +
                                 " already in scene");
            }
        }

        /// <summary>
        /// Snapshots a drawing's ID pair, pose and offset height into a new model, appends it and
        /// saves.
        /// </summary>
        private void AddDrawingInstanceModel(DrawingObject drawingObject) {
            SpecSceneModel.DrawingInstanceModel drawingInstance = new SpecSceneModel.DrawingInstanceModel();
            drawingInstance.drawingId = drawingObject.drawing.id;
            drawingInstance.drawingInstanceId = drawingObject.drawingObjectInstanceId.ToString();
            drawingInstance.drawingPosition = drawingObject.transform.position;
            drawingInstance.drawingRotation = drawingObject.transform.eulerAngles;
            // The else-if tests the new model's own field, so the branch taken depends on that
            // field's default. If it is null, a zero-valued Undefined height is created. Otherwise
            // only its name is set to Undefined.
            if (drawingObject.mainProduct != null && drawingObject.mainProduct.currentOffsetHeight != null) {
                drawingInstance.mainProductOffsetHeight = drawingObject.mainProduct.currentOffsetHeight;
            }
            else if (drawingInstance.mainProductOffsetHeight == null) {
                drawingInstance.mainProductOffsetHeight = new OffsetHeight(0,
                    OffsetHeight.HeightName.Undefined,
                    OffsetHeight.HeightName.Undefined.ToString());
            }
            else {
                drawingInstance.mainProductOffsetHeight.heightName = OffsetHeight.HeightName.Undefined;
            }
            drawingInstance.isOfflineDrawing = drawingObject.IsOfflineDrawing;
            drawingInstance.offlineProductName = drawingObject.offlineProductName;
            drawingsInstancesInScene.Add(drawingInstance);
            // Every add copies the whole list into specSceneData and rewrites the cache file.
            UpdateDrawingsInstances();
        }

        /// <summary>
        /// Removes the first model with the same ID pair and saves, even if no model matched.
        /// </summary>
        private void RemoveDrawingInstanceModel(DrawingObject drawingObject) {
            foreach (SpecSceneModel.DrawingInstanceModel drawingInstanceModel in drawingsInstancesInScene) {
                if (drawingInstanceModel.drawingId == drawingObject.drawing.id &&
                    drawingInstanceModel.drawingInstanceId == drawingObject.drawingObjectInstanceId.ToString()) {
                    // The break right after Remove leaves the foreach before it advances, since
                    // advancing over a changed list would throw.
                    drawingsInstancesInScene.Remove(drawingInstanceModel);
                    break;
                }
            }

            UpdateDrawingsInstances();
        }

        /// <summary>
        /// Linear search on the ID pair. Reference identity is not used, so a different object with
        /// the same IDs counts as present.
        /// </summary>
        private bool DrawingExistsInScene(DrawingObject drawingObject) {
            foreach (DrawingObject sceneDrawingObject in drawingsInScene) {
                if (sceneDrawingObject.drawingObjectInstanceId == drawingObject.drawingObjectInstanceId &&
                    sceneDrawingObject.drawing.id == drawingObject.drawing.id) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the tracked drawing by ID pair rather than by reference. It hides the options
        /// panel and the outline, drops the object and its model, and destroys the tracked object.
        /// </summary>
        public void RemoveDrawing(DrawingObject drawingObject) {
            foreach (DrawingObject drawingInScene in drawingsInScene) {
                if (drawingInScene.drawing.id == drawingObject.drawing.id &&
                    drawingInScene.drawingObjectInstanceId == drawingObject.drawingObjectInstanceId) {
                    DrawingPlacer.Instance.selectedDrawingOptionsUI.Show(false);

                    GlowController.Instance.EnableOutline(drawingInScene.GetComponent<GlowObjectCmd>(), false);
                    // This Remove is also followed by a break, for the same reason as in
                    // RemoveDrawingInstanceModel.
                    drawingsInScene.Remove(drawingInScene);
                    RemoveDrawingInstanceModel(drawingInScene);

                    // Unity destroys the object at the end of the frame, so the object is still
                    // valid for the rest of this frame.
                    Destroy(drawingInScene.gameObject);
                    break;
                }
            }
        }

        /// <summary>
        /// The only difference from ClearAllDrawings is the save. This version writes the emptied
        /// drawing list to the cache file, while ClearAllDrawings leaves the file as it was.
        /// </summary>
        public void RemoveAllDrawings() {
            DrawingPlacer.Instance.selectedDrawingOptionsUI.Show(false);

            GlowController.Instance.DisableAllOutline();

            foreach (DrawingObject drawingInScene in drawingsInScene) {
                Destroy(drawingInScene.gameObject);
            }

            drawingsInScene.Clear();
            drawingsInstancesInScene.Clear();
            UpdateDrawingsInstances();
        }

        /// <summary>
        /// Empties the scene without touching the cache file, because UpdateDrawingsInstances is
        /// called with save set to false. The event is still raised.
        /// </summary>
        public void ClearAllDrawings() {
            DrawingPlacer.Instance.selectedDrawingOptionsUI.Show(false);

            GlowController.Instance.DisableAllOutline();

            foreach (DrawingObject drawingInScene in drawingsInScene) {
                Destroy(drawingInScene.gameObject);
            }

            drawingsInScene.Clear();
            drawingsInstancesInScene.Clear();
            UpdateDrawingsInstances(false);
        }

        /// <summary>
        /// Replaces the model with one that has an empty spec ID, so the next GetSpecId call falls
        /// back to SpecBuilder. The drawing lists are left untouched.
        /// </summary>
        public void ClearRoomData() {
            specSceneData = new SpecSceneModel("");
            roomSurfacesMaterials.Clear();
        }
        
        /// <summary>
        /// Destroys every live instance of one drawing and removes every model with that drawing
        /// ID, whatever its instance ID, then saves once.
        /// </summary>
        public void RemoveAllDrawingsWithIDFromSpecScene(string id) {
            //Remove from hacky scene data
            List<DrawingObject> drawingsToDelete = new List<DrawingObject>();
            // Matches are collected first and removed afterwards, because removing while the index
            // moves forward would skip the element that shifts into the freed slot.
            for (int x = 0; x < drawingsInScene.Count; x++) {
                if (drawingsInScene[x].drawing.id == id) {
                    drawingsToDelete.Add(drawingsInScene[x]);
                    Destroy(drawingsInScene[x].gameObject);
                }
            }

            List<SpecSceneModel.DrawingInstanceModel> drawingsInstancesToDelete =
                new List<SpecSceneModel.DrawingInstanceModel>();
            for (int x = 0; x < drawingsInstancesInScene.Count; x++) {
                if (drawingsInstancesInScene[x].drawingId == id) {
                    drawingsInstancesToDelete.Add(drawingsInstancesInScene[x]);
                }
            }

            for (int x = 0; x < drawingsToDelete.Count; x++) {
                drawingsInScene.Remove(drawingsToDelete[x]);
            }

            for (int x = 0; x < drawingsInstancesToDelete.Count; x++) {
                drawingsInstancesInScene.Remove(drawingsInstancesToDelete[x]);
            }

            UpdateDrawingsInstances();
        }

        /// <summary>
        /// Returns the tracked object with this ID pair, or null.
        /// </summary>
        public DrawingObject GetDrawingInstance(string drawingId, string drawingInstanceId) {
            foreach (DrawingObject drawingObject in drawingsInScene) {
                if (drawingObject.drawing.id == drawingId && drawingObject.drawingObjectInstanceId == drawingInstanceId) {
                    return drawingObject;
                }
            }

            return null;
        }

        /// <summary>
        /// ToArray takes a snapshot of the list. Later adds or removes reach specSceneData only on
        /// the next call, but each model in the array is the same object as the one in the list.
        /// </summary>
        public void UpdateDrawingsInstances(bool save = true) {
            specSceneData.drawingsInstances = drawingsInstancesInScene.ToArray();
            OnDrawingInstancesUpdated?.Invoke();
            if (save) {
                SaveLocalSpecScene();
            }
        }

        /// <summary>
        /// Copies a moved drawing's pose and height into its existing model. The array in
        /// specSceneData holds that same model object, so saving here writes the change without
        /// calling UpdateDrawingsInstances. No event is raised.
        /// </summary>
        public void UpdateDrawingInstance(DrawingObject drawingObject, bool saveLocal) {
            SpecSceneModel.DrawingInstanceModel drawingInstanceModel =
                GetDrawingInstanceModel(drawingObject.drawing.id, drawingObject.drawingObjectInstanceId);
            if (drawingInstanceModel != null) {
                drawingInstanceModel.drawingPosition = drawingObject.transform.position;
                drawingInstanceModel.drawingRotation = drawingObject.transform.eulerAngles;
                if (drawingObject.mainProduct != null && drawingObject.mainProduct.currentOffsetHeight != null) {
                    drawingInstanceModel.mainProductOffsetHeight = drawingObject.mainProduct.currentOffsetHeight;
                }
                else {
                    // Without a current height, the stored height values are kept and only the
                    // name is reset to Undefined.
                    drawingInstanceModel.mainProductOffsetHeight.heightName =
                        OffsetHeight.HeightName.Undefined;
                }
            }

            // Nothing is saved when the drawing has no model, for example when it was added with
            // processPlacement false.
            if (drawingInstanceModel != null && saveLocal) {
                SaveLocalSpecScene();
            }
        }

        /// <summary>
        /// Rebuilds every other instance of the same drawing from SpecBuilder at its current pose
        /// and height. The object passed in is skipped. Instance ID, pose and height are captured
        /// first, because RemoveDrawing destroys the object they are read from.
        /// </summary>
        public void UpdateDrawingInstancesInScene(DrawingObject drawingObject) {
            List<(DrawingObject, string, Vector3, Vector3, OffsetHeight)> selectInDrawingsInstancesInScene =
                new List<(DrawingObject, string, Vector3, Vector3, OffsetHeight)>();
            foreach (DrawingObject drawingInScene in drawingsInScene) {
                if (drawingInScene != drawingObject && drawingInScene.drawing.id == drawingObject.drawing.id) {
                    selectInDrawingsInstancesInScene.Add((
                        drawingInScene, drawingInScene.drawingObjectInstanceId,
                        drawingInScene.transform.position, drawingInScene.transform.eulerAngles,
                        drawingInScene?.mainProduct.currentOffsetHeight));
                }
            }

            // Each rebuilt instance goes through Add, so each gets a new model and triggers its
            // own save.
            foreach ((DrawingObject, string, Vector3, Vector3, OffsetHeight) tuple in selectInDrawingsInstancesInScene) {
                RemoveDrawing(tuple.Item1);
                Destroy(tuple.Item1.gameObject);
                AddNewDrawingInstance(drawingObject.drawing.id, tuple.Item2, tuple.Item3, tuple.Item4,
                    tuple.Item5, tuple.Item5.heightName);
            }
        }

        /// <summary>
        /// Returns the first model with this ID pair, or null.
        /// </summary>
        private SpecSceneModel.DrawingInstanceModel GetDrawingInstanceModel(string drawingId,
            string drawingInstanceId) {
            foreach (SpecSceneModel.DrawingInstanceModel drawingInstanceModel in drawingsInstancesInScene) {
                if (drawingInstanceModel.drawingId == drawingId &&
                    drawingInstanceModel.drawingInstanceId == drawingInstanceId) {
                    return drawingInstanceModel;
                }
            }

            return null;
        }

        /// <summary>
        /// For example, spec "42" maps to "42_scene.json" in the spec cache folder.
        /// </summary>
        private string GetSpecSceneFilePath(string specId) {
            string fileName = specId + "_scene.json";
            return Path.Combine(AssetPathCommon.GetSpecCachePath(), fileName);
        }

        private string GetSpecDORRATECConfigFilePath(string specId) {
            string fileName = specId + "_vsbconfig.json";
            return Path.Combine(AssetPathCommon.GetSpecCachePath(), fileName);
        }

        /// <summary>
        /// Returns true only when a cache file existed and was applied. When no file exists, a
        /// blank model for this spec is written so that the next load finds one, and the scene is
        /// not rebuilt.
        /// </summary>
        public bool LoadLocalSpecScene(string specId) {
            if (string.IsNullOrEmpty(specId)) {
                Debug.LogWarning("LoadLocaLSpecScene with empty specId failed");
                return false;
            }
            
            // Builds the same path as GetSpecSceneFilePath.
            string fileName = specId + "_scene.json";
            string filePath = Path.Combine(AssetPathCommon.GetSpecCachePath(), fileName);
            string specSceneJson = string.Empty;
            
            if (File.Exists(filePath)) {
                specSceneJson = File.ReadAllText(filePath);
                
                if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                    Debug.Log("Config: " + specSceneJson);
                }

                // An empty file gives no model, so a blank one for this spec is used, and the
                // repair below fills in missing room data.
                specSceneData = JsonUtility.FromJson<SpecSceneModel>(specSceneJson) ?? new SpecSceneModel(specId);

                // A file whose JSON has no spec ID still loads under the requested spec, so later
                // saves go to the same file.
                if (string.IsNullOrEmpty(specSceneData.specId)) {
                    specSceneData.specId = specId;
                }

                // Verification runs before applying, because ApplySpecDataToScene reads the room
                // template and the walls of the current room without null checks.
                VerifySpecScene();
                
                if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                    Debug.Log("Loaded local spec scene from filepath " + filePath);
                }

                ApplySpecDataToScene();

                return true;
            }
            else {
                specSceneData = new SpecSceneModel(specId);
                Debug.LogWarning("Could not find a local spec scene file to load at path " + filePath + "\nID:" + specId + "\n" + JsonUtility.ToJson(specSceneData));
                SaveLocalSpecScene();
                return false;
            }
        }

        /// <summary>
        /// Reads the stored server response for a spec. The spec ID is written into specSceneData
        /// even when the file is missing, so later saves target this spec.
        /// </summary>
        public bool LoadLastRemoteDORRATECConfig(string specId) {
            if (string.IsNullOrEmpty(specId)) {
                Debug.LogWarning("LoadLastRemoteVSBCOnfig with empty specId failed");
                return false;
            }

            specSceneData.specId = specId;
            string fileName = specId + "_vsbconfig.json";
            string filePath = Path.Combine(AssetPathCommon.GetSpecCachePath(), fileName);
            string specSceneJson = string.Empty;

            if (File.Exists(filePath)) {
                specSceneJson = File.ReadAllText(filePath);
                
                remoteSpecSceneDORRATECConfig = JsonUtility.FromJson<SpecDORRATECConfigResponse>(specSceneJson);
                
                if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                    Debug.Log("Loaded last spec dorratec config from filepath " + filePath);
                }

                return true;
            }
            else {
                Debug.LogWarning("Could not find a local spec dorratec config file to load at path " + filePath);
                // A null response makes the next remote check treat the server copy as new, so it
                // saves that copy and applies it.
                remoteSpecSceneDORRATECConfig = null;
                return false;
            }
        }

        /// <summary>
        /// Writes specSceneData as indented JSON under its own spec ID. Guests never write, and the
        /// cache folder is created if needed.
        /// </summary>
        public void SaveLocalSpecScene() {
            if (DorratecApplication.IsGuest) return;

            string specSceneJson = JsonUtility.ToJson(specSceneData, true);
            string filePath = GetSpecSceneFilePath(specSceneData.specId);
            
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetSpecCachePath());
            File.WriteAllText(filePath, specSceneJson);
            
            FlushToWebGLFileSystem();
        }


        private void FlushToWebGLFileSystem() {
        }
        
        /// <summary>
        /// The file is named after specSceneData's spec ID, not after the ID inside the stored
        /// response.
        /// </summary>
        public void SaveRemoteDORRATECConfig() {
            if (DorratecApplication.IsGuest) return;
            
            string dorratecConfigJson = JsonUtility.ToJson(remoteSpecSceneDORRATECConfig, true);
            string filePath = GetSpecDORRATECConfigFilePath(specSceneData.specId);
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetSpecCachePath());
            File.WriteAllText(filePath, dorratecConfigJson);
            
            FlushToWebGLFileSystem();
        }

        /// <summary>
        /// The order matters. RemoveAllDrawings saves the emptied old model before the swap,
        /// ApplySpecDataToScene then rebuilds rooms and drawings, and each drawing added saves
        /// again before the final save.
        /// </summary>
        public void SetSpecSceneModelData(SpecSceneModel specSceneModelData) {
            RemoveAllDrawings();
            specSceneData = specSceneModelData;
            ApplySpecDataToScene();
            SaveLocalSpecScene();
        }

        /// <summary>
        /// Returns false only when offline and true otherwise. It waits, polling every 500 ms,
        /// while another spec request is running, then fetches the server copy and decides whether
        /// to apply it, offer a sync, seed default rooms, upload repaired rooms, or merge
        /// screenshots.
        /// </summary>
        public async Task<bool> CheckTheRemoteSpecDORRATECConfigForUpdates() {
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected) {
                return false;
            }

            while(RemoteDataService.Instance.isSpecRequestInProgress == true) {
                await Task.Delay(500);
            }

            if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                Debug.Log("Checking the remote spec dorratec config for updates for spec " + specSceneData.specId);
            }

            //Checks the remote server for new config
            SpecDORRATECConfigResponse newRemoteSpecDORRATECConfig =
                await RemoteDataService.Instance.GetSpecDORRATECConfigAsync(specSceneData.specId);
            
            
            //Prints Current Local Config
            if (remoteSpecSceneDORRATECConfig != null) {
                Debug.Log("Current spec dorratec config: " + remoteSpecSceneDORRATECConfig.ToString());
            }
            else {
                Debug.Log("There's no local dorratec config available for spec " + specSceneData.specId);
            }
            
            //Prints New Server Config
            if (newRemoteSpecDORRATECConfig != null) {
                Debug.Log("New spec dorratec config: " + newRemoteSpecDORRATECConfig.ToString());
            }
            else {
                Debug.Log("There was no new dorratec config retrieved for spec " + specSceneData.specId);
            }
            
            //if server gave us a remote config 
            if (newRemoteSpecDORRATECConfig != null) {
                // Filling in the spec ID lets the applied model save to this spec's cache file.
                if (string.IsNullOrEmpty(newRemoteSpecDORRATECConfig.config.specId)) {
                    newRemoteSpecDORRATECConfig.config.specId = specSceneData.specId;
                }

                if (remoteSpecSceneDORRATECConfig != null) {
                    Debug.Log("Local: " + JsonUtility.ToJson(specSceneData));
                    Debug.Log("Local remote: " + JsonUtility.ToJson(remoteSpecSceneDORRATECConfig.config));
                    Debug.Log("Remote: " + JsonUtility.ToJson(newRemoteSpecDORRATECConfig.config));
                    
                    //if we have a previous saved remote we compare to see if we need to ask the user to update.
                    if (CompareConfigs(remoteSpecSceneDORRATECConfig.config, newRemoteSpecDORRATECConfig.config)) {
                        Debug.Log("Spec config already updated");
                    }
                    else {
                        if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                            Debug.Log("New spec dorratec config available on the server. Option to sync...");
                        }

                        // The newer response is kept in memory only. It reaches the cache file
                        // when the user syncs through SyncSpecSceneWithTheRemoteDORRATECConfig or when
                        // another save writes it.
                        remoteSpecSceneDORRATECConfig = newRemoteSpecDORRATECConfig;
                        UIManager.Instance.ShowSyncPanel(true);
                    }
                }
                else {
                    //if this is the first remote we have gotten. We save it as our latest remote config
                    remoteSpecSceneDORRATECConfig = newRemoteSpecDORRATECConfig;
                    // The response is written to disk first, then applied, which replaces the
                    // current scene with the server's drawings and rooms.
                    SaveRemoteDORRATECConfig();
                    SyncSpecSceneWithTheRemoteDORRATECConfig();
                }
            }

            // A zero lastRoomId means no room ID has been issued yet. For a spec with project ID
            // zero, default rooms are seeded, uploaded, and the upload's reply becomes the stored
            // remote copy.
            if (specSceneData.roomTemplate.lastRoomId == 0 && SpecBuilder.Instance.currentSpec.projectId == 0){
                if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                    Debug.Log("Spec remote config doesn't exist or has no rooms");
                }

                UpdateRoomDefinitions(RoomManager.Instance.defaultRoomDefinitions.ToArray());
                
                SpecDORRATECConfigResponse saveConfig =
                    await RemoteDataService.Instance.SaveSpecConfigRemotelyAsync(specSceneData);
                remoteSpecSceneDORRATECConfig = saveConfig;
                SaveRemoteDORRATECConfig();
                SaveLocalSpecScene();
            }

            // VerifySpecScene is true only when it reset room data, and those rooms are then
            // re-uploaded. Guests skip this step.
            if (VerifySpecScene() && !DorratecApplication.IsGuest) {
                await SaveSpecRoomsRemotely();
            }

            // The first condition is true when the server's screenshot array is a different array
            // object from the local one. The second is true when it is the same object as the
            // stored remote copy's array, which holds once remoteSpecSceneDORRATECConfig has been
            // replaced by the new response above. These are reference comparisons, not content
            // comparisons.
            if (newRemoteSpecDORRATECConfig != null &&
                (newRemoteSpecDORRATECConfig.config.screenShots != specSceneData.screenShots ||
                 newRemoteSpecDORRATECConfig.config.screenShots == remoteSpecSceneDORRATECConfig.config.screenShots)) {
                SyncSpecScreenshots(newRemoteSpecDORRATECConfig.config);
            }

            return true;
        }

        /// <summary>
        /// Returns true when no update is needed. When both configs have modified dates, only their
        /// order counts: an older current date gives false, and an equal or newer one gives true.
        /// Without both dates it compares the room template and current room as JSON strings, plus
        /// the drawings.
        /// </summary>
        private bool CompareConfigs(SpecSceneModel currentConfig, SpecSceneModel newConfig) {

            bool didMatch = true;
            
            //---------------- Compares last ModifiedDate if it exists
            //Only works if both configs have modified dates
            if (!string.IsNullOrEmpty(currentConfig.modifiedDate) && !string.IsNullOrEmpty(newConfig.modifiedDate)) {
                Debug.Log("configs have modified dates");
                
                //Checks if modifiedDates are actual dates
                DateTime dummy1 = DateTime.Parse(currentConfig.modifiedDate);

                DateTime dummy2 = DateTime.Parse(newConfig.modifiedDate);

                Debug.Log("configs' modified dates are the right format");
                
                //Compares Dates
                DateTime date1 = DateTime.Parse(currentConfig.modifiedDate);
                DateTime date2 = DateTime.Parse(newConfig.modifiedDate);

                if ( DateTime.Compare(date1, date2) < 0) { //Current is older than New
                    Debug.Log("current config is older than new config");
                    
                    didMatch = false;
                }
                else {
                    Debug.Log("current config is NOT older than new config");
                    
                    didMatch = true;
                }
            }
            //---------------- Compares last ModifiedDate If it doesn't exist
            else {
                if (JsonUtility.ToJson(currentConfig.roomTemplate) ==
                    JsonUtility.ToJson(newConfig.roomTemplate) &&
                    CompareDrawings(currentConfig, newConfig) &&
                    JsonUtility.ToJson(currentConfig.currentRoomDefinition) ==
                    JsonUtility.ToJson(newConfig.currentRoomDefinition)) {
                    didMatch = true;
                }
                else {
                    didMatch = false;
                }
            }

            return didMatch;
        }

        /// <summary>
        /// Compares drawing models position by position, so the same instances in a different order
        /// count as different. Vector3 inequality uses Unity's small tolerance. A null array is
        /// replaced with an empty one on the model that was passed in.
        /// </summary>
        private bool CompareDrawings(SpecSceneModel currentConfig, SpecSceneModel newConfig) {

            bool didMatch = true;

            currentConfig = FixDorratecConfigResponseArrayErrors(currentConfig);
            newConfig = FixDorratecConfigResponseArrayErrors(newConfig);

            if (currentConfig.drawingsInstances.Length != newConfig.drawingsInstances.Length) {
                didMatch = false;
            }
            else {
                for (int x = 0; x < currentConfig.drawingsInstances.Length; x++) {
                    if (currentConfig.drawingsInstances[x].drawingId != newConfig.drawingsInstances[x].drawingId ||
                        currentConfig.drawingsInstances[x].drawingInstanceId != newConfig.drawingsInstances[x].drawingInstanceId ||
                        currentConfig.drawingsInstances[x].drawingPosition != newConfig.drawingsInstances[x].drawingPosition ||
                        currentConfig.drawingsInstances[x].drawingRotation != newConfig.drawingsInstances[x].drawingRotation ||
                        currentConfig.drawingsInstances[x].isOfflineDrawing != newConfig.drawingsInstances[x].isOfflineDrawing ||
                        currentConfig.drawingsInstances[x].mainProductOffsetHeightName != newConfig.drawingsInstances[x].mainProductOffsetHeightName ||
                        currentConfig.drawingsInstances[x].offlineProductName != newConfig.drawingsInstances[x].offlineProductName) {

                        didMatch = false;
                    }
                    else if (currentConfig.drawingsInstances[x].mainProductOffsetHeight.heightLabel != newConfig.drawingsInstances[x].mainProductOffsetHeight.heightLabel ||
                             currentConfig.drawingsInstances[x].mainProductOffsetHeight.heightName != newConfig.drawingsInstances[x].mainProductOffsetHeight.heightName ||
                             currentConfig.drawingsInstances[x].mainProductOffsetHeight.heightValue != newConfig.drawingsInstances[x].mainProductOffsetHeight.heightValue) {
                        didMatch = false;
                    }
                }
            }

            return didMatch;
        }

        /// <summary>
        /// Detects missing room data and rebuilds it from RoomManager. The template counts as
        /// broken when it or its room array is null, or when its first room has no walls. An empty
        /// room array counts as intact. The current room counts as broken when it is null or has no
        /// walls.
        /// </summary>
        private bool VerifySpecScene() {
            if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                Debug.Log($"{"<color=yellow>Verifying spec scene</color>"}");
            }

            bool roomTemplateBroken = false;
            bool currentRoomDefBroken = false;
            
            if (specSceneData.roomTemplate == null) roomTemplateBroken = true;
            else if (specSceneData.roomTemplate.roomDefinition == null) roomTemplateBroken = true;
            else if (specSceneData.roomTemplate.roomDefinition.Length > 0) {
                if (specSceneData.roomTemplate.roomDefinition[0].wallProperties == null) roomTemplateBroken = true;
                else if (specSceneData.roomTemplate.roomDefinition[0].wallProperties.Length < 1) roomTemplateBroken = true;
            }

            if (specSceneData.currentRoomDefinition == null) currentRoomDefBroken = true;
            else if (specSceneData.currentRoomDefinition.wallProperties == null) currentRoomDefBroken = true;
            else if (specSceneData.currentRoomDefinition.wallProperties.Length < 1) currentRoomDefBroken = true;

            // This line is logged whether or not detailed logs are enabled.
            Debug.Log($"{"<color=yellow>Spec scene is broken and will be reset: "}{currentRoomDefBroken || roomTemplateBroken}</color>");

            if (roomTemplateBroken) {
                Debug.Log($"{"<color=yellow>Resetting room definitions</color>"}");
                UpdateRoomDefinitions(RoomManager.Instance.specRoomDefinitions.ToArray());
            }
            if (currentRoomDefBroken) {
                Debug.Log($"{"<color=yellow>Resetting current room</color>"}");
                // The first default room becomes the current room.
                UpdateCurrentRoom(RoomManager.Instance.defaultRoomDefinitions[0]);
            }

            // Returns true when anything was reset, and CheckTheRemoteSpecDORRATECConfigForUpdates uses
            // this to decide whether to re-upload the rooms.
            return currentRoomDefBroken || roomTemplateBroken;
        }
        
        /// <summary>
        /// Applies the stored server response to the scene, then rewrites its cache file. The
        /// stored response must be non-null.
        /// </summary>
        public void SyncSpecSceneWithTheRemoteDORRATECConfig() {
            SetSpecSceneModelData(remoteSpecSceneDORRATECConfig.config);
            SaveRemoteDORRATECConfig();
        }

        /// <summary>
        /// Uploads only the local room template. It fetches the server copy, replaces its room
        /// template and spec ID, stamps the time and user, and sends it back. Guests get the login
        /// popup and false, and offline calls return false.
        /// </summary>
        public async Task<bool> SaveSpecRoomsRemotely() {
            if (DorratecApplication.IsGuest) {
                UIGuestLogin.Instance.InitPopUp();
                return false;
            }
            
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected) {
                return false;
            }

            SpecDORRATECConfigResponse newRemoteSpecDORRATECConfig =
                await RemoteDataService.Instance.GetSpecDORRATECConfigAsync(specSceneData.specId);
            
            newRemoteSpecDORRATECConfig.config.roomTemplate = new SpecSceneModel.RoomModel();
            newRemoteSpecDORRATECConfig.config.roomTemplate = specSceneData.roomTemplate;
            newRemoteSpecDORRATECConfig.config.specId = specSceneData.specId;

            // This wait comes after the fetch, so it holds back only the upload.
            while(RemoteDataService.Instance.isSpecRequestInProgress == true) {
                await Task.Delay(500);
            }

            //Since this one doesnt save local file we manually save the modified info
            DateTime date = DateTime.Now;
            newRemoteSpecDORRATECConfig.config.modifiedDate = date.ToString();
            newRemoteSpecDORRATECConfig.config.modifiedBy = RemoteDataService.Instance.GetUserId();

            await RemoteDataService.Instance.SaveSpecConfigRemotelyAsync(newRemoteSpecDORRATECConfig.config);
            
            return true;
        }

        /// <summary>
        /// Captures RoomManager's rooms into specSceneData, which also saves locally, stamps it,
        /// uploads it, and makes it the stored remote copy before hiding the sync panel. Because
        /// that copy now carries the newest date, a later CompareConfigs call reports an update
        /// only for a later server date.
        /// </summary>
        public async Task<bool> SaveSpecSceneRemotely() {
            if (DorratecApplication.IsGuest) {
                UIGuestLogin.Instance.InitPopUp();
                return false;
            }
            
            ConnectivityChecker.Instance.CheckInternetConnection();
            if (!ConnectivityChecker.Instance.isConnected) {
                return false;
            }

            while(RemoteDataService.Instance.isSpecRequestInProgress == true) {
                await Task.Delay(500);
            }

            UpdateLocalRoomTemplate(RoomManager.Instance.specRoomDefinitions.ToArray(), RoomManager.Instance.currentRoomDefinition, RoomManager.Instance.currentRoomDefinition.roomId);

            DateTime date = DateTime.Now;
            specSceneData.modifiedDate = date.ToString();
            specSceneData.modifiedBy = RemoteDataService.Instance.GetUserId();
            
            
            // The response is built from the local model before the upload. The server's reply is
            // not read.
            SpecDORRATECConfigResponse specDORRATECConfigResponse = new SpecDORRATECConfigResponse(specSceneData);

            await RemoteDataService.Instance.SaveSpecConfigRemotelyAsync(specSceneData);

            remoteSpecSceneDORRATECConfig = specDORRATECConfigResponse;

            SaveRemoteDORRATECConfig();
            UIManager.Instance.ShowSyncPanel(false);
            return true;
        }

        /// <summary>
        /// Converts the JSON rooms into RoomDefinition objects, sets the current room, replaces
        /// RoomManager's room list, refreshes the room UI and the gallery, and then rebuilds the
        /// drawings. Without a room array the current room is not applied and the room list becomes
        /// empty.
        /// </summary>
        private void ApplySpecDataToScene() {
            if (specSceneData == null) {
                Debug.LogWarning("There's no spec scene data to apply to scene");
            }

            if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                Debug.Log("Applying local spec scene data to scene\n" + JsonUtility.ToJson(specSceneData));
            }
            
            //LOAD Room Definitions
            List<RoomDefinition> roomDefinitions = new List<RoomDefinition>();
            if (specSceneData.roomTemplate.roomDefinition != null) {
                foreach (RoomDefinitionJson roomDefinitionJson in specSceneData.roomTemplate.roomDefinition) {
                    List<WallProperties> wallPropertiesList = new List<WallProperties>();
                    foreach (WallPropertiesJson wallPropertiesJson in roomDefinitionJson.wallProperties) {
                        // Data without material IDs gets one -1 per division color, so 3 colors
                        // give [-1, -1, -1]. The value -1 is the one the ceiling lookup below
                        // treats as no material.
                        if (wallPropertiesJson.divisionMatIds.Count == 0) {
                            wallPropertiesJson.divisionMatIds = new List<int>();
                            for (int i = 0; i < wallPropertiesJson.divisionColor.Count; i++) {
                                wallPropertiesJson.divisionMatIds.Add(-1);
                            }
                        }
                        
                        wallPropertiesList.Add(new WallProperties(wallPropertiesJson));
                    }

                    List<RoomDefinition.CustomLight> lightList = new List<RoomDefinition.CustomLight>();
                    foreach (var lj in roomDefinitionJson.lights) {
                        lightList.Add(new RoomDefinition.CustomLight(lj));
                    }

                    // The ceiling is looked up only for IDs of 0 or more and is null otherwise.
                    // The floor is always looked up.
                    MaterialTileObject ceilingMat = roomDefinitionJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.ceilingMatId) : null;
                    MaterialTileObject floorMat = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.floorMatId);
                    
                    roomDefinitions.Add(new RoomDefinition(roomDefinitionJson.roomName,
                        wallPropertiesList, roomDefinitionJson.roomId, roomDefinitionJson.ceilingMat, ceilingMat, roomDefinitionJson.ceilingMatId, 
                        floorMat, roomDefinitionJson.floorMatId, roomDefinitionJson.wallThickness, roomDefinitionJson.ceilingHeight,
                        roomDefinitionJson.snappingValue, lightList, null));
                }
                
                
                //Load Current Room Definition
                RoomDefinitionJson currentRoomDefinitionJson = specSceneData.currentRoomDefinition;
                List<WallProperties> currentWallPropertiesList = new List<WallProperties>();
                foreach (WallPropertiesJson wallPropertiesJson in currentRoomDefinitionJson.wallProperties) {
                    if (wallPropertiesJson.divisionMatIds.Count == 0) {
                        wallPropertiesJson.divisionMatIds = new List<int>();
                        for (int i = 0; i < wallPropertiesJson.divisionColor.Count; i++) {
                            wallPropertiesJson.divisionMatIds.Add(-1);
                        }
                    }
                    
                    currentWallPropertiesList.Add(new WallProperties(wallPropertiesJson));
                }

                List<RoomDefinition.CustomLight> currentLightList = new List<RoomDefinition.CustomLight>();
                foreach (var lj in currentRoomDefinitionJson.lights) {
                    currentLightList.Add(new RoomDefinition.CustomLight(lj));
                }

                MaterialTileObject ceilingMat2 = currentRoomDefinitionJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(currentRoomDefinitionJson.ceilingMatId) : null;
                MaterialTileObject floorMat2 = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(currentRoomDefinitionJson.floorMatId);
                
                RoomManager.Instance.SetCurrentRoomTemplate(new RoomDefinition(currentRoomDefinitionJson.roomName,
                    currentWallPropertiesList, currentRoomDefinitionJson.roomId, currentRoomDefinitionJson.ceilingMat, ceilingMat2, currentRoomDefinitionJson.ceilingMatId,
                    floorMat2, currentRoomDefinitionJson.floorMatId, currentRoomDefinitionJson.wallThickness,
                    currentRoomDefinitionJson.ceilingHeight, currentRoomDefinitionJson.snappingValue, currentLightList, null), false);
            }

            RoomManager.Instance.specRoomDefinitions = new List<RoomDefinition>(roomDefinitions);

            UIManager.Instance.PopulateRoomTemplatesUI();

            // The gallery load is not awaited, so drawings are built while images load.
            imageGallery.PopulateGalleryAsync(specSceneData.screenShots, specSceneData.specId);

            CreateDrawingsInstances();
        }

        /// <summary>
        /// Restores every saved drawing model. A foreach over an array reads the field once, so the
        /// loop is unaffected when each AddNewDrawingInstance call, through Add, replaces
        /// specSceneData.drawingsInstances with a new array.
        /// </summary>
        private void CreateDrawingsInstances() {
            //Empty spec
            if (specSceneData == null || specSceneData.drawingsInstances == null ||
                specSceneData.drawingsInstances.Length == 0) {
                return;
            }
            foreach(SpecSceneModel.DrawingInstanceModel drawingInstanceModel in specSceneData.drawingsInstances)
                AddNewDrawingInstance(drawingInstanceModel.drawingId, 
                    drawingInstanceModel.drawingInstanceId,
                    drawingInstanceModel.drawingPosition, 
                    drawingInstanceModel.drawingRotation, 
                    drawingInstanceModel.mainProductOffsetHeight,
                    drawingInstanceModel.mainProductOffsetHeightName,
                    drawingInstanceModel.isOfflineDrawing,
                    drawingInstanceModel.offlineProductName
                    );
        }
        /// <summary>
        /// Writes the rooms and the current room into specSceneData in JSON form, gives IDs to
        /// rooms that lack one, rebuilds RoomManager's room list and current room from the result,
        /// and saves. New IDs are also written back onto the RoomDefinition objects that were
        /// passed in.
        /// </summary>
        public void UpdateLocalRoomTemplate(RoomDefinition[] roomDefinitions, RoomDefinition currentRoomDefinition, string roomDefId)
        {
            if (DorratecApplication.Instance.EnableDetailedDebugLogs)
            {
                Debug.Log($"{"Updating local room template, spec"}");
            }

            List<RoomDefinitionJson> newRoomDefinitions = new List<RoomDefinitionJson>();
            
            for (int i = 0; i < roomDefinitions.Length; i++)
            {
                //Fixes corruption probably
                if (roomDefinitions[i].lights == null)
                {
                    roomDefinitions[i].lights = new List<RoomDefinition.CustomLight>();
                    roomDefinitions[i].lights.Add(new RoomDefinition.CustomLight());
                }
                // After the null check above, a null list or an empty list both end with exactly
                // one default light.
                if (roomDefinitions[i].lights.Count < 1)
                {
                    roomDefinitions[i].lights = new List<RoomDefinition.CustomLight>();
                    roomDefinitions[i].lights.Add(new RoomDefinition.CustomLight());
                }
                
                
                RoomDefinitionJson roomDefinitionJson = new RoomDefinitionJson(roomDefinitions[i]);
                

                string roomId = "";
                if (string.IsNullOrEmpty(roomDefinitions[i].roomId)) {
                    int lastId = specSceneData.roomTemplate.lastRoomId + 1;
                    specSceneData.roomTemplate.lastRoomId = lastId;
                    // Spec "12" with lastRoomId 4 gives counter 5 and ID "120005". The format pads
                    // to at least four digits, so counter 12345 would give five.
                    roomId = specSceneData.specId + lastId.ToString("0000");
                    roomDefinitions[i].roomId = roomId;
                }
                else {
                    roomId = roomDefinitions[i].roomId;
                }

                roomDefinitionJson.roomId = roomId;
                newRoomDefinitions.Add(roomDefinitionJson);
            }

            // With no current room ID given, the first room's ID is used, including one just
            // issued above.
            if (string.IsNullOrEmpty(roomDefId) && roomDefinitions.Length != 0)
            {
                roomDefId = roomDefinitions[0].roomId;
            }

            // The JSON round trip makes a separate copy, so the light and ID repairs below do not
            // change the caller's object.
            currentRoomDefinition = JsonUtility.FromJson<RoomDefinition>(JsonUtility.ToJson(currentRoomDefinition));
            
            specSceneData.roomTemplate.roomDefinition = newRoomDefinitions.ToArray();
            specSceneData.roomTemplate.currentRoomId = roomDefId;

            if (currentRoomDefinition.lights == null)
            {
                currentRoomDefinition.lights = new List<RoomDefinition.CustomLight>();
                currentRoomDefinition.lights.Add(new RoomDefinition.CustomLight());
            }

            if (currentRoomDefinition.lights.Count < 1)
            {
                currentRoomDefinition.lights = new List<RoomDefinition.CustomLight>();
                currentRoomDefinition.lights.Add(new RoomDefinition.CustomLight());
            }
            
            if (string.IsNullOrEmpty(currentRoomDefinition.roomId))
            {
                currentRoomDefinition.roomId = roomDefId;
            }

            specSceneData.currentRoomDefinition = new RoomDefinitionJson(currentRoomDefinition);
            
            //LOAD Room Definitions
            List<RoomDefinition> newSpecRoomDefinitions = new List<RoomDefinition>();
            // There is one JSON entry per input room, in the same order, so the icon can be read
            // from the input array at the same index.
            for (int i = 0; i < specSceneData.roomTemplate.roomDefinition.Length; i++) {
                RoomDefinitionJson roomDefinitionJson = specSceneData.roomTemplate.roomDefinition[i];
                
                MaterialTileObject ceilingMat = roomDefinitionJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.ceilingMatId) : null;
                MaterialTileObject floorMat = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.floorMatId);
                
                List<WallProperties> wallPropertiesList = new List<WallProperties>();
                foreach (WallPropertiesJson wallPropertiesJson in roomDefinitionJson.wallProperties) {
                    wallPropertiesList.Add(new WallProperties(wallPropertiesJson));
                }

                List<RoomDefinition.CustomLight> lightList = new List<RoomDefinition.CustomLight>();
                foreach (var lj in roomDefinitionJson.lights) {
                    lightList.Add(new RoomDefinition.CustomLight(lj));
                }
                
                newSpecRoomDefinitions.Add(new RoomDefinition(roomDefinitionJson.roomName,
                    wallPropertiesList, roomDefinitionJson.roomId, roomDefinitionJson.ceilingMat, ceilingMat, roomDefinitionJson.ceilingMatId, 
                    floorMat, roomDefinitionJson.floorMatId, roomDefinitionJson.wallThickness, roomDefinitionJson.ceilingHeight,
                    roomDefinitionJson.snappingValue, lightList, roomDefinitions[i].icon));
            }

            RoomManager.Instance.specRoomDefinitions = new List<RoomDefinition>(newSpecRoomDefinitions);
            RoomManager.Instance.SetCurrentRoomTemplate(new RoomDefinition(currentRoomDefinition), false);

            SaveLocalSpecScene();
        }

        /// <summary>
        /// Same room conversion as UpdateLocalRoomTemplate, without touching the current room,
        /// followed by recomputing the room counter from the last room's ID and a save.
        /// </summary>
        public void UpdateRoomDefinitions(RoomDefinition[] roomDefinitions)
        {
            if (DorratecApplication.Instance.EnableDetailedDebugLogs)
            {
                Debug.Log($"{"Updating local room template, spec"}");
            }

            List<RoomDefinitionJson> newRoomDefinitions = new List<RoomDefinitionJson>();
            
            for (int i = 0; i < roomDefinitions.Length; i++)
            {
                //Fixes corruption probably
                if (roomDefinitions[i].lights == null)
                {
                    roomDefinitions[i].lights = new List<RoomDefinition.CustomLight>();
                    roomDefinitions[i].lights.Add(new RoomDefinition.CustomLight());
                }
                if (roomDefinitions[i].lights.Count < 1)
                {
                    roomDefinitions[i].lights = new List<RoomDefinition.CustomLight>();
                    roomDefinitions[i].lights.Add(new RoomDefinition.CustomLight());
                }
                
                RoomDefinitionJson roomDefinitionJson = new RoomDefinitionJson(roomDefinitions[i]);

                string roomId = "";
                if (string.IsNullOrEmpty(roomDefinitions[i].roomId)) {
                    int lastId = specSceneData.roomTemplate.lastRoomId + 1;
                    specSceneData.roomTemplate.lastRoomId = lastId;
                    roomId = specSceneData.specId + lastId.ToString("0000");
                    roomDefinitions[i].roomId = roomId;
                } else {
                    roomId = roomDefinitions[i].roomId;
                }

                roomDefinitionJson.roomId = roomId;
                newRoomDefinitions.Add(roomDefinitionJson);
            }

            specSceneData.roomTemplate.roomDefinition = newRoomDefinitions.ToArray();

            //LOAD Room Definitions
            List<RoomDefinition> newSpecRoomDefinitions = new List<RoomDefinition>();
            for (int i = 0; i < specSceneData.roomTemplate.roomDefinition.Length; i++) {
                RoomDefinitionJson roomDefinitionJson = specSceneData.roomTemplate.roomDefinition[i];

                MaterialTileObject ceilingMat = roomDefinitionJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.ceilingMatId) : null;
                MaterialTileObject floorMat = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefinitionJson.floorMatId);
                
                List<WallProperties> wallPropertiesList = new List<WallProperties>();
                foreach (WallPropertiesJson wallPropertiesJson in roomDefinitionJson.wallProperties) {
                    wallPropertiesList.Add(new WallProperties(wallPropertiesJson));
                }

                List<RoomDefinition.CustomLight> lightList = new List<RoomDefinition.CustomLight>();
                foreach (var lj in roomDefinitionJson.lights) {
                    lightList.Add(new RoomDefinition.CustomLight(lj));
                }
                
                newSpecRoomDefinitions.Add(new RoomDefinition(roomDefinitionJson.roomName,
                    wallPropertiesList, roomDefinitionJson.roomId, roomDefinitionJson.ceilingMat, ceilingMat, roomDefinitionJson.ceilingMatId, 
                    floorMat, roomDefinitionJson.floorMatId, roomDefinitionJson.wallThickness, roomDefinitionJson.ceilingHeight,
                    roomDefinitionJson.snappingValue, lightList, roomDefinitions[i].icon));
            }
            
            //This should fix issues with remote spec being out of sync with current room definition, in case it still has remnants of old
            int lastElement = specSceneData.roomTemplate.roomDefinition.Length - 1;
            // This step runs only when there are at least two rooms, because lastElement > 0 skips
            // index 0. roomId is built as specId followed by a four-digit counter, so the counter
            // is its last four digits. For example, spec "12" with counter 3 gives "120003", which
            // gives 3.
            if (lastElement > 0) {
                specSceneData.roomTemplate.lastRoomId = (int)(long.Parse(specSceneData.roomTemplate.roomDefinition[lastElement].roomId) % 10000);
            }

            RoomManager.Instance.specRoomDefinitions = new List<RoomDefinition>(newSpecRoomDefinitions);

            SaveLocalSpecScene();
        }

        /// <summary>
        /// Stores a copy of the given room as the current room and applies it. A missing ID falls
        /// back to the first template room's ID, but only when the template has rooms.
        /// </summary>
        private void UpdateCurrentRoom(RoomDefinition currentRoomDefinition)
        {
            string id = currentRoomDefinition.roomId;
            if (string.IsNullOrEmpty(currentRoomDefinition.roomId) && specSceneData.roomTemplate.roomDefinition.Length != 0)
            {
                id = specSceneData.roomTemplate.roomDefinition[0].roomId;
            }
            
            // The copy keeps the light repair below off the caller's object, which is an entry of
            // RoomManager's default list when called from VerifySpecScene.
            currentRoomDefinition = JsonUtility.FromJson<RoomDefinition>(JsonUtility.ToJson(currentRoomDefinition));

            if (currentRoomDefinition.lights == null)
            {
                currentRoomDefinition.lights = new List<RoomDefinition.CustomLight>();
                currentRoomDefinition.lights.Add(new RoomDefinition.CustomLight());
            }

            if (currentRoomDefinition.lights.Count < 1)
            {
                currentRoomDefinition.lights = new List<RoomDefinition.CustomLight>();
                currentRoomDefinition.lights.Add(new RoomDefinition.CustomLight());
            }

            specSceneData.roomTemplate.currentRoomId = id;
            
            if (string.IsNullOrEmpty(currentRoomDefinition.roomId))
            {
                currentRoomDefinition.roomId = id;
            }
            
            specSceneData.currentRoomDefinition = new RoomDefinitionJson(currentRoomDefinition);

            RoomManager.Instance.SetCurrentRoomTemplate(new RoomDefinition(currentRoomDefinition), false);
            
            SaveLocalSpecScene();
        }

        /// <summary>
        /// Fills in a null drawing array on the model passed in and returns that same model.
        /// </summary>
        private SpecSceneModel FixDorratecConfigResponseArrayErrors(SpecSceneModel originalConfig) {
            if (originalConfig.drawingsInstances == null) {
                originalConfig.drawingsInstances = new SpecSceneModel.DrawingInstanceModel[0];
            }
            
            return originalConfig;
        }

        /// <summary>
        /// Appends a screenshot to the local model and then merges with the server copy. Being
        /// async void, its caller cannot await it. The local cache file is written only if the
        /// server copy has screenshots, but the merged list is uploaded either way.
        /// </summary>
        public async void AddScreenShotToSpec(string fileID, string fileName, DORRATECImageType imageType) {
            SpecSceneModel.ScreenShot newScreenShot = new SpecSceneModel.ScreenShot();
            newScreenShot.screenShotId = fileID;
            newScreenShot.screenShotName = fileName;
            newScreenShot.imageType = imageType;
            if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                print("Image saving a " + imageType);
            }
            
            List<SpecSceneModel.ScreenShot> screenShots = new List<SpecSceneModel.ScreenShot>(specSceneData.screenShots);

            if (!screenShots.Contains(newScreenShot)) {
                screenShots.Add(newScreenShot);
            }
            
            specSceneData.screenShots = screenShots.ToArray();

            SpecDORRATECConfigResponse newRemoteSpecDORRATECConfig =
                await RemoteDataService.Instance.GetSpecDORRATECConfigAsync(specSceneData.specId);
            
            SyncSpecScreenshots(newRemoteSpecDORRATECConfig?.config);
        }
		
		/// <summary>
		/// Fetches the server copy first, removes the first local entry for each ID, saves, and
		/// puts the filtered list into both the stored and the fetched server copy. Because the
		/// fetched copy was overwritten, the merge below cannot add the removed screenshots back.
		/// </summary>
		public async void RemoveScreenShotsFromSpec(List<string> fileIds) {
            SpecDORRATECConfigResponse remoteSpecDORRATECConfig =
                await RemoteDataService.Instance.GetSpecDORRATECConfigAsync(specSceneData.specId);
            
            List<SpecSceneModel.ScreenShot> screenShots = new List<SpecSceneModel.ScreenShot>(specSceneData.screenShots);

            foreach (string id in fileIds)
            {
                int index = screenShots.FindIndex(x => string.Equals(x.screenShotId, id));
                if (index > -1)
                {
                    screenShots.RemoveAt(index);
                }
            }
            
            specSceneData.screenShots = screenShots.ToArray();

            SaveLocalSpecScene();
            
            if (remoteSpecSceneDORRATECConfig != null) {
                remoteSpecSceneDORRATECConfig.config.screenShots = screenShots.ToArray();
                SaveRemoteDORRATECConfig();
            }

            if (remoteSpecDORRATECConfig != null) {
                remoteSpecDORRATECConfig.config.screenShots = screenShots.ToArray();
            }
            SyncSpecScreenshots(remoteSpecDORRATECConfig?.config);
            
            await imageGallery.PopulateGalleryAsync(screenShots.ToArray(), specSceneData.specId);
        }

        /// <summary>
        /// Merges screenshots by ID: local entries first, then server entries not already present.
        /// Local [A, B] with server [B, C] gives [A, B, C]. The result is uploaded on the server
        /// model and shown in the gallery.
        /// </summary>
        private async void SyncSpecScreenshots(SpecSceneModel remoteModel) {
            if (string.IsNullOrEmpty(specSceneData.specId)) {
                Debug.LogError("No Spec ID set!");
            }
            
            // With no usable server model, a blank one for the local spec is built. The upload
            // below then carries only the local screenshots on top of that blank model.
            if (remoteModel == null || string.IsNullOrEmpty(remoteModel.specId)) {
                remoteModel = new SpecSceneModel(specSceneData.specId) {
                    specId = specSceneData.specId
                };
                if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                    Debug.Log("<color=orange>" + remoteModel.specId + "</color>");
                }
            }

            List<SpecSceneModel.ScreenShot> screenShots;
            if (specSceneData != null && specSceneData.screenShots != null && specSceneData.screenShots.Length != 0) {
                screenShots = new List<SpecSceneModel.ScreenShot>(specSceneData.screenShots);
            }
            else {
                screenShots = new List<SpecSceneModel.ScreenShot>();
            }

            // The local files are rewritten only when the server had screenshots to merge.
            if (remoteModel.screenShots != null && remoteModel.screenShots.Length != 0) {
                for (int i = 0; i < remoteModel.screenShots.Length; i++) {
                    bool isInLocalList = false;
                    for (int j = 0; j < screenShots.Count; j++) {
                        if (screenShots[j].screenShotId == remoteModel.screenShots[i].screenShotId) {
                            isInLocalList = true;
                        }
                    }

                    if (!isInLocalList) {
                        screenShots.Add(remoteModel.screenShots[i]);
                    }
                }

                specSceneData.screenShots = screenShots.ToArray();
                SaveLocalSpecScene();
                
                if (remoteSpecSceneDORRATECConfig != null) {
                    remoteSpecSceneDORRATECConfig.config.screenShots = screenShots.ToArray();
                    SaveRemoteDORRATECConfig();
                }
            }

            remoteModel.screenShots = screenShots.ToArray();

            await RemoteDataService.Instance.SaveSpecConfigRemotelyAsync(remoteModel);
            // Unlike the load path, the gallery is filled through the synchronous call here.
            imageGallery.PopulateGallery(screenShots.ToArray(), specSceneData.specId);
        }



    }
}
