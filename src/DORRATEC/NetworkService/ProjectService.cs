/*
 * Wraps the project and master-project endpoints of a remote API for a Unity client. Most methods
 * follow one sequence. They set the content-type, app-id and token headers through the inherited
 * SetRequestHeader, build a URL or JSON body from ApiConfig and RequestQueries, await an inherited
 * POST, GET, PATCH or DELETE helper, and then deserialize the returned string. Responses are
 * parsed either with Unity's JsonUtility or with Newtonsoft using the shared
 * RequestQueries.jsonSerializerSettings, so each response type must suit the serializer its method
 * uses. LinkSpecToProject and DuplicateMasterProject skip the inherited helpers and drive a
 * UnityWebRequest themselves.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;
using TaltaTia.Remote.Types;
using UnityEngine.Networking;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Headers are set on this instance rather than passed to each request helper, so every method
    /// sets the headers it needs before awaiting its request.
    /// </summary>
    public class ProjectService : WebService
    {
        /// <summary>
        /// Returns one page of projects. The limit and offset values are passed into the body built
        /// by RequestQueries.AllProjects, and the JsonUtility result is unwrapped to
        /// payload.project with no null checks along the way.
        /// </summary>
        public async Task<ProjectSearchContainer> GetAllProjectsAsync(string token, int limit, int offset)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string query = RequestQueries.AllProjects(limit, offset);

            string response = await POST(ApiConfig.API_SEARCH_PROJECTS, query);
            return JsonUtility.FromJson<ProjectSearchResponse>(response).payload.project;
        }

        /// <summary>
        /// Uses the same endpoint and parsing as GetAllProjectsAsync. Only the body differs, since
        /// RequestQueries.SearchProjectsByName adds the name filter.
        /// </summary>
        public async Task<ProjectSearchContainer> GetProjectsByNameAsync(string token, int limit, int offset, string name)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string query = RequestQueries.SearchProjectsByName(limit, offset, name);

            string response = await POST(ApiConfig.API_SEARCH_PROJECTS, query);
            return JsonUtility.FromJson<ProjectSearchResponse>(response).payload.project;
        }

        public async Task<ProjectResult> GetProjectAsync(string authToken, string projectId)
        {
            // ApiConfig.API_PROJECT is a format string whose first placeholder takes the id.
            // DeleteProjectAsync and EditProjectAsync use the same template.
            var url = string.Format(ApiConfig.API_PROJECT, projectId);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            var json = await GET(url);
            // A null or empty body yields null instead of reaching the parser, so callers must
            // handle a null result.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            var response = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectResponse>(json, RequestQueries.jsonSerializerSettings);
            // Only the first entry of the nested project list is returned, so an empty list throws
            // rather than returning null.
            return response.payload.project.project[0];
        }

        /// <summary>
        /// Sends the same request as GetProjectAsync but returns the whole deserialized envelope
        /// and has no empty-body check.
        /// </summary>
        public async Task<ProjectResponse> GetProjectResponseAsync(string authToken, string projectId)
        {
            var url = string.Format(ApiConfig.API_PROJECT, projectId);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            var json = await GET(url);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectResponse>(json, RequestQueries.jsonSerializerSettings);
        }

        /// <summary>
        /// Attaches a spec to a project with a body-less POST built directly on UnityWebRequest, so
        /// the two headers go on that request object itself. It returns true unless
        /// NetworkUtils.IsNetworkError reports a failure; in that case the URL, status code and
        /// error are logged and false is returned.
        /// </summary>
        public async Task<bool> LinkSpecToProject(string token, string specId, string projectId)
        {
            bool success = false;
            // The first placeholder receives projectId and the second receives specId.
            var url = string.Format(ApiConfig.API_PROJECT_SPEC, projectId, specId);
            var request = UnityWebRequest.Post(url, "");
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            await request.SendWebRequest();
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Request : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
            }
            else
            {
                success = true;
            }
            // The request is disposed after its status has been read, on both branches.
            request.Dispose();
            return success;
        }

        /// <summary>
        /// Creates a project by POSTing the body from RequestQueries.ProjectInfo to the blank-spec
        /// endpoint. It returns the first project from the Newtonsoft-parsed response, so an empty
        /// list throws.
        /// </summary>
        public async Task<ProjectResult> CreateNewProject(string token, ProjectInfo projectInfo)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // In this class the origin header is sent only by the create, edit and add-spec
            // methods.
            SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            UnityEngine.Debug.Log("ORIGIN: " + ApiConfig.ORIGIN);

            string query = RequestQueries.ProjectInfo(projectInfo);
            Debug.Log("url:" + ApiConfig.API_BLANK_SPEC + "\nQuery:" + query);
            string response = await POST(ApiConfig.API_BLANK_SPEC, query);
            ProjectResponse apiResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectResponse>(response, RequestQueries.jsonSerializerSettings);
            return apiResponse.payload.project.project[0];
        }

        /// <summary>
        /// Deletes a project by id and returns the raw response string without parsing it.
        /// </summary>
        public async Task<string> DeleteProjectAsync(string token, string id)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);



            string url = string.Format(ApiConfig.API_PROJECT, id);
            return await DELETE(url);

        }

        /// <summary>
        /// Sends the whole ProjectResult as the PATCH body and returns the raw response. The body
        /// is serialized with Newtonsoft defaults and any attributes on ProjectResult, not with the
        /// shared settings used for parsing.
        /// </summary>
        public async Task<string> EditProjectAsync(string token, string id, ProjectResult newProject)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            UnityEngine.Debug.Log("ORIGIN: " + ApiConfig.ORIGIN);

            string query = JsonConvert.SerializeObject(newProject);
            Debug.Log(query);

            string url = string.Format(ApiConfig.API_PROJECT, id);
            return await PATCH(url, query);
        }

        /// <summary>
        /// Reads a project's DORRATEC config. JsonUtility parses the body and every level is
        /// null-conditional, so a missing payload, project or config yields null instead of
        /// throwing.
        /// </summary>
        public async Task<ProjectDORRATECConfigResponse> GetProjectDORRATECConfigAsync(string authToken, string projectId)
        {
            var url = string.Format(ApiConfig.API_PROJECT_DORRATEC_CONFIG, projectId);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            

            var json = await GET(url);
            UnityEngine.Debug.Log("Project Config: " + json);
            var response = JsonUtility.FromJson<ProjectDORRATECConfigGetResponse>(json);
            return response?.payload?.project?.dorratecConfig;
        }

        /// <summary>
        /// Builds a ProjectDORRATECConfig from the scene model and PATCHes it to the config
        /// endpoint for projectSceneModel.projectId.
        /// </summary>
        public async Task<ProjectDORRATECConfigResponse> SaveProjectConfigRemotelyAsync(string authToken, ProjectSceneModel projectSceneModel)
        {
            var projectId = projectSceneModel.projectId;
            var url = string.Format(ApiConfig.API_PROJECT_DORRATEC_CONFIG, projectId);

            var newConfig = new ProjectDORRATECConfig(projectSceneModel);
            // Serialized with JsonUtility in pretty-print mode, so only fields that Unity's
            // serializer supports on ProjectDORRATECConfig are sent.
            string query = JsonUtility.ToJson(newConfig, true);
            Debug.Log(query);
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            var patchResponse = await PATCH(url, query);
            // The FromJson result itself is not null-checked here, unlike the GET. Only payload
            // onward is, so a missing project or config returns null.
            return JsonUtility.FromJson<ProjectDORRATECConfigGetResponse>(patchResponse).payload?.project?.dorratecConfig;
        }

        /// <summary>
        /// Reuses the name-search body from GetProjectsByNameAsync but posts it to the
        /// master-project search endpoint. The same ProjectSearchResponse shape is expected back.
        /// </summary>
        public async Task<ProjectSearchContainer> SearchMasterProjects(string token, int limit, int offset, string name)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string query = RequestQueries.SearchProjectsByName(limit, offset, name);
            string response = await POST(ApiConfig.API_SEARCH_MASTER_PROJECTS, query);

            return JsonUtility.FromJson<ProjectSearchResponse>(response).payload.project;
        }

        /// <summary>
        /// Duplicates a master through a body-less POST on its own UnityWebRequest, with all three
        /// headers set on that request.
        /// </summary>
        public async Task<ProjectResult> DuplicateMasterProject(string token, string masterId)
        {
            var url = String.Format(ApiConfig.API_MASTER_DUPLICATE, masterId);
            var request = UnityWebRequest.Post(url, "");
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            await request.SendWebRequest();
            // A failure is only logged; execution continues to parse whatever text was downloaded.
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError("Failed to duplicate master: " + masterId);
            }
            // Parsed with JsonUtility rather than Newtonsoft, and the first project entry is
            // returned.
            var response = JsonUtility.FromJson<ProjectResponse>(request.downloadHandler.text);
            return response.payload.project.project[0];
        }

        /// <summary>
        /// Mirrors GetProjectResponseAsync against the masters endpoint. API_MASTERS_PROJECT is
        /// also the template used by EditMastersAsync and DeleteMastersAsync.
        /// </summary>
        public async Task<ProjectResponse> GetMastersProjectResponseAsync(string authToken, string mastersId)
        {
            var url = string.Format(ApiConfig.API_MASTERS_PROJECT, mastersId);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            var json = await GET(url);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectResponse>(json, RequestQueries.jsonSerializerSettings);
        }



        /// <summary>
        /// Works like EditProjectAsync for masters, with the same headers and Newtonsoft default
        /// serialization. The body is PATCHed to the masters URL and the raw response is returned.
        /// </summary>
        public async Task<string> EditMastersAsync(string token, string id, ProjectResult newMaster)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            UnityEngine.Debug.Log("ORIGIN: " + ApiConfig.ORIGIN);

            string query = JsonConvert.SerializeObject(newMaster);
            Debug.Log(query);

            string url = string.Format(ApiConfig.API_MASTERS_PROJECT, id);
            return await PATCH(url, query);
        }

        /// <summary>
        /// Works like CreateNewProject for masters, using RequestQueries.MastersInfo and the
        /// masters blank-spec endpoint.
        /// </summary>
        public async Task<ProjectResult> CreateNewMaster(string token, ProjectInfo projectInfo)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            UnityEngine.Debug.Log("ORIGIN: " + ApiConfig.ORIGIN);

            string query = RequestQueries.MastersInfo(projectInfo);
            string response = await POST(ApiConfig.API_MASTERS_BLANK_SPEC, query);
            ProjectResponse apiResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectResponse>(response, RequestQueries.jsonSerializerSettings);
            return apiResponse.payload.project.project[0];
        }

        /// <summary>
        /// Creates a named spec under a master. The response is a spec envelope and its first spec
        /// entry is returned, so an empty list throws.
        /// </summary>
        public async Task<SpecResult> AddSpectoMasterAsync(string token, string specName, string mastersId)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            UnityEngine.Debug.Log("ORIGIN: " + ApiConfig.ORIGIN);

            string query = RequestQueries.MastersSpecProjectData(specName, mastersId);
            string response = await POST(ApiConfig.API_MASTERS_SPEC, query);
            SpecGetResponse apiResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SpecGetResponse>(response, RequestQueries.jsonSerializerSettings);
            return apiResponse.payload.spec.spec[0];
        }

        /// <summary>
        /// Works like DeleteProjectAsync for masters, returning the raw DELETE response.
        /// </summary>
        public async Task<string> DeleteMastersAsync(string token, string id)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            
            string url = string.Format(ApiConfig.API_MASTERS_PROJECT, id);
            return await DELETE(url);
        }

        /// <summary>
        /// Copies a master into a project, with a fixed body taken from
        /// RequestQueries.MastersCopyToProjectQuery.
        /// </summary>
        public async Task<ProjectResult> CopyMastersToProject(string token, string mastersId, string projectId)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The first placeholder receives mastersId and the second receives projectId.
            var url = string.Format(ApiConfig.API_MASTERS_PROJECT_TO_PROJECT, mastersId, projectId);

            string response = await POST(url, RequestQueries.MastersCopyToProjectQuery);
            // Parsed with JsonUtility, not Newtonsoft, and the first project entry is returned.
            return JsonUtility.FromJson<ProjectResponse>(response).payload.project.project[0];
        }

        /// <summary>
        /// Copies selected master drawings into the given project and returns the first spec the
        /// server reports back.
        /// </summary>
        public async Task<SpecResult> CopyDrawingsFromMastersToProject(string token, string projectId, CopyMastersDrawingsToProjectQuery specDrawingIds)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            var url = ApiConfig.API_MASTERS_SPEC + "/project/" + projectId;

            // Builds the URL by concatenation instead of string.Format, so a null projectId yields
            // a path ending in "/project/". The body names the master specs and their drawings.
            string response = await POST(url, JsonUtility.ToJson(specDrawingIds));
            // JsonUtility parsing with no null checks, so every level down to a non-empty spec
            // list must be present.
            return JsonUtility.FromJson<SpecGetResponse>(response).payload.spec.spec[0];

        }
    }
}
