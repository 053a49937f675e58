/*
 * Logs in by form-posting a username and password and pulling a token out of the JSON reply.
 * GetToken adds an app-id header through the inherited Request helpers, sends the POST, reads the
 * whole body, then parses it with Unity's JsonUtility into LoginResponse. Any exception along the
 * way is logged and becomes a null return, so callers must treat null as a failed login.
 */
using System;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote {
    public class AuthRequest : Request {

        public string GetToken(string uri, string username, string password) {
            try {
                SetRequestHeader( RequestQueries.HEADER_APP_ID, DORRATEC.NetworkService.ApiConfig.APP_ID);


                // build query string
                string query = "username=" + Uri.EscapeDataString(username ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty);

                Debug.Log("<color=#FF2222>MAKING A LOGIN CALL!</color>");
                System.Net.HttpWebResponse response = POST(uri, RequestQueries.CONTENT_TYPE_FORM_URLENCODED, query);

                Debug.LogFormat("GetAccessToken: status={0}\nURI: {1}", response.StatusCode, uri);

                // parse reponse
                string responseString = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();

                LoginResponse jsonResponse = JsonUtility.FromJson<LoginResponse>(responseString);

                return jsonResponse.payload.auth.token; //assigns it to userauth.token
            } catch (Exception e) {
                Debug.LogFormat("Caught exception in GetAccessToken");
                Debug.LogException(e);
            }

            // Reached only after an exception was caught and logged.
            return null;
        }
    }
}
