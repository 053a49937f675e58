/*
 * Wraps drawing endpoints: fetching one drawing, sending a patched drawing, reading validation
 * failures and turning a drawing's first missing entry into search filters. Each call goes through
 * the inherited GET or PATCH, reads the body to a string and closes the response. The readers then
 * deserialize with Newtonsoft.Json using settings that swallow per-member errors and skip nulls.
 * Each ...Async method pushes its blocking twin onto a thread-pool thread with Task.Run and awaits
 * it.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using DORRATEC.NetworkService;
using System.Runtime;
using TaltaTia.Remote.Types;
using Newtonsoft.Json.Serialization;

namespace TaltaTia.Remote {
    public class DrawingRequest : Request {

        public DrawingRequest(string headerAppId, string appId) {
            SetRequestHeader(headerAppId, appId);
        }

        public SpecResult.SpecDrawing GetDrawing(string uri, string specID, string drawingID) {
            Debug.Log("Get Drawing:" + drawingID + " in Spec:" + specID);

            // uri is a format template where {0} receives specID and {1} receives drawingID, so
            // "a/{0}/b/{1}" with 7 and 12 becomes "a/7/b/12".
            HttpWebResponse response = GET(string.Format(uri,specID,drawingID));
            Debug.LogFormat("DrawingRequest.Get: {0}", response.StatusCode);

            // parse reponse
            string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();

            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Error = HandleDeserializationError,
                NullValueHandling = NullValueHandling.Ignore
            };

            // Only the first drawing in the payload's array is returned; an empty array or a
            // missing payload throws to the caller, since this method has no try/catch.
            return JsonConvert.DeserializeObject<DrawingGetResponse>(responseString, settings).payload.spec.drawing[0];
        }


        public async Task<string> PatchDrawingAsync(string uri, string contentType, string content) {
            return await Task.Run(() => Patch(uri, contentType, content));
        }

        public string Patch(string uri, string contentType, string newDrawingResult) {
            HttpWebResponse response = PATCH(uri, contentType, newDrawingResult);
            if (response == null){
                return null;
            }
            string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            Debug.Log("<color=#3399cc>New Response is:</color> " + responseString);
            return responseString;
        }

        public async Task<string> GetDrawingErrorsAsync(string uri) {
            return await Task.Run(() => GetDrawingErrors(uri));
        }

        public string GetDrawingErrors(string uri) {
            HttpWebResponse response = GET(uri);
            Debug.Log(string.Format("ValidateDrawing: {0}", response.StatusCode));

            // parse reponse
            string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            Debug.Log("Validate responseString: " + responseString);

            JsonSerializerSettings settings = new JsonSerializerSettings {
                Error = HandleDeserializationError,

                NullValueHandling = NullValueHandling.Ignore
            };

            var validateResult = JsonConvert.DeserializeObject<DrawingValidateResponse>(responseString, settings);
            // The failed list is re-serialized to a JSON string; when any link in
            // payload.spec.failed is null, the result is the JSON text "null" rather than a null
            // reference.
            return JsonConvert.SerializeObject(validateResult?.payload?.spec?.failed);
        }

        public async Task<string> GetConnectableProductsFiltersAsync(string uri) {
            return await Task.Run(() => GetConnectableProductFilters(uri));
        }

        public string GetConnectableProductFilters (string uri) {
            HttpWebResponse response = GET(uri);
            if(response == null) {
                Debug.Log("<color=#c16600> Nothing found at " + uri + "! Check if drawing exists</color>");
                return null;
            }
            string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();
            Debug.Log("Response string: " + responseString);

            JsonSerializerSettings settings = new JsonSerializerSettings {
                Error = HandleDeserializationError,
                NullValueHandling = NullValueHandling.Ignore
            };

            DrawingValidateResponse result = JsonConvert.DeserializeObject<DrawingValidateResponse>(responseString, settings);

            // A missing list and an empty one both yield null, so a caller cannot tell a parse
            // failure from a complete drawing by the return value alone.
            if (result?.payload?.spec?.missing == null) {
                Debug.Log("<color=#a10000> Something went wrong with deserialization </color>");
                return null;
            }

            if (result.payload.spec.missing.Length == 0) {
                Debug.Log("<color=#00AA22> This drawing is a complete drawing! </color>");
                return null;
            }
            Debug.Log("<color=#22AAFF>Json converted to DrawingValidateResponse:</color> " + JsonConvert.SerializeObject(result.payload.spec.missing[0], settings));



            // Only the filters of the first missing entry are formatted; any further entries are
            // ignored.
            return RequestQueries.FormatSearchFilters(result.payload.spec.missing[0].filters);
        }

        /// <summary>
        /// Marks each deserialization error as handled so Newtonsoft.Json skips the failing member
        /// and continues instead of throwing.
        /// </summary>
        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs) {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }


    }

}
