/*
 * Wraps the remote endpoints for one drawing of a spec: fetching, creating, deleting, patching and
 * validating it. Each method sets the token and app-id headers, plus content type when it sends a
 * body, through the inherited SetRequestHeader before calling the matching inherited verb method.
 * Routes are formatted from ApiConfig templates. Responses that carry a drawing are deserialized
 * with the shared RequestQueries settings and reduced to the first drawing of the payload's spec,
 * so callers get one SpecDrawing instead of the envelope, while delete and patch pass back the raw
 * response text.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTia.Remote.Types;
using System.Threading.Tasks;

namespace DORRATEC.NetworkService
{
    using SpecDrawing = TaltaTia.Remote.Types.SpecResult.SpecDrawing;
    public class DrawingService : WebService
    {
        /// <summary>
        /// Builds the per-drawing route from both IDs and returns the first entry of
        /// payload.spec.drawing, so an empty drawing list throws here instead of yielding null.
        /// </summary>
        public async Task<SpecDrawing> GetDrawingAsync(string authToken, string specID, string drawingID)
        {
            string apiString = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);

            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            // The headers above must already be set when GET runs, because the request is issued
            // inside this call.
            DrawingGetResponse drawingResult = JsonConvert.DeserializeObject<DrawingGetResponse>(await GET(apiString),
                                                                                                 RequestQueries.jsonSerializerSettings);

            Debug.Log("The drawing is " + drawingResult.payload.spec.drawing[0].id);

            return drawingResult.payload.spec.drawing[0];
        }

        /// <summary>
        /// Uses the same per-drawing route format as GetDrawingAsync (specID, then drawingID) and
        /// returns DELETE's response text without parsing it.
        /// </summary>
        public async Task<string> DeleteDrawingAsync(string authToken, string specID, string drawingID)
        {
            string apiString = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);

            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            return await DELETE(apiString);
        }

        /// <summary>
        /// Posts to the spec-level route, which takes only specID, and reads the new drawing from
        /// the same envelope shape a get returns, taking drawing[0].
        /// </summary>
        public async Task<SpecDrawing> CreateDrawingAsync(string authToken, string specID)
        {
            string apiString = string.Format(ApiConfig.API_SPEC_DRAWING, specID);
            // A fixed JSON object is the whole body, so nothing from the caller goes into the
            // create request.
            string jsonContent = "{ \"__PLACEHOLDER__\":\"__PLACEHOLDER__\" }";

            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);

            DrawingGetResponse drawingResult = JsonConvert.DeserializeObject<DrawingGetResponse>(await POST(apiString, jsonContent),
                                                                                            RequestQueries.jsonSerializerSettings);
            Debug.Log("The newly added drawing ID is " + drawingResult.payload.spec.drawing[0].id);

            return drawingResult.payload.spec.drawing[0];
        }

        /// <summary>
        /// Header order differs from the other methods, but every header is still set before PATCH
        /// sends the serialized DrawingPatchResult.
        /// </summary>
        public async Task<string> PatchDrawingAsync(string authToken, string specID, string drawingID, DrawingPatchResult content)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            string apiString = string.Format(ApiConfig.API_SPEC_DRAWING_GET, specID, drawingID);

            string jsonContent = JsonConvert.SerializeObject(content, RequestQueries.jsonSerializerSettings);
            Debug.Log(jsonContent);

            return await PATCH(apiString, jsonContent);
        }

        /// <summary>
        /// The validation route takes only specID, and the drawing reaches the server solely as its
        /// products list in the body.
        /// </summary>
        public async Task<DrawingSpecValidateResponse> ValidateDrawingAsync(string token, string specID,
                                                                            SpecDrawing drawing, string categoryId,
                                                                            bool useAda, bool self, bool includeSelf)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string apiString = string.Format(ApiConfig.API_SPEC_DRAWING_VALIDATE, specID);

            string jsonContent;
            // A non-empty categoryId selects the failed-rules query, the only path that uses self
            // and includeSelf. With a null or empty categoryId, the query is built from products
            // and useAda alone, and self and includeSelf are ignored.
            if (!string.IsNullOrEmpty(categoryId))
            {
                jsonContent = RequestQueries.ValidateDrawingForFailedRulesQuery(categoryId,
                                                                                drawing.products,
                                                                                useAda, self, includeSelf);
            }
            else
            {
                    jsonContent = RequestQueries.ValidateDrawingQuery(drawing.products, useAda);
            }

            DrawingValidateResponse validatedDrawingResult = JsonConvert.DeserializeObject<DrawingValidateResponse>(await POST(apiString, jsonContent),
                                                                                                                    RequestQueries.jsonSerializerSettings);
            // Only the missing part of the result is re-serialized for the log.
            Debug.Log("<color=#22AAFF>Json converted to DrawingValidateResponse:</color> " + JsonConvert.SerializeObject(validatedDrawingResult.payload.spec.missing, RequestQueries.jsonSerializerSettings));

            // Returns payload.spec, not the whole response envelope.
            return validatedDrawingResult.payload.spec;
        }
    }

}
