/*
 * Sets the app-ID header when constructed, then reads or patches a spec at a URI the caller
 * supplies, parsing the JSON replies with JsonUtility. Each method catches every exception and
 * logs it, so on failure Get returns null and UpdateMeta simply returns.
 */
using System;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote
{
    public class SpecRequest : Request
    {
        /// <summary>
        /// The caller supplies both the header name and its value, and the header then applies to
        /// every request this instance sends.
        /// </summary>
        public SpecRequest(string headerAppId, string appId)
        {
            SetRequestHeader(headerAppId, appId);
        }
        
        // ID is determind at the service
        public SpecResult Get(string uri, long id)
        {
            try
            {
                Debug.LogFormat("SpecRequest.Get: id={0}", id);
                // id is used only in the log line above; uri must already identify the spec.
                var response = GET(uri);
                Debug.LogFormat("SpecRequest.Get: {0}", response.StatusCode);
                var sr = new System.IO.StreamReader(response.GetResponseStream());
                var result = sr.ReadToEnd();
                // The whole body is read into a string before the response is closed.
                response.Close();

                var responseData = JsonUtility.FromJson<SpecGetResponse>(result);
                // Only the first element of payload.spec.spec is returned. An empty array throws
                // IndexOutOfRangeException, which the catch below turns into a null result.
                return responseData.payload.spec.spec[0];
            }
            catch (Exception e)
            {
                Debug.LogFormat("Caught exception in Search");
                Debug.LogException(e);
            }
            // A null response from GET also ends in the catch, through the StatusCode access, so a
            // failed request returns null here.
            return null;
        }


        [Serializable]
        public class UpdateMetaRequest
        {
            public DORRATECMeta dorratecMeta;
        }

        // ID is determind at the service
        public void UpdateMeta(string uri, long id, DORRATECMeta meta)
        {
            try
            {
                Debug.LogFormat("SpecRequest.UpdateMeta: id={0}", id);
                var request = new UpdateMetaRequest()
                {
                    dorratecMeta = meta
                };
                // JsonUtility uses the field name, so the body is {"dorratecMeta": {...}}.
                var data = JsonUtility.ToJson(request);
                // The body is sent with the JSON content type through the string PATCH overload,
                // which UTF-8 encodes it.
                var response = PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, data);
                Debug.Log($"SpecRequest.UpdateMeta: {response.StatusCode} with: {data}");
                var sr = new System.IO.StreamReader(response.GetResponseStream());
                var result = sr.ReadToEnd();
                response.Close();

                // The reply is parsed only so that it can be logged; nothing is returned to the
                // caller.
                var responseData = JsonUtility.FromJson<SpecGetResponse>(result);
                Debug.LogFormat("SpecRequest.UpdateMeta: response: {0}", responseData);
            }
            catch (Exception e)
            {
                Debug.LogFormat("Caught exception in UpdateMeta");
                Debug.LogException(e);
            }
        }
    }
}
