/*
 * Fetches and updates account data from the REST API: collaborators by office or by user, office
 * details and user details. Each method sets the content-type, app-id and caller-supplied token
 * headers on the inherited WebService. It then fills an ApiConfig URL template with an ID, awaits
 * GET or PATCH, and deserializes the JSON reply. The value returned is always nested under
 * payload.account. Callers must pass a token on every call, because the headers are set again
 * inside each method.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using UnityEngine;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class AccountService : WebService
    {

        /// <summary>
        /// userId is substituted into the office-collaborators URL template. The reply is parsed
        /// with Unity's JsonUtility rather than the Newtonsoft settings the later methods use.
        /// </summary>
        public async Task<CollaboratorsContainer> GetCollaboratorsByOfficeAsync(string token, string userId)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string url = string.Format(ApiConfig.API_ACCOUNT_COLLABORATORS_BY_OFFICE, userId);

            string response = await GET(url);

            CollaboratorsResponse obj = JsonUtility.FromJson<CollaboratorsResponse>(response);
            return obj.payload.account;
        }



        /// <summary>
        /// Follows the same flow as the office variant but uses the user-collaborators URL
        /// template. Both return the same container type.
        /// </summary>
        public async Task<CollaboratorsContainer> GetCollaboratorsByUserAsync(string token, string userId)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string url = string.Format(ApiConfig.API_ACCOUNT_COLLABORATORS_BY_USER, userId);

            string response = await GET(url);

            CollaboratorsResponse obj = JsonUtility.FromJson<CollaboratorsResponse>(response);
            return obj.payload.account;
        }

        /// <summary>
        /// officeID is formatted into the URL and the reply is read with the shared Newtonsoft
        /// settings. Only the first office entry is returned, so an empty office array throws.
        /// </summary>
        public async Task<OfficeResult> GetOfficeInfo(string token, long officeID)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string response = await GET(string.Format(ApiConfig.API_ACCOUNT_GET_OFFICE_INFO, officeID));
            AccountResponse obj = JsonConvert.DeserializeObject<AccountResponse>(response, RequestQueries.jsonSerializerSettings);
            return obj.payload.account.office[0];
        }

        /// <summary>
        /// Mirrors GetOfficeInfo for users: the user-info template is filled with userID and the
        /// first user entry is returned. An empty user array throws.
        /// </summary>
        public async Task<UserResult> GetUserInfo(string token, long userID)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string response = await GET(string.Format(ApiConfig.API_ACCOUNT_GET_USER_INFO, userID));
            AccountResponse obj = JsonConvert.DeserializeObject<AccountResponse>(response, RequestQueries.jsonSerializerSettings);
            return obj.payload.account.user[0];
        }

        public async Task<UserResult> PatchUserInfo(string token, UserResult user)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The whole user object is serialized with default Newtonsoft settings, not the shared
            // ones, and sent as the PATCH body.
            string body = JsonConvert.SerializeObject(user);

            // Reuses the user-info URL template keyed by user.id. The value returned is the first
            // user in the server's reply, not the object that was passed in.
            string response = await PATCH(string.Format(ApiConfig.API_ACCOUNT_GET_USER_INFO, user.id), body);
            AccountResponse obj = JsonConvert.DeserializeObject<AccountResponse>(response, RequestQueries.jsonSerializerSettings);
            return obj.payload.account.user[0];
        }
    }
}
