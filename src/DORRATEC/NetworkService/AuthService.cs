/*
 * Holds the client's authentication state and wraps each account endpoint of the backend. The
 * access token and the app token are static, so every AuthService instance shares them; the
 * profile fields are per instance. Each method builds a UnityWebRequest with the app id header,
 * awaits it, stops on NetworkUtils.IsNetworkError, and otherwise reads the body as text. A login
 * needs SetUsername and SetPassword first; TryLogin then stores the access token and awaits
 * GetOfficeIdAsync, which fills the office id, user id, names and email. SetAppAuthorizeToken
 * fetches the app token, which GetOfficeIdAsync uses when no access token exists and which
 * GetAccessTokenAsync(true) returns.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using static UILoginManager;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class AuthService : MonoBehaviour
    {
        /// <summary>
        /// Static, so a token stored by one instance is seen by all of them; TryLogin and
        /// SetAccessToken write it, and the token-bearing requests send it as their token header.
        /// </summary>
        private static string accessToken;
        /// <summary>
        /// Written only by SetAppAuthorizeToken; GetOfficeIdAsync sends it as the token header
        /// while accessToken is null or empty.
        /// </summary>
        private static string appAuthToken;
        /// <summary>
        /// Read only when TryLogin builds its body; if SetPassword and SetUsername are not called
        /// first, empty strings are sent.
        /// </summary>
        private string password = "";
        private string username = "";
        public bool HasAccessToken => !string.IsNullOrEmpty(accessToken);
        /// <summary>
        /// This field and the four below are filled only by a GetOfficeIdAsync call whose request
        /// succeeds; until then they keep their defaults (0 or null).
        /// </summary>
        private long officeId;
        private long userId;
        private string givenName;
        private string familyName;
        private string email;
        private const string LOG_TAG = "AuthService";

        public string GetAccessToken() => accessToken;
        public string GetAppToken() => appAuthToken;

        public void SetAccessToken(string token) => accessToken = token;
        public long GetOfficeId()
        {
            // The refresh started here is not awaited, and nothing after it is read back, so this
            // call returns the value cached at that moment; a 0 result means the profile has not
            // been loaded yet.
            if(officeId == 0) GetOfficeIdAsync();
            return officeId;
        }
        public long GetUserId() => userId;
        public string GetGivenName() => givenName;
        public string GetFamilyName() => familyName;
        public string GetEmail() => email;

        /// <summary>
        /// Posts the candidate password with the current access token. The result is true only when
        /// the request succeeds and the body text contains "true" anywhere; for example, a body of
        /// {"payload":true} gives true, and a missing download handler leaves the result empty,
        /// which gives false.
        /// </summary>
        public async Task<bool> VerifyPassword(string currentPassword)
        {
            string url = ApiConfig.API_AUTH_VERIFY_PASSWORD;
            string json = JsonConvert.SerializeObject(new { password = currentPassword });
            string result = "";
            // Post with a string argument would form-encode the data, so the upload handler is
            // replaced with the raw UTF-8 bytes of the JSON, matching the JSON content type header
            // set next.
            UnityWebRequest request = UnityWebRequest.Post(url, json);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            if (request.downloadHandler != null)
            {
                result = request.downloadHandler.text;
                Debug.Log($"Verify password response: {result}");
            }
            request?.Dispose();
            return result.Contains("true");
        }
        /// <summary>
        /// Same request shape as VerifyPassword with an added passwordNew field, and it also needs
        /// the access token. The result is decided by the same "true" substring test.
        /// </summary>
        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            string url = ApiConfig.API_AUTH_CHANGE_PASSWORD;
            string json = JsonConvert.SerializeObject(new { password = currentPassword, passwordNew = newPassword });
            string result = "";
            UnityWebRequest request = UnityWebRequest.Post(url, json);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            if (request.downloadHandler != null)
            {
                result = request.downloadHandler.text;
                Debug.Log($"Reset password response: {result}");
            }
            request?.Dispose();
            return result.Contains("true");
        }

        /// <summary>
        /// Sends no token header, so it can run before any login; the server receives the key
        /// together with the new password.
        /// </summary>
        public async Task<bool> ResetPassword(string key, string password)
        {
            string url = ApiConfig.API_AUTH_RESET_PASSWORD;
            string json = JsonConvert.SerializeObject(new { key = key, password = password });
            string result = "";
            UnityWebRequest request = UnityWebRequest.Post(url, json);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            if (request.downloadHandler != null)
            {
                result = request.downloadHandler.text;
                Debug.Log($"Reset password response: {result}");
            }
            request?.Dispose();
            return result.Contains("true");
        }

        /// <summary>
        /// Needs no token. The JSON body is logged before sending, and the same "true" substring
        /// test decides the result.
        /// </summary>
        public async Task<bool> ResendActivationEmail(string email)
        {
            string url = ApiConfig.API_AUTH_RESEND_ACTIVATION;
            string json = JsonConvert.SerializeObject(new { email = email });
            Debug.Log(json);
            string result = "";
            UnityWebRequest request = UnityWebRequest.Post(url, json);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            if (request.downloadHandler != null)
            {
                result = request.downloadHandler.text;
                Debug.Log($"Reset password response: {result}");
            }
            request?.Dispose();
            return result.Contains("true");
        }

        /// <summary>
        /// The key and email fill the {0} and {1} slots of the URL template through string.Format
        /// as given, with no escaping, and a GET carries no body. Success again means the response
        /// text contains "true".
        /// </summary>
        public async Task<bool> CompleteRegistration(string key, string email)
        {
            string result = "";
            var url = string.Format(ApiConfig.API_AUTH_VERIFY_EMAIL, key, email);
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }

            if (request.downloadHandler != null)
            {
                result = request.downloadHandler.text;
                Debug.Log($"Registration final response: {result}");
            }
            request?.Dispose();
            return result.Contains("true");
        }

        /// <summary>
        /// The body comes from RequestQueries.SignUpData, and this is the only JSON call that also
        /// sends the Origin header. It returns true whenever the request itself succeeds; the
        /// response body is only logged.
        /// </summary>
        public async Task<bool> TrySignUp(SignUp signUp)
        {
            var url = ApiConfig.API_AUTH_REGISTRATION;

            var data = RequestQueries.SignUpData(signUp);

            UnityWebRequest request = UnityWebRequest.Post(url, data);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);
            await request.SendWebRequest();
            Debug.Log("Registration url: " + url);
            Debug.Log("Registration query: " + data);
            Debug.Log("Registration origin: " + request.GetRequestHeader(RequestQueries.HEADER_ORIGIN));

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            if (request.downloadHandler != null)
            {
                var result = request.downloadHandler.text;
                Debug.Log($"Registration response: {result}");
            }
            request?.Dispose();
            return true;
        }

        public async Task<bool> TryForgotPassword(string email)
        {
            var url = ApiConfig.API_AUTH_FORGOT_PASSWORD;

            var data = $"email={Uri.EscapeDataString(email ?? "")}";

            UnityWebRequest request = UnityWebRequest.Post(url, data);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
            // On this path the content type is set on the upload handler instead of through a
            // request header.
            request.uploadHandler.contentType = RequestQueries.CONTENT_TYPE_FORM_URLENCODED;
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            request.SetRequestHeader(RequestQueries.HEADER_ORIGIN, ApiConfig.ORIGIN);

            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                  $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
                return false;
            }
            
            request?.Dispose();
            return true;
        }

        /// <summary>
        /// Starts from unique, and that default is also what comes back when the request fails or
        /// there is no download handler. Otherwise isUnique gives unique; a first status entry
        /// equal to "inactive" gives inactive; any other first entry, or an empty or missing status
        /// array, gives active.
        /// </summary>
        public async Task<EmailStatus> IsEmailUnique(string email)
        {
            EmailStatus status = EmailStatus.unique;
            var url = ApiConfig.API_AUTH_EMAIL_EXISTS;

            var data = $"email={Uri.EscapeDataString(email ?? "")}";

            UnityWebRequest request = UnityWebRequest.Post(url, data);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
            request.uploadHandler.contentType = RequestQueries.CONTENT_TYPE_FORM_URLENCODED;
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();

            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
            }
            else
            {
                if (request.downloadHandler != null)
                {
                    var json = request.downloadHandler.text;
                    EmailExistsResponse response = UnityEngine.JsonUtility.FromJson<EmailExistsResponse>(json);
                    if (response.payload.auth.isUnique)
                    {
                        status = EmailStatus.unique;
                    }
                    else
                    {
                        if (response.payload.auth.status != null && response.payload.auth.status.Length > 0)
                        {
                            // The comparison uses the enum member's name with string.Equals, which
                            // is ordinal and case-sensitive, so the server text must match that
                            // name exactly.
                            if (response.payload.auth.status[0].Equals(EmailStatus.inactive.ToString()))
                            {
                                status = EmailStatus.inactive;
                            }
                            else
                            {
                                status = EmailStatus.active;
                            }
                        }
                        else
                        {
                            status = EmailStatus.active;
                        }
                    }
                }
            }
            request?.Dispose();
            return status;
        }

        /// <summary>
        /// Returns 0 when the request succeeds, even if no token came back, 1 when a failing
        /// request has response code 403, and 2 for any other failure. Success also refreshes the
        /// profile before returning.
        /// </summary>
        public async Task<int> TryLogin()
        {
            Debug.Log("<color=yellow>Trying to login</color>");
            var url = ApiConfig.API_AUTH_LOGIN;
            var data = JsonConvert.SerializeObject(new { username = username, password = password });
            Debug.Log($"<color=#FF2222>MAKING A LOGIN CALL!</color> \nAppID: {ApiConfig.APP_ID}");
            UnityWebRequest request = UnityWebRequest.Post(url, data);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            await request.SendWebRequest();
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                    $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");

                return request.responseCode == 403 ? 1 : 2;
            }

            if (request.downloadHandler != null)
            {
                var result = request.downloadHandler.text;
                LoginResponse response = UnityEngine.JsonUtility.FromJson<LoginResponse>(result);
                // The parsed token goes straight into the static field; a null or empty value is
                // replaced with "", so HasAccessToken reads false afterwards.
                accessToken = response.payload.auth.token;
                if (!string.IsNullOrEmpty(accessToken))
                {
                    SetAccessToken(accessToken);
                }
                else
                {
                    accessToken = "";
                }
            }

            request?.Dispose();

            // Awaited so that, once TryLogin completes, the office id and profile fields match the
            // token just stored.
            await GetOfficeIdAsync();
            return 0;
        }
        
        /// <summary>
        /// Queries the token-verification endpoint and copies the office id, user id, names and
        /// email out of the nested response. On a failed request these fields keep their earlier
        /// values and the cached officeId is returned.
        /// </summary>
        public async Task<long> GetOfficeIdAsync()
        {
            var url = ApiConfig.API_AUTH_VERIFY_TOKEN;
            Debug.Log("Setting Office ID");
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // An access token from a login takes precedence; before any login, the app token
            // obtained by SetAppAuthorizeToken is sent instead.
            if (string.IsNullOrEmpty(accessToken))
            {
                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, appAuthToken);
            }
            else
            {
                request.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            }
            await request.SendWebRequest();
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                    $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
            }
            else
            {
                if (request.downloadHandler != null)
                {
                    var result = request.downloadHandler.text;
                    VerifyTokenResponse response = UnityEngine.JsonUtility.FromJson<VerifyTokenResponse>(result);
                    officeId = response.payload.auth.user.user.office_id;
                    userId = response.payload.auth.user.user.uid;
                    givenName = response.payload.auth.user.claims.identity.given_name;
                    familyName = response.payload.auth.user.claims.identity.family_name;
                    email = response.payload.auth.user.user.email;
                }
                
            }
            request?.Dispose();
            return officeId;
        }

        /// <summary>
        /// Uses the appId argument rather than ApiConfig.APP_ID and posts an empty body. The reply
        /// is parsed with the same LoginResponse shape as a login, and a failed request leaves
        /// appAuthToken unchanged.
        /// </summary>
        public async Task SetAppAuthorizeToken(string appId)
        {
            var url = ApiConfig.API_AUTH_AUTHORIZE;
            UnityWebRequest request = UnityWebRequest.Post(url, "");
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, appId);
            request.SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            await request.SendWebRequest();
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError(
                    $"{LOG_TAG} : url: {url} request failed, responseCode: {request.responseCode} error: {request.error}");
            }
            else
            {
                if (request.downloadHandler != null)
                {
                    var result = request.downloadHandler.text;
                    var response = UnityEngine.JsonUtility.FromJson<LoginResponse>(result);
                    appAuthToken = response.payload.auth.token;
                    Debug.Log("<b><color=green>AUTH TOKEN OBTAINED</color></b>");
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: with the flag set it returns the app token as it is, even if it
        /// is null; otherwise it returns the cached access token when one is present; otherwise it
        /// logs in with the stored credentials. After that login the result is "" when no token
        /// came back, and it is the previous (possibly null) value when the request failed.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(bool useAppAuthorize = false)
        {
            if(useAppAuthorize) return appAuthToken;
            if(HasAccessToken) return accessToken;
            await TryLogin();
            return accessToken;
        }

        /// <summary>
        /// Stored only; it reaches the server the next time TryLogin runs.
        /// </summary>
        public void SetPassword(string password)
        {
            this.password = password;
        }

        /// <summary>
        /// Sent, together with the stored password, as the username field of the login body.
        /// </summary>
        public void SetUsername(string username)
        {
            this.username = username;
        }
    }
    
}
