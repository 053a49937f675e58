/*
 * Holds URL templates for the app's backend calls and loads, at startup, the configuration those
 * URLs depend on. GetLocalConfig reads config.json from streaming assets and downloads an external
 * environment list. SelectConfig then picks the environment whose version equals the build
 * version, and GetConfigResultAsync posts to that environment's auth config endpoint. The answer
 * fills configEndpoints and the app ID, which the endpoint properties and APP_ID read, so those
 * properties only carry loaded values after GetLocalConfig succeeds. When no environment or config
 * is found, GetUpdateLink supplies an installer link for the update dialogue, falling back to the
 * environment that SelectConfig saved locally.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// All members are static, so the loaded configuration is process-wide shared state that each
    /// later GetLocalConfig run overwrites.
    /// </summary>
    public class ApiConfig
    {

        /// <summary>
        /// Takes two format arguments and, unlike the properties below, does not read
        /// configEndpoints, so it can be formatted before any configuration is loaded.
        /// </summary>
        public static string API_CATEGORY_IMAGE = "https://static.{0}.catalog.example/product-categories/png/{1}";

        /// <summary>
        /// Replaced twice by GetLocalConfig. It first takes ATS_APP_ID from config.json so the
        /// config request can send it as a header, then the appId returned by that request.
        /// </summary>
        private static string AppID = "YOUR_APP_ID";
        /// <summary>
        /// Overwritten by GetLocalConfig with "v" plus the version from config.json, so 1.4 becomes
        /// v1.4. SelectConfig compares the raw version, without the prefix.
        /// </summary>
        private static string Version = "v1.0";
        /// <summary>
        /// Overwritten with the resolved web domain during GetLocalConfig and exposed through
        /// ORIGIN.
        /// </summary>
        private static string _origin = "https://dorratec.beta.specportal.example";
        /// <summary>
        /// Source of the environment list (staging, dev, uat, hotfix, beta, prod) that SelectConfig
        /// matches against the build version.
        /// </summary>
        private static string EXTERNAL_CONFIG_URI = "https://dorratec-installer.example/config/env_version.json";
        /// <summary>
        /// Written by SelectConfig on each successful match and read back by GetUpdateLink as a
        /// fallback source of an installer link.
        /// </summary>
        private static string LastEnvConfigUsedLocallyPath = Path.Combine(Application.persistentDataPath, "LastEnvConfig.json");

        /// <summary>
        /// Appended to the environment's authentication URL to form the config request URL.
        /// </summary>
        private const string AUTH_CONFIG_ENDPOINT = "/auth/app/config";
        private const string DOMAIN_END = ".com";
        /// <summary>
        /// Assigned only from the first env entry of a successful config response. Until then, the
        /// endpoint properties have no loaded endpoints to build on.
        /// </summary>
        private static Endpoints configEndpoints;

        #region ---| Auth |---
        /// <summary>
        /// Each endpoint property is recomputed from configEndpoints on every read, so a newly
        /// loaded configuration changes the URLs without any cache. Templates with {0} and {1} are
        /// meant for string.Format by the caller.
        /// </summary>
        public static string API_AUTH_LOGIN => configEndpoints.ENDPOINT_AUTH2 + "/login";
        public static string API_AUTH_AUTHORIZE => configEndpoints.ENDPOINT_AUTH2 + "/app/authorize";
        public static string API_AUTH_EMAIL_EXISTS => configEndpoints.ENDPOINT_AUTH2 + "/emailexists";
        public static string API_AUTH_VERIFY_TOKEN => configEndpoints.ENDPOINT_AUTH2 + "/verify/token";
        public static string API_AUTH_VERIFY_EMAIL => configEndpoints.ENDPOINT_AUTH2 + "/verify/email/{0}/{1}";
        public static string API_AUTH_VERIFY_PASSWORD => configEndpoints.ENDPOINT_AUTH2 + "/verify/password";
        public static string API_AUTH_REGISTRATION => configEndpoints.ENDPOINT_AUTH2 + "/registration";
        public static string API_AUTH_FORGOT_PASSWORD => configEndpoints.ENDPOINT_AUTH2 + "/forgotpassword";
        public static string API_AUTH_RESET_PASSWORD => configEndpoints.ENDPOINT_AUTH2 + "/resetpassword";
        public static string API_AUTH_CHANGE_PASSWORD => configEndpoints.ENDPOINT_AUTH2 + "/setpassword";
        public static string API_AUTH_RESEND_ACTIVATION => configEndpoints.ENDPOINT_AUTH2 + "/resendActivation";
        #endregion

        #region ---| Account |---
        public static string API_ACCOUNT_GET_OFFICE_INFO => configEndpoints.ENDPOINT_ACCOUNT2 + "/office/{0}";
        public static string API_ACCOUNT_GET_USER_INFO => configEndpoints.ENDPOINT_ACCOUNT2 + "/user/{0}";
        #endregion 

        #region ---| File |---
        /* Paste any file */
        public static string API_FILE => configEndpoints.ENDPOINT_FILE2 + "/file/{0}";
        public static string API_FILE_UPLOAD => configEndpoints.ENDPOINT_FILE2 + "/file";
        #endregion

        #region ---| Image |---
        /* a Resized Image*/
        public static string API_IMAGE => configEndpoints.ENDPOINT_IMAGE2 + "/image";
        /// <summary>
        /// Three placeholders: the image id in the path, then two values after resize in the query,
        /// in that order.
        /// </summary>
        public static string API_IMAGE_RESIZE => configEndpoints.ENDPOINT_IMAGE2 + "/image/{0}?resize:{1},{2}";
        #endregion

        #region ---| Materials |---
        public static string API_MATERIALS_UNITY => configEndpoints.ENDPOINT_PRODUCT2 + "/unity/material";

        #endregion

        #region ---| Projects |---

        /* get projects search by   user id
        */
        public static string API_SEARCH_PROJECTS => configEndpoints.ENDPOINT_PROJECT2 + "/search/projects";

        /* get masters search by   user id, project and jobsite name
        */
        public static string API_SEARCH_MASTER_PROJECTS => configEndpoints.ENDPOINT_PROJECT2 + "/search/master-projects";

        /* get blank scaffolding spec config */
        public static string API_BLANK_SPEC => configEndpoints.ENDPOINT_PROJECT2 + "/project/blank-spec";

        /* get blank scaffolding spec config */
        public static string API_MASTERS_BLANK_SPEC => configEndpoints.ENDPOINT_PROJECT2 + "/master-project/blank-spec";

        /* get masters for spec specific id */
        public static string API_MASTERS_SPEC => configEndpoints.ENDPOINT_SPEC2 + "/master-spec";

        /* get a project info
                id string */
        public static string API_PROJECT => configEndpoints.ENDPOINT_PROJECT2 + "/project/{0}";

        /* get a master project (same thing as a project really)
              id string */
        public static string API_MASTERS_PROJECT => configEndpoints.ENDPOINT_PROJECT2 + "/master-project/{0}";

        /* get a master project to project conversion
              id string */
        public static string API_MASTERS_PROJECT_TO_PROJECT => configEndpoints.ENDPOINT_PROJECT2 + "/master-project/{0}/project/{1}";


        /* get a project config
              projectId string */
        public static string API_PROJECT_DORRATEC_CONFIG => configEndpoints.ENDPOINT_PROJECT2 + "/project/{0}/dorratecConfig";

        /* get a project duplicate
              projectId string */
        public static string API_MASTER_DUPLICATE => configEndpoints.ENDPOINT_PROJECT2 + "/master-project/{0}/duplicate";

        /* get a project spec from json using a dwg guid projectId - string dwgGuid - dwg right click gguid*/
        public static string API_PROJECT_SPEC => configEndpoints.ENDPOINT_PROJECT2 + "/project/{0}/spec/{1}";
        #endregion

        #region ---| Specs |---

        /* get specs search by   user id
        */
        public static string API_SEARCH_SPECS => configEndpoints.ENDPOINT_SPEC2 + "/search/specs";

        /* create a new spec - uses POST */
        public static string API_CREATE_SPEC => configEndpoints.ENDPOINT_SPEC2 + "/spec";

        /* get a scaffolding spec
              id string */
        public static string API_SPEC => configEndpoints.ENDPOINT_SPEC2 + "/spec/{0}";

        /* get a scaffolding spec for masters to view
       id string */
        public static string API_MASTERS_GET_SPEC => configEndpoints.ENDPOINT_SPEC2 + "/master-spec/{0}";

        /* get a scaffolding spec drawing state
              id string */
        public static string API_SPEC_DRAWING => configEndpoints.ENDPOINT_SPEC2 + "/spec/{0}/drawing";

        /* get specific drawing state
              id string, guid string */
        public static string API_SPEC_DRAWING_GET => configEndpoints.ENDPOINT_SPEC2 + "/spec/{0}/drawing/{1}";

        /* validate if drawing state is valid or not, then update the drawing
              id string, guid string */
        public static string API_SPEC_DRAWING_VALIDATE => configEndpoints.ENDPOINT_SPEC2 + "/spec/{0}/drawing/validate";

        /* get a scaffolding spec config
              id string */
        public static string API_SPEC_DORRATEC_CONFIG => configEndpoints.ENDPOINT_SPEC2 + "/spec/{0}/dorratecConfig";




        #endregion

        #region --| PRODUCTS |--- 
        public static string API_PRODUCT_PRODUCT => configEndpoints.ENDPOINT_PRODUCT2 + "/product/{0}";
        /// <summary>
        /// Built on ENDPOINT_PIM rather than ENDPOINT_PRODUCT2, unlike the neighbouring product
        /// URLs.
        /// </summary>
        public static string API_PIM_PRODUCT_DRAFT => configEndpoints.ENDPOINT_PIM + "/product/{0}/draft";

        public static string API_PIM_SERIES_DRAFT => configEndpoints.ENDPOINT_PIM + "/series/draft/{0}";
        /// <summary>
        /// The second placeholder fills the create query flag.
        /// </summary>
        public static string API_MATCH_PRODUCT => configEndpoints.ENDPOINT_PRODUCT2 + "/matchproduct/{0}?create={1}";
        public static string API_PRODUCT_SERIES => configEndpoints.ENDPOINT_PRODUCT2 + "/series/{0}";

        public static string API_PRODUCT_SPEC_PRODUCT_FILTERS => configEndpoints.ENDPOINT_PRODUCT2 + "/attribute-option-order/{0}/specProductFilters";
        public static string API_PRODUCT_CATEGORIES_URI => configEndpoints.ENDPOINT_PRODUCT2 + "/product-categories";

        // $searchSeriess - /search/seriess
        public static string API_PRODUCT_SERIES_SEARCH_URI => configEndpoints.ENDPOINT_PRODUCT2 + "/search/seriess";

        public static string API_PRODUCT_SEARCH_URI => configEndpoints.ENDPOINT_PRODUCT2 + "/search/products";

        #endregion

        #region --| COUNTRY AND CITIES :|--- 

        /* get countries */
        public static string API_LIST_COUNTRIES => configEndpoints.ENDPOINT_LIST2 + "/countries";

        /* get states of a country */      //id is country ID 
        public static string API_LIST_COUNTRIES_STATES => configEndpoints.ENDPOINT_LIST2 + "/states/{0}";

        /* get cities of a states  */     // id is state id
        public static string API_LIST_STATES_CITIES => configEndpoints.ENDPOINT_LIST2 + "/cities/{0}";

        /* get building class */
        public static string API_LIST_BUILDING_CLASS => configEndpoints.ENDPOINT_LIST2 + "/buildingclass";

        /* get building type */
        public static string API_LIST_BUILDING_TYPE => configEndpoints.ENDPOINT_LIST2 + "/buildingtype/{0}";

        /* get firm types*/
        public static string API_LIST_FIRM_TYPES => configEndpoints.ENDPOINT_LIST2 + "/firm/types";




        #endregion


        #region --| PRINT |--- 

        /* print job*/
        public static string API_PRINT_JOB => configEndpoints.ENDPOINT_PRINT2 + "/print/job/{0}";    //jobId

        /* print job cover images*/
        public static string API_PRINT_COVER_IMAGES => configEndpoints.ENDPOINT_PRINT2 + "/print/coverImages/{0}";    //jobId

        #endregion

        #region --| Collaborator |---

        /* get collaborators for an office  */
        public static string API_ACCOUNT_COLLABORATORS_BY_OFFICE => configEndpoints.ENDPOINT_ACCOUNT2 + "/collaborators/office/{0}";

        /* get collaborators for a user*/
        public static string API_ACCOUNT_COLLABORATORS_BY_USER => configEndpoints.ENDPOINT_ACCOUNT2 + "/collaborators/user/{0}";

        #endregion

        /// <summary>
        /// Returns whatever AppID holds at the moment of reading. Read it after GetLocalConfig
        /// completes to get the server-issued id.
        /// </summary>
        public static string APP_ID { get { return AppID; } }

        public static string VERSION { get { return Version; } }
        public static string ORIGIN { get { return _origin; } }

        #region --| CONFIG |---

        /// <summary>
        /// Runs the whole startup configuration in a fixed order: local file, environment
        /// selection, config request, auth token, materials, branding, analytics. Any failure of
        /// the config request stops the run before the token step.
        /// </summary>
        public static async Task GetLocalConfig()
        {
            var webURL = string.Empty;
            // config.json must exist in streaming assets. File.ReadAllText throws if it does not,
            // which ends the load before any network call.
            var text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config.json"));
            Debug.Log($"<color=green>JSON contents : </color>{text}");

            var auth = JsonUtility.FromJson<Auth>(text);
            // The null-conditional keeps webAppDomain null when the JSON yields no object.
            var webAppDomain = auth?.DORRATEC_DOMAIN;

            if (!string.IsNullOrEmpty(webURL))
            {
                Debug.Log("webURL found! setting "+auth.ENVIRONMENT_URI+" to be "+webURL);
                webAppDomain = webURL;
            }


            EnvConfig selectedConfigEnv = null;

            // The environment list is fetched without extra headers. On a network error configs
            // stays null and environment selection is skipped.
            var getConfigs = UnityWebRequest.Get(EXTERNAL_CONFIG_URI);
            await getConfigs.SendWebRequest();
            string jsonConfigText = getConfigs.downloadHandler.text;
            Debug.Log($"<color=#4477E2>External Config Response String: </color>{jsonConfigText}");
            ExternalConfigResponse configs = null;
            if (!NetworkUtils.IsNetworkError(getConfigs))
                configs = JsonConvert.DeserializeObject<ExternalConfigResponse>(jsonConfigText);

            // May suspend here until the user leaves the update dialogue. A null result means the
            // version matched no environment, and auth.ENVIRONMENT_URI and DORRATEC_DOMAIN from
            // config.json are then used unchanged.
            if (configs != null)
                selectedConfigEnv = await SelectConfig(auth.VERSION, webAppDomain, configs);

            if (selectedConfigEnv != null)
            {
                auth.ENVIRONMENT_URI = selectedConfigEnv.AuthenticationEndpointUrl;
                // The domain comes from the link whose first label matched the local domain. If no
                // link matched, it is the environment's own DORRATECWebDomain.
                webAppDomain = selectedConfigEnv.DORRATECWebDomain;
            }


            // Built after environment selection so that a selected AuthenticationEndpointUrl, if
            // any, is the one used.
            var configUrl = auth.ENVIRONMENT_URI + AUTH_CONFIG_ENDPOINT;
            var configRequestBody = RequestQueries.AuthConfigURLRequestBody(webAppDomain);
            // Must be set before GetConfigResultAsync, because that method sends AppID as a
            // request header.
            AppID = auth.ATS_APP_ID;
            Version =  "v" + auth.VERSION;
            _origin = webAppDomain;
            /// UNITY WINDOWS BUG
            if (webAppDomain.Contains("windows"))
            {
				_origin = "http://ui-dorratec-dataqa.specportal.example";
            }


            Debug.Log("<color=green>Build Version : </color>" + Version);
            Debug.Log("<color=green>Environment from the JSON is  : </color>" + webAppDomain);
            Debug.Log("<color=#06CC22>Get Config for </color>: " + configRequestBody + " from : " + configUrl);

            // Null when the request hit a network error, or when the parsed payload.auth was null.
            var configResult = await GetConfigResultAsync(configUrl, configRequestBody);
            if (configResult == null)
            {
                Debug.LogError("Could not retrieve the config for " + webAppDomain + " from " + configUrl);
                if (UIUpdateDialogue.Instance != null)
                {
                    // show and notify user here.
                    string updateLink = GetUpdateLink(webAppDomain, configs);
                    if (string.IsNullOrEmpty(updateLink))
                    {
                        updateLink = GetUpdateLink(auth.DORRATEC_DOMAIN, configs);
                    }
                    UIUpdateDialogue.Instance.UpdateRequired(updateLink);
                }
                // Returning here leaves configEndpoints unset and skips the token, materials,
                // branding and analytics setup.
                return;
            }

            // Only the first env entry is used; any further entries are ignored.
            configEndpoints = configResult.env[0];
            // Replaces the local app ID with the server-issued one before it becomes the auth
            // token below.
            AppID = configResult.appId;
            Debug.Log("<color=#EEEEEE>New App ID received</color>");

            // Prefers the UIManager's data service and falls back to one registered with
            // ATApplication. If neither exists, no token is set.
            if (UIManager.Instance != null)
                await UIManager.Instance.remoteDataService.SetAppAuthToken(APP_ID);
            else if (ATApplication.TryGetInstance<RemoteDataService>(out var remoteDataService))
                await remoteDataService.SetAppAuthToken(APP_ID);

            // Runs only after the token step, and only when a SpecBuilder instance exists.
            if (SpecBuilder.Instance != null)
                await SpecBuilder.Instance.SetUpMaterialsAsync();

            // Guards each level, so a response without app data or logo props leaves the
            // WhiteLabelConfig logos untouched.
            if (configResult.app != null && configResult.app.Length > 0 && configResult.app[0] != null && configResult.app[0].logoProps != null)
            {
                WhiteLabelConfig.logo = await RemoteDataService.Instance.GetAnyImageAsync(configResult.app[0].logoProps.src, true);

                // The white logo is optional and is fetched only when its source is non-empty.
                if (!string.IsNullOrEmpty(configResult.app[0].logoProps.srcWhite))
                {

                    WhiteLabelConfig.logoWhite = await RemoteDataService.Instance.GetAnyImageAsync(configResult.app[0].logoProps.srcWhite, true);
                }
            }

            // Both branches load the default palette from defaultColors.json. PopulateColorPalette
            // receives the white-label entry only when it carries a theme palette, otherwise null.
            if (configResult.app != null && configResult.app.Length > 0 && configResult.app[0] != null && configResult.app[0].theme != null && configResult.app[0].theme.palette != null)
            {
                var whiteLabel = configResult.app[0];

                var colorPalette = await GetDefaultColorPalette();

                WhiteLabelConfig.PopulateColorPalette(whiteLabel, colorPalette);
            }
            else
            {
                var colorPalette = await GetDefaultColorPalette();
                WhiteLabelConfig.PopulateColorPalette(null, colorPalette);
            }

            // Analytics starts last, after branding is in place.
            if (AnalyticsManager.instance != null)
            {
                AnalyticsManager.instance.Init();
            }
        }

        public static string GetCurrentEnvironment()
        {
            string[] words = API_PRODUCT_PRODUCT.Split('.');
            if (words.Length > 1)
            {
                return words[1];
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the bundled defaultColors.json synchronously and returns only its palette part.
        /// </summary>
        private static async Task<ColorPaletteResult> GetDefaultColorPalette()
        {
            string fileText = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "defaultColors.json"));

            return JsonConvert.DeserializeObject<WhiteLabelTheme>(fileText, RequestQueries.jsonSerializerSettings).palette;
        }



        /// <summary>
        /// Sends query as a raw UTF-8 JSON body with the current AppID header. It returns
        /// payload.auth from the parsed ConfigResponse, or null on a network error, and disposes
        /// the request in both paths before returning.
        /// </summary>
        private static async Task<ConfigResult> GetConfigResultAsync(string url, string query)
        {
            UnityWebRequest request = UnityWebRequest.Post(url, RequestQueries.METHOD_POST);
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, AppID);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(query));
            request.downloadHandler = new DownloadHandlerBuffer();

            await request.SendWebRequest();

            ConfigResult result = null;
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(string.Format("Config Request : url: {0} request failed, responseCode: {1} error: {2}", url, request.responseCode, request.error));
            }
            else
            {
                var text = request.downloadHandler.text;
                Debug.Log("config response string: " + text);
                var response = JsonConvert.DeserializeObject<ConfigResponse>(text, RequestQueries.jsonSerializerSettings);
                result = response.payload.auth;
            }

            request.Dispose();

            return result;
        }

        /// <summary>
        /// Picks the environment whose Version equals the build version. The checks run in the
        /// order staging, dev, uat, hotfix, beta, prod and none stops early, so when several share
        /// a version the last wins: beta and prod both at 2.0 select prod. On a match, the domain
        /// and installer link are narrowed by the local domain and the choice is saved; with no
        /// match, the update dialogue opens.
        /// </summary>
        private async static Task<EnvConfig> SelectConfig(string version, string domain, ExternalConfigResponse configs)
        {
            EnvConfig selectedConfig = null;

            ExternalConfigSaveResult saveConfigResponse = new ExternalConfigSaveResult();
            // Only words[0] is used later: the text before the first dot, scheme included.
            string[] words = domain.Split('.');

            if (version == configs.staging.Version)
            {

                selectedConfig = configs.staging;
                saveConfigResponse.name = "staging";
            }

            if (version == configs.dev.Version)
            {
                selectedConfig = configs.dev;
                saveConfigResponse.name = "dev";
            }
            if (version == configs.uat.Version)
            {
                selectedConfig = configs.uat;
                saveConfigResponse.name = "uat";
            }
            if (version == configs.hotfix.Version)
            {
                selectedConfig = configs.hotfix;
                saveConfigResponse.name = "hotfix";
            }
            if (version == configs.beta.Version)
            {
                selectedConfig = configs.beta;
                saveConfigResponse.name = "beta";
            }
            if (version == configs.prod.Version)
            {
                selectedConfig = configs.prod;
                saveConfigResponse.name = "prod";
            }

            if (selectedConfig == null)
            {
                Debug.Log("<color=orange>No Config found for version number</color> <color=#2244DD>" + version + "</color>");
                string updateLink = GetUpdateLink(domain, configs);
                
                if (UIUpdateDialogue.Instance != null)
                {
                    UIUpdateDialogue.Instance.Init(updateLink);
                }

                if (StateManager.Instance != null)
                {
                    StateManager.Instance.EnterStateBool(DORRATECState.UpdateDialogue);
                }
            }
            else
            {
                // select from links appropriate DORRATECWebDomain
                for(int i =0; i < selectedConfig.links.Length; i++)
                {   
                    if(selectedConfig.links[i].DORRATECWebDomain.Split('.')[0] == words[0])
                    {
                        selectedConfig.StandaloneInstallerDownloadLink = selectedConfig.links[i].StandaloneInstallerDownloadLink;
                        selectedConfig.DORRATECWebDomain = selectedConfig.links[i].DORRATECWebDomain;
                    }

                }

                saveConfigResponse.config = selectedConfig;
                DateTime dt = DateTime.Now;
                // Fields are written without zero padding, so single-digit months, hours or
                // minutes appear as one digit.
                saveConfigResponse.lastOpenedDate = string.Format("{0}-{1}-{2} at {3}.{4}.{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                // Replaces the previous save file on each match.
                File.WriteAllText(LastEnvConfigUsedLocallyPath, JsonConvert.SerializeObject(saveConfigResponse, Formatting.Indented));
                Debug.Log("New save: version " + saveConfigResponse.config.Version + " on " + saveConfigResponse.name);
            }


            // After a match with no dialogue open, the condition is already true and this returns
            // at once. With no match, it holds the caller until the state leaves UpdateDialogue.
            if(StateManager.Instance != null)
                await new WaitUntil(() => !StateManager.Instance.isCurrentState(DORRATECState.UpdateDialogue));

            return selectedConfig;
        }

        /// <summary>
        /// Looks only at prod links and matches the first dot-piece of domain, as SelectConfig
        /// does; the last match wins. If nothing matches, it reads the installer link from the last
        /// saved environment. Returns an empty string when neither source has one.
        /// </summary>
        private static string GetUpdateLink(string domain, ExternalConfigResponse configs)
        {
            string[] words = domain.Split('.');
            string updateLink = "";
            // A null configs skips the loop and goes straight to the saved-file fallback.
            for(int i = 0; configs != null && i < configs.prod.links.Length; i++)
            {   
                if(configs.prod.links[i].DORRATECWebDomain.Split('.')[0] == words[0])
                {
                    updateLink = configs.prod.links[i].StandaloneInstallerDownloadLink;
                }

            }
            if(!string.IsNullOrEmpty(updateLink))
            {
                return updateLink;
            }
            if(File.Exists(LastEnvConfigUsedLocallyPath))
            {
                string json = File.ReadAllText(LastEnvConfigUsedLocallyPath);
                // An empty save file returns the empty link without parsing.
                if(string.IsNullOrEmpty(json))
                {
                    Debug.Log("No offical local configs have been made yet");
                    return updateLink;
                }
                ExternalConfigSaveResult pastConfigUsed = JsonConvert.DeserializeObject<ExternalConfigSaveResult>(json, RequestQueries.jsonSerializerSettings);
                updateLink = pastConfigUsed.config.StandaloneInstallerDownloadLink;
            }
            else
            {
                // No local version, use default prod link
                Debug.Log("No offical local configs have been made yet: Directory does not exist");
            }

            return updateLink;
        }
        #endregion
    }
}
