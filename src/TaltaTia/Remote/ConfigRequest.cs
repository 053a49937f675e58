/*
 * Fetches a configuration result by posting a JSON query string and deserializing the reply with
 * Newtonsoft.Json. The constructor stores one request header through the inherited Request helper
 * before any call is made. GetConfigAsync blocks on the calling thread and returns the result
 * directly rather than a Task. An empty url or query is only logged and the request still goes
 * out, and any later exception is logged and turned into null.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote
{
    public class ConfigRequest : Request
    {
        public ConfigRequest(string headerAppId, string appId) {
            SetRequestHeader(headerAppId, appId);
        }

        /// <summary>
        /// Requests the configuration
        /// </summary>
        /// <param name="url"> the configuration endpoint</param>
        /// <param name="query"> a Stringified JSON query</param>
        public ConfigResult GetConfigAsync(string url, string query) {
            Debug.Log("Trying to get a config part 1");
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("GetConfig is Missing a URL!");
            }
            if (string.IsNullOrEmpty(query))
            {
                Debug.LogError("GetConfig is Missing a query!");
            }

            try {
                Debug.Log("Trying to get a config part 2");
                HttpWebResponse response = POST(url, RequestQueries.CONTENT_TYPE_JSON, query);
                if (response == null)
                {
                    Debug.LogWarning("No response");
                }
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();

                Debug.Log("Response string: " + responseString);

                // Only the auth section of the payload is returned; the rest of ConfigResponse is
                // dropped.
                return JsonConvert.DeserializeObject<ConfigResponse>(responseString).payload.auth;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in GetConfig");
                Debug.LogException(e);
            }

            return null;
        }
    }
}
