using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TaltaTia;
using TaltaTia.Remote.Types;
using DORRATEC.NetworkService;
using System.Threading.Tasks;

namespace DORRATEC
{
    /// <summary>
    /// Main class used to manage the interactions between the scene and the locally persisted file-config
    /// </summary>
    public class ProjectConfigManager : MonoBehaviour
    {
        ///<summary>
        /// The singleton instance of ProjectConfigManager.
        /// </summary>
        public static ProjectConfigManager Instance {
            // Resolved lazily so callers that run before this object's Awake still find the scene
            // instance; stays null if no ProjectConfigManager exists in the scene.
            get {
                if (instance == null)
                {
                    instance = FindObjectOfType<ProjectConfigManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Last config returned by the remote endpoint; null when no cached copy was found on disk.
        /// </summary>
        [SerializeField]
        private ProjectDORRATECConfigResponse remoteProjectDORRATECConfig;
        
        /// <summary>
        /// Starts with an empty project id, so saving before a load would write to a file named
        /// only "_scene.json".
        /// </summary>
        [SerializeField]
        private ProjectSceneModel projectSceneData = new ProjectSceneModel("");

        public ProjectResult currentProject;

        public string GetProjectId()
        {
            return projectSceneData.projectId;
        }

        private static ProjectConfigManager instance;
        
        private void Awake()
        {
            // Overwrites any instance found earlier, so with two managers in a scene the last one
            // to wake wins.
            instance = this;
        }

        /// <summary>
        /// Constructs a file path on the local machine for storing the locally persisted project scene model
        /// </summary>
        /// <param name="projectId">The id of the current project</param>
        /// <returns>The local file system path</returns>
        private string GetProjectSceneFilePath(string projectId) {
            // One file per project in the shared cache folder, e.g. project "42" maps to
            // "42_scene.json".
            string projectSceneConfigFileName = projectId + "_scene.json";
            return Path.Combine(AssetPathCommon.GetProjectCachePath(), projectSceneConfigFileName);
        }
        /// <summary>
        /// Constructs a file path on the local machine for storing the locally persisted configuration model
        /// Inclunding the last remote config granted by the project endpoint
        /// </summary>
        /// <param name="projectId">The id of the current project</param>
        /// <returns>The local file system path</returns>
        private string GetProjectDORRATECConfigFilePath(string projectId)
        {
            string projectSceneConfigFileName = projectId + "_vsbconfig.json";
            return Path.Combine(AssetPathCommon.GetProjectCachePath(), projectSceneConfigFileName);
        }

        /// <summary>
        /// Returns a remote project model from the backend API
        /// </summary>
        /// <param name="projectId">The id of the remote project</param>
        /// <returns>True if the data was retrieved or False if there's no connectivity</returns>
        public async Task<bool> GetCurrentProject(string projectId)
        {
            // Connectivity is re-checked on every call; when offline, currentProject keeps its
            // previous value.
            ConnectivityChecker.Instance.CheckInternetConnection();

            if (!ConnectivityChecker.Instance.isConnected)
            {
                return false;
            }
            currentProject = await RemoteDataService.Instance.GetProjectAsync(projectId);

            return true;
        }
        /// <summary>
        /// Loads the local project scene associated with the projectId
        /// </summary>
        /// <param name="projectId">The project id of the project</param>
        /// <returns>True if the project config file is found and loaded, False if it's not found and a new empty project scene is stored</returns>
        public bool LoadLocalProjectScene(string projectId)
        {
            if (string.IsNullOrEmpty(projectId))
            {
                Debug.LogWarning("LoadLocaLProjectScene with empty projectId failed");
                return false;
            }

            // Builds the same path as GetProjectSceneFilePath; both must change together or loads
            // and saves will use different files.
            string localConfigFileName = projectId + "_scene.json";

            string localConfigFileFullPath = Path.Combine(AssetPathCommon.GetProjectCachePath(), localConfigFileName);

            string configText = String.Empty;

            if (File.Exists(localConfigFileFullPath))
            {
                configText = File.ReadAllText(localConfigFileFullPath);

                Debug.Log("Config: " + configText);

                // FromJson replaces the whole model, so any state held in memory for another
                // project is dropped.
                projectSceneData = JsonUtility.FromJson<ProjectSceneModel>(configText);
                // Files written without an id are adopted by the requested project, so later saves
                // go to the same file name.
                if (String.IsNullOrEmpty(projectSceneData.projectId))
                {
                    projectSceneData.projectId = projectId;
                }

                Debug.Log("Loaded local project scene from filepath " + localConfigFileFullPath);

                ApplyProjectDataToScene();

                return true;
            }
            else
            {
                // A missing file is not an error: a blank model is created and written at once, so
                // the next load succeeds and returns true.
                projectSceneData = new ProjectSceneModel(projectId);

                Debug.LogWarning("Could not find a local project scene file to load at path " + localConfigFileFullPath + "\nID:" + projectId + "\n" + JsonUtility.ToJson(projectSceneData));
                
                SaveLocalProjectScene();

                return false;
            }
        }
        
        /// <summary>
        /// Loads the DORRATEC config from the last time the remote endpoint was called for the current project
        /// </summary>
        /// <param name="projectId">The id of the current project</param>
        /// <returns>True if the file is found and the data is deserialized and loaded or False otherwise</returns>
        public bool LoadLastRemoteDORRATECConfig(string projectId)
        {
            if (String.IsNullOrEmpty(projectId))
            {
                Debug.LogWarning("LoadLastRemoteVSBCOnfig with empty projectId failed");
                return false;
            }
            // Sets the project id even when the file is missing, so later saves target this
            // project.
            projectSceneData.projectId = projectId;
            string localConfigFileName = projectId + "_vsbconfig.json";

            string localConfigFileFullPath = Path.Combine(AssetPathCommon.GetProjectCachePath(), localConfigFileName);
            string configText = String.Empty;
            if (File.Exists(localConfigFileFullPath))
            {
                configText = File.ReadAllText(localConfigFileFullPath);

                remoteProjectDORRATECConfig = JsonUtility.FromJson<ProjectDORRATECConfigResponse>(configText);
                
                Debug.Log("Loaded last project dorratec config from filepath " + localConfigFileFullPath);

                return true;
            }
            else
            {
                Debug.LogWarning("Could not find a local project dorratec config file to load at path " + localConfigFileFullPath);
                // Cleared so a config cached for a previous project cannot be compared against
                // this one.
                remoteProjectDORRATECConfig = null;
                return false;
            }
        }
        /// <summary>
        /// Stores the current project scene to the disk
        /// </summary>
        public void SaveLocalProjectScene() {
            string projectSceneJson = JsonUtility.ToJson(projectSceneData, true);

            string filepath = GetProjectSceneFilePath(projectSceneData.projectId);
            // The cache folder may not exist on first run; WriteAllText would throw without it.
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetProjectCachePath());
            File.WriteAllText(filepath, projectSceneJson);

            FlushToWebGLFileSystem();
        }

        private void FlushToWebGLFileSystem()
        {
        }

        public void SaveRemoteDORRATECConfig()
        {
            // Guests never persist the remote config locally, so their cache holds only the scene
            // file.
            if (DorratecApplication.IsGuest)
            {
                return;
            }
            var json = JsonUtility.ToJson(remoteProjectDORRATECConfig, true);

            var filepath = GetProjectDORRATECConfigFilePath(projectSceneData.projectId);
            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetProjectCachePath());
            File.WriteAllText(filepath, json);
            FlushToWebGLFileSystem();
        }

        /// <summary>
        /// Order matters: the scene is updated from the new model before it is written to disk.
        /// </summary>
        public void SetProjectSceneModelData(ProjectSceneModel projectSceneModelData)
        {
            projectSceneData = projectSceneModelData;

            ApplyProjectDataToScene();

            SaveLocalProjectScene();
        }

        /// <summary>
        /// Calls the remote API to check if the local project scene config is different from the remote one.
        /// If the remote scene layout is different, the local scene gets updated with the remote changes.
        /// </summary>
        /// <returns>Returns False if there's no project, no connectivity or the configs are the same, True otherwise</returns>
        public async Task<bool> CheckTheRemoteProjectDORRATECConfigForUpdates()

        {
            // Without a loaded project there is no id to query, so nothing is fetched and no
            // defaults are written.
            if (String.IsNullOrEmpty(projectSceneData?.projectId))
            {
                Debug.LogWarning("No project ID detected");
                return false;
            }

            ConnectivityChecker.Instance.CheckInternetConnection();

            if (!ConnectivityChecker.Instance.isConnected)
            {
                return false;
            }

            Debug.Log("Checking the remote project dorratec config for updates for project " + projectSceneData.projectId);

            var retrievedRemoteProjectDORRATECConfig = await DORRATEC.NetworkService.RemoteDataService.Instance.GetProjectDORRATECConfigAsync(projectSceneData.projectId);
            if (remoteProjectDORRATECConfig != null)
            {
                Debug.Log("Current project dorratec config: " + remoteProjectDORRATECConfig.ToString());
            }
            else
            {
                Debug.Log("There's no local dorratec config available for project " + projectSceneData.projectId);
            }

            if (retrievedRemoteProjectDORRATECConfig != null)
            {
                Debug.Log("New project dorratec config: " + retrievedRemoteProjectDORRATECConfig.ToString());
            }
            else
            {
                Debug.Log("There was no new dorratec config retrieved for project " + projectSceneData.projectId);
            }

            if (retrievedRemoteProjectDORRATECConfig != null)
            {
                // The comparison only runs when the cached config holds one or more entries; with
                // none the retrieved config is applied without comparing. Only entry 0 is
                // compared (JsonUtility writes an object, not a bare array).
                if (remoteProjectDORRATECConfig != null && remoteProjectDORRATECConfig?.config != null && remoteProjectDORRATECConfig?.config?.Length>0)
                {
                        var currentJson = JsonUtility.ToJson(remoteProjectDORRATECConfig.config[0]);
                        var remoteJson = JsonUtility.ToJson(retrievedRemoteProjectDORRATECConfig.config[0]);

                        // Equal serialized JSON means the remote layout has not changed, so the
                        // scene is left alone and false is returned.
                        if (String.Equals(currentJson,remoteJson))
                        {
                            Debug.Log("Project configs are the same");
                            return false;
                        }
                        else
                        {
                            Debug.Log("Project configs are different, setting the room definitions");
                        }
                    }

                // Replaces the cache before syncing, so SyncProjectSceneWithTheRemoteDORRATECConfig
                // reads the new data.
                remoteProjectDORRATECConfig = retrievedRemoteProjectDORRATECConfig;

                // Update the local record
                SyncProjectSceneWithTheRemoteDORRATECConfig();
            }

            // lastRoomId stays 0 until a room has been given a generated id, so 0 is read as a
            // project with no rooms yet.
            if (this.projectSceneData.lastRoomId == 0)
            {
                Debug.Log("Project remote config doesn't exist or has no rooms");
                // set default layouts
                UpdateLocalRoomTemplate(RoomManager.Instance.defaultRoomDefinitions.ToArray());

                // Guests get the default rooms in memory, but nothing is uploaded for them.
                if (!DorratecApplication.IsGuest)
                {
                    var saveResult = await DORRATEC.NetworkService.RemoteDataService.Instance.SaveProjectConfigRemotelyAsync(projectSceneData);
                    // The save response becomes the new cache so the next update check compares
                    // against what the server stored.
                    remoteProjectDORRATECConfig = saveResult;

                    SaveRemoteDORRATECConfig();
                    SaveLocalProjectScene();
                }
            }

            return true;
        }

        public void SyncProjectSceneWithTheRemoteDORRATECConfig()
        {
            // Null config or an empty array both fall to the else branch.
            if (this.remoteProjectDORRATECConfig?.config?.Length > 0)
            {
                // Update local copy
                SetProjectSceneModelData(this.remoteProjectDORRATECConfig.config[0]);
                SaveRemoteDORRATECConfig();
            }
            else
            {
                // Init Project SceneConfig with current Data
                remoteProjectDORRATECConfig = new ProjectDORRATECConfigResponse(projectSceneData);
                SetProjectSceneModelData(this.remoteProjectDORRATECConfig.config[0]);
                SaveRemoteDORRATECConfig();
            }
        }

        /// <summary>
        /// Calls the remote API to save the changes in the current scene to the remote project
        /// </summary>
        /// <returns>Returns true if successful, false otherwise</returns>
        public async Task<bool> SaveProjectSceneRemotely()
        {
            // Guests are shown the login pop-up and nothing is sent.
            if (DorratecApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return false;
            }

            ConnectivityChecker.Instance.CheckInternetConnection();

            if (!ConnectivityChecker.Instance.isConnected)
            {
                return false;
            }

            if (String.IsNullOrEmpty(projectSceneData?.projectId))
            {
                Debug.LogWarning("No project ID detected");
                return false;
            }

            
            // Writes the current in-scene rooms into the model and assigns ids to new rooms before
            // upload.
            UpdateLocalRoomTemplate(RoomManager.Instance.projectRoomDefinitions.ToArray());

            var saveResult = await DORRATEC.NetworkService.RemoteDataService.Instance.SaveProjectConfigRemotelyAsync(projectSceneData);
            remoteProjectDORRATECConfig = saveResult;

            SaveRemoteDORRATECConfig();
            return true;

        }

        /// <summary>
        /// Take project data and apply to scene
        /// </summary>
        private void ApplyProjectDataToScene()
        {
            if (projectSceneData == null)
            {
                Debug.LogWarning("There's no project scene data to apply to scene");
                return;
            }

            Debug.Log("Applying local project scene data to scene\n" + JsonUtility.ToJson(projectSceneData));

            // Null or empty room arrays leave RoomManager's current rooms in place instead of
            // clearing them.
            if (projectSceneData.roomDefinition != null && projectSceneData.roomDefinition.Length > 0)
            {
                List<RoomDefinition> projectRoomDefinition = new List<RoomDefinition>();

                foreach (var rd in projectSceneData.roomDefinition)
                {
                    var wallProps = new List<WallProperties>();
                    foreach (var wp in rd.wallProperties)
                    {
                        // Older data may lack per-division material ids; each division is padded
                        // with -1 so both lists have equal length.
                        if (wp.divisionMatIds.Count == 0)
                        {
                            wp.divisionMatIds = new List<int>();
                            for (int i = 0; i < wp.divisionColor.Count; i++)
                            {
                                wp.divisionMatIds.Add(-1);
                            }
                        }
                        wallProps.Add(new WallProperties(wp));
                    }

                    var lights = new List<RoomDefinition.CustomLight>();
                    foreach (var light in rd.lights)
                    {
                        lights.Add(new RoomDefinition.CustomLight(light));
                    }

                    // A negative ceilingMatId means no ceiling material, so no tile is looked up.
                    var ceilingTile = rd.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(rd.ceilingMatId) : null;
                    var floorTile = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(rd.floorMatId);

                    projectRoomDefinition.Add(new RoomDefinition(rd.roomName, wallProps, rd.roomId, rd.ceilingMat, ceilingTile, rd.ceilingMatId, floorTile, rd.floorMatId, rd.wallThickness, rd.ceilingHeight, rd.snappingValue, lights));
                }

                RoomManager.Instance.projectRoomDefinitions = new List<RoomDefinition>(projectRoomDefinition);
            }
        }

        /// <summary>
        /// Converts runtime rooms to their JSON form, gives new rooms ids, then rebuilds
        /// RoomManager's list from the result and saves. The array passed in is changed in place:
        /// lights and roomId are filled in.
        /// </summary>
        public void UpdateLocalRoomTemplate(RoomDefinition[] roomDefinition)
        {
            // With no project id, no room ids can be built, so nothing is changed.
            if (String.IsNullOrEmpty(projectSceneData?.projectId))
            {
                return;
            }

            Debug.Log("Updating local room template, project");

            List<RoomDefinitionJson> projectRoomDefinition = new List<RoomDefinitionJson>();
            for (int i = 0; i < roomDefinition.Length; i++)
            {
                // Null and empty light lists are both replaced by a single default light, so every
                // stored room has at least one light.
                if (roomDefinition[i].lights == null)
                {
                    roomDefinition[i].lights = new List<RoomDefinition.CustomLight>();

                    roomDefinition[i].lights.Add(new RoomDefinition.CustomLight());
                }

                if (roomDefinition[i].lights.Count<1)
                {
                    roomDefinition[i].lights = new List<RoomDefinition.CustomLight>();

                    roomDefinition[i].lights.Add(new RoomDefinition.CustomLight());
                }


                var rd = new RoomDefinitionJson(roomDefinition[i]);
                rd.roomName = roomDefinition[i].roomName;

                var wallProps = new List<WallPropertiesJson>();
                foreach (var wp in roomDefinition[i].wallProperties)
                {
                    wallProps.Add(new WallPropertiesJson(wp));
                }
                rd.wallProperties = wallProps.ToArray();

                var roomId = "";
                // Ids under 1000 are treated as template ids and replaced. For example, project
                // "77" with lastRoomId 4 gives the next room the id "770005". A non-numeric id
                // makes long.Parse throw.
                if (string.IsNullOrEmpty(roomDefinition[i].roomId) || long.Parse(roomDefinition[i].roomId)<1000)
                {
                    projectSceneData.lastRoomId += 1;
                    // The 4-digit padding keeps ids above 1000 from the fifth digit onward, so
                    // they are never reassigned later.
                    roomId = projectSceneData.projectId + projectSceneData.lastRoomId.ToString("0000");
                    roomDefinition[i].roomId = roomId;
                } else
                {
                    roomId = roomDefinition[i].roomId;
                }

                rd.roomId = roomId;

                projectRoomDefinition.Add(rd);
            }
            projectSceneData.roomDefinition = projectRoomDefinition.ToArray();

            List<RoomDefinition> projectRoomDefinition1 = new List<RoomDefinition>();

            // Rebuilt from the JSON form so RoomManager holds the same ids and padded division
            // data that is saved. roomDefinition[i] lines up with this index because both arrays
            // have the same order.
            for (int i = 0; i < projectSceneData.roomDefinition.Length; i++)
            {
                var rd = projectSceneData.roomDefinition[i];
                var wallProps = new List<WallProperties>();
                foreach (var wp in rd.wallProperties)
                {
                    if (wp.divisionMatIds.Count == 0)
                    {
                        wp.divisionMatIds = new List<int>();
                        for (int j = 0; j < wp.divisionColor.Count; j++)
                        {
                            wp.divisionMatIds.Add(-1);
                        }
                    }
                    wallProps.Add(new WallProperties(wp));
                }

                var lights = new List<RoomDefinition.CustomLight>();
                foreach (var light in rd.lights)
                {
                    lights.Add(new RoomDefinition.CustomLight(light));
                }

                var ceilingTile = rd.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(rd.ceilingMatId) : null;
                var floorTile = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(rd.floorMatId);

                projectRoomDefinition1.Add(new RoomDefinition(rd.roomName, wallProps, rd.roomId, rd.ceilingMat, ceilingTile, rd.ceilingMatId, floorTile, rd.floorMatId, rd.wallThickness, rd.ceilingHeight, rd.snappingValue, lights, roomDefinition[i].icon));
            }

            RoomManager.Instance.projectRoomDefinitions = new List<RoomDefinition>(projectRoomDefinition1);

            if(!DorratecApplication.IsGuest)
            {
                SaveRemoteDORRATECConfig();
            }
            SaveLocalProjectScene();
        }
    }
}
