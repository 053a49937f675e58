/*
 * Starts the application and loads specs. Awake reads the launch arguments and caches the
 * SpecBuilder and the local UTC offset. Start waits for the local API config and sets up the UI.
 * It then uses the launch arguments to open password reset or registration, prefill login or
 * signup, and, when a token is given, either run LoadApplication and show spec selection or store
 * the spec id and enter InitializeRoomEdit3D. LoadSpec downloads a spec with its images, assets,
 * project and categories, restores saved configs and enters RoomEdit3D. The token, specId,
 * autoLoadProjectId, userLocation and guest flag are instance state shared by these steps.
 */
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace DORRATEC {
    public class DorratecApplication : MonoBehaviour {
        /// <summary>
        /// Taken from this GameObject in Awake; LoadSpec hands it the downloaded spec.
        /// </summary>
        private SpecBuilder specBuilder;
        public string autoloadSpecId;

        [SerializeField]
        private UIManager uiManager;

        public RemoteDataService remoteDataService;

        /// <summary>
        /// The logged in user is a guest
        /// </summary>
        private bool isGuest;

        private static bool useLegacyGuestLogin;
        public static bool UseLegacyGuestLogin => useLegacyGuestLogin;

        private static DorratecApplication instance;
        public static DorratecApplication Instance {
            get {
                // Looked up lazily by scene search and cached; returns null if no DorratecApplication
                // exists in the scene.
                if (instance == null) {
                    instance = FindObjectOfType<DorratecApplication>();
                }
                return instance;
            }
        }
        /// <summary>
        /// Reads the flag through Instance, so a DorratecApplication must exist in the scene; the
        /// flag changes only through ToggleGuestLogin.
        /// </summary>
        public static bool IsGuest => Instance.isGuest;

        private string argSpecId;
        /// <summary>
        /// Set from the token launch argument in Start, or fetched in LoadApplication when still
        /// empty.
        /// </summary>
        private string token;
        /// <summary>
        /// Holds the spec id in parsed form, so an argument of "007" parses to 7 and is stored as
        /// "7"; LoadSpec requests this id.
        /// </summary>
        public string specId;
        /// <summary>
        /// Filled from the collab project argument in Start and consumed once by LoadApplication,
        /// which clears it after passing it on.
        /// </summary>
        public string autoLoadProjectId;
        /// <summary>
        /// Office location, which LoadSpec uses as the request location when the spec lacks a
        /// complete country and city; LoadApplication skips fetching it for guests.
        /// </summary>
        public LocationData userLocation;

        public bool EnableDetailedDebugLogs = true;


        private void Awake() {
            // Launch arguments are read here so they are ready before Start queries them.
            LaunchArgumentsHandler.ReadAppLaunchArgs();
            // SpecBuilder must sit on the same GameObject as this component.
            specBuilder = GetComponent<SpecBuilder>();
            // Caches the offset once at startup; Utils.ConvertGMTTimeToLocal adds it to every
            // converted time.
            Utils.GetUTCOffset();
        }

        private async void Start() {
            // The local API config is awaited before any UI or remote call below.
            await ApiConfig.GetLocalConfig();

            uiManager.UpdatedVersionText();
            uiManager.InitFade.StartFade();

            UIWhitelabelFeatureManager.Instance.CheckForWhitelabelFeatures();

            //Go to registration completion panel
            var registrationKey = LaunchArgumentsHandler.GetHubspotKeyArg();
            // A registration key opens either the password reset or the registration completion
            // panel; neither branch returns, so the login, signup and token steps below still run.
            if (!string.IsNullOrEmpty(registrationKey)) {
                var registrationEmail = LaunchArgumentsHandler.GetRegistrationEmailArg();
                if (LaunchArgumentsHandler.isResettingPassword) {
                    uiManager.OnResetPassword(registrationKey);
                }
                else {
                    uiManager.OnCompleteRegistration(registrationKey, registrationEmail);
                }
            }

            //Try auto login
            var username = LaunchArgumentsHandler.GetCollabLoginEmailArg();
            // A collab email prefills the login form, and its project id is kept for
            // LoadApplication to open once a token is available.
            if (!string.IsNullOrEmpty(username)) {
                uiManager.loginManager.usernameField.text = username;
                uiManager.loginManager.uiQuickStartWindowController.ResetToLogin();

                var projectId = LaunchArgumentsHandler.GetCollabProjectIdArg();
                if (!string.IsNullOrEmpty(projectId)) {
                    autoLoadProjectId = projectId;
                }
            }

            //Go to signup screen
            var signupEmail = LaunchArgumentsHandler.GetCollabSignupEmailArg();
            if (!string.IsNullOrEmpty(signupEmail)) {
                uiManager.loginManager.emailField.text = signupEmail;
                uiManager.loginManager.uiQuickStartWindowController.ResetToLogin();
                uiManager.loginManager.uiQuickStartWindowController.ShowSignUp();
                uiManager.loginManager.isSignupOnStart = true;
            }

            //Try signin with tokenstring
            var tokenstring = LaunchArgumentsHandler.GetTokenArg();
            // A token argument skips the login form: it becomes the access token and the office id
            // is fetched before going on.
            if (!string.IsNullOrEmpty(tokenstring)) {
                Debug.Log("Using accesstoken from argument");
                remoteDataService.SetAccessToken(tokenstring);
                token = tokenstring;
                await remoteDataService.GetOfficeIdAsync();
            }
            else {
                //go to login screen asap
                StateManager.Instance.EnterStateTrigger(DORRATECState.Login);
                return;
            }

            //See if you have a spec you want to autoload 
            var specIdString = LaunchArgumentsHandler.GetSpecIdArg();
            uiManager.loginManager.uiQuickStartWindowController.ResetToLogin();
            uiManager.ToggleLoginPanel(false);

            // An empty or non-numeric spec id, such as "abc", falls back to spec selection;
            // LoadApplication is async void and not awaited, so the state changes while it may
            // still be fetching.
            if (string.IsNullOrEmpty(specIdString) || !long.TryParse(specIdString, out var id)) {
                Debug.Log("<color=red> Error: invalid specId!</color>");
                LoadApplication();
                StateManager.Instance.EnterStateTrigger(DORRATECState.SpecSelection);
            }
            else {
                //Hide login UI
                uiManager.ToggleLoginPanel(false);

                specId = id.ToString();

                //Create RoomTemplates before loading all products
                uiManager.PopulateRoomTemplatesUI();
                uiManager.UpdateUserInfo();

                //Iniate offline products 
                UIOfflineProductManager.Instance.Init();

                //load the Office Info first to set default location
                var officeInfo = await uiManager.remoteDataService.GetOfficeInfo();
                userLocation = officeInfo.location;
                StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeRoomEdit3D);
            }
        }

        /// <summary>
        /// Load if you already have a valid Token
        /// </summary>
        /// <returns></returns>
        public async void LoadApplication() {
            // Fetches a token only when Start got none from the launch arguments; if the result is
            // still empty, the login error is shown and nothing else loads.
            if (string.IsNullOrEmpty(token)) {
                var tk = await remoteDataService.GetAccessTokenAsync();
                Debug.Log("There was no token argument supplied. Retrieved a new one using the provided user/password.");
                token = tk;
            }

            if (string.IsNullOrEmpty(token)) {
                uiManager.ToggleLoginError(true);
                return;
            }

            //Set Collab params
            if (!string.IsNullOrEmpty(autoLoadProjectId)) {
                // Cleared after use so a later call does not reopen the same project.
                uiManager.LoadProjectOnStartUp(autoLoadProjectId);
                autoLoadProjectId = "";
            }

            uiManager.UpdateUserInfo();
            AnalyticsManager.instance.recordEvent("Login");

            // Guests skip the office lookup, leaving userLocation as it was.
            if (!isGuest) {
                var officeInfo = await UIManager.Instance.remoteDataService.GetOfficeInfo();
                userLocation = officeInfo.location;
            }

            // Offline products are initialised for guests and registered users alike.
            UIOfflineProductManager.Instance.Init();
        }

        /// <summary>
        /// Load Spec with given ID
        /// </summary>
        /// <returns></returns>
        public async void LoadSpec() {
            // Shows the loading screen and disables input for the whole download; both exits below
            // call InitiateApplication(true) to undo this.
            InitiateApplication(false);

            var spec = await remoteDataService.GetSpecAsync(specId);

            if (spec != null) {
                Debug.Log($"<color=yellow>Spec name: {spec.name}</color>");
                await remoteDataService.DownloadAllSpecProductsImagesAsync(spec); //load specImages and productImages
                // The two cover image requests are not awaited, so they may finish after the spec
                // is shown.
                remoteDataService.GetBrochureCoverImages(); //load brochurecover if it exists
                remoteDataService.GetBrochureCoverImages("specBooklet"); //load SpecBookletCoverpage if it exists
                await remoteDataService.DownloadProductsAssetsAsync(spec); //load downloadable assets if they exist
            }
            else {
                // A spec that cannot be fetched sends the user back to spec selection with the
                // interface restored.
                InitiateApplication(true);
                StateManager.Instance.EnterStateTrigger(DORRATECState.SpecSelection);
                return;
            }

            //Get project if there is one
            if (spec.projectId != 0) {
                await ProjectConfigManager.Instance.GetCurrentProject(spec.projectId.ToString());
                if (ProjectConfigManager.Instance.currentProject != null) {
                    // Room definitions from an earlier project are dropped before the new
                    // project's scene is loaded.
                    RoomManager.Instance.projectRoomDefinitions.Clear();
                    ProjectConfigManager.Instance.LoadLocalProjectScene(spec.projectId.ToString());
                    ProjectConfigManager.Instance.LoadLastRemoteDORRATECConfig(spec.projectId.ToString());
                }
                else {
                    ProjectConfigManager.Instance.currentProject = null;
                    RoomManager.Instance.SetProjectTemplatesToDefault(spec.projectId);
                    //Silently set the specresults projectId to null so it is ignored
                    spec.projectId = 0;
                }

                Debug.Log($"Set Project {spec.projectId}!");
            }
            else {
                // Without a project, room templates return to defaults and no project from an
                // earlier spec is kept.
                ProjectConfigManager.Instance.currentProject = null;
                RoomManager.Instance.SetProjectTemplatesToDefault(spec.projectId);
            }

            //load all categories
            var categoryResults = await remoteDataService.GetCategoriesAsync(); //load product catalogue categories
            // Categories are awaited so the catalogue is ready before PopulateWithSpec fills the
            // UI.
            await uiManager.uiProductCatalogManager.CategoryBrowseManager.PopulateCategories(categoryResults);

            specBuilder.SetCurrentSpec(spec);

            //Load Country
            if (
                spec.address != null
                && spec.address.country != null
                && spec.address.country.value != null
                && spec.address.city != null
                && spec.address.city.value != null
            ) {
                // The spec's own address is used only when its country and city values are all
                // present; otherwise the office location stored in userLocation is used.
                RequestQueries.Location = spec.address;
            }
            else {
                RequestQueries.Location = userLocation;
            }

            uiManager.PopulateWithSpec(spec); //Populate UI and UI managers
            Debug.Log($"Populated UI with Spec {spec.id} ({spec.drawings.Length} drawings) successfully!");

            // The local scene state is loaded first, then the last remote config, and only after
            // that are remote configs checked for newer versions.
            SpecSceneManager.Instance.LoadLocalSpecScene(specId);
            SpecSceneManager.Instance.LoadLastRemoteDORRATECConfig(specId);

            if (spec.projectId != 0)
                await ProjectConfigManager.Instance.CheckTheRemoteProjectDORRATECConfigForUpdates();

            await SpecSceneManager.Instance.CheckTheRemoteSpecDORRATECConfigForUpdates();
            Debug.Log("Updated configs successfully!");
            // Thumbnails are awaited so the room template UI built next can show them.
            await RoomManager.Instance.CreateThumbnails();
            uiManager.PopulateRoomTemplatesUI();
            Debug.Log("Updated room templates!");

            // Restores the interface and input before entering RoomEdit3D.
            InitiateApplication(true);

            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);

            // Update reflection & render probes 
            ReflectionsRendering.Instance.UpdateRenderProbe();

            AnalyticsManager.instance.RecordTimeEvent();
        }

        /// <summary>
        /// The loading screen is toggled opposite to the main UI and input: false shows loading and
        /// blocks interaction, and true does the reverse.
        /// </summary>
        private void InitiateApplication(bool enable) {
            Debug.Log("Initiated application");
            uiManager.EnableLoadingScreen(!enable);
            uiManager.EnableMainUIInterface(enable);
            EnableUserInteraction(enable);
        }

        /// <summary>
        /// EventManager, CameraManager and DrawingPlacer must be on this GameObject; each is looked
        /// up again on every call.
        /// </summary>
        public void EnableUserInteraction(bool enable) {
            GetComponent<EventManager>().enabled = enable;
            GetComponent<CameraManager>().enabled = enable;
            GetComponent<DrawingPlacer>().enabled = enable;
        }

        /// <summary>
        /// Sets the flag read by IsGuest and by the office lookup in LoadApplication.
        /// </summary>
        public void ToggleGuestLogin(bool enable) {
            isGuest = enable;
        }
    }
}
