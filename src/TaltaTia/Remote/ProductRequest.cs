/*
 * Client for product and series endpoints: reading a product or series, searching both, creating
 * and discarding series drafts, patching draft file data and test status, and setting material
 * asset bundles. Each request goes through the inherited GET, POST, PATCH or DELETE, reads the
 * body to a string, closes the response and usually deserializes it with Newtonsoft.Json. Each
 * request method catches any exception and logs it, then returns null, false or nothing, so one
 * null result covers network, status and parse failures alike. The ...Async wrappers run their
 * blocking twins on the thread pool with Task.Run, and several build the draft URI from
 * AssetPipelineConfig.SERIES_PIM_URI for the given environment.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;
using Newtonsoft.Json.Serialization;

namespace TaltaTia.Remote {
    public class ProductRequest : Request {

        /// <summary>
        /// Wrapper types that place a single value under a top-level unity key, so a serialized
        /// instance has the shape {"unity": ...}.
        /// </summary>
        public class UpdateProductFileUnityWindowsRequest {
            public ProductResult.ProductResultFileUnityPlatformWindows unity;
        }

        public class UpdateProductFileUnityWebGLRequest {
            public ProductResult.ProductResultFileUnityPlatformWebGL unity;
        }

        public class UpdateProductFileUnityMountingOffsetsRequest {
            public ProductResult.ProductResultFileUnityMountingOffsets unity;
        }


        public ProductRequest(string headerAppId, string appID) {
            SetRequestHeader(headerAppId, appID);
        }

        public ProductResult Get(string uri, long productId) {
            return Get(uri, productId.ToString());
        }

        /// <summary>
        /// productId appears only in the log line; the caller must already have placed it in uri,
        /// which is requested unchanged.
        /// </summary>
        public ProductResult Get(string uri, string productId) {
            try {
                Debug.LogFormat("ProductRequest.Get: productId=<color=#CCAAFF>{0}</color>", productId);

                HttpWebResponse response = GET(uri);
                Debug.LogFormat("ProductRequest.Get: {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log("response string: " + responseString);

                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    Error = HandleDeserializationError,

                    NullValueHandling = NullValueHandling.Ignore
                };
                // Returns the first entry of payload.product.product; an empty array throws
                // IndexOutOfRangeException, which the catch below turns into null.
                return JsonConvert.DeserializeObject<ProductGetResponse>(responseString, settings).payload.product.product[0];
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in Search");
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Runs GetSeries on the thread pool so the network call does not block the caller's
        /// thread; the awaited result is null in every failure case.
        /// </summary>
        public async Task<SeriesResult> GetSeriesAsync(string uri) {
            return await Task.Run(() => GetSeries(uri));
        }

        public SeriesResult GetSeries(string uri) {
            try {
                Debug.Log(uri);
                HttpWebResponse response = GET(uri);
               
                if (response == null) {
                    Debug.LogError("Response not found!");
                    return null;
                }

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log("response string: " + responseString);

                JsonSerializerSettings settings = new JsonSerializerSettings {
                    Error = HandleDeserializationError,
                    NullValueHandling = NullValueHandling.Ignore
                };

                // Reads the same ProductGetResponse shape as Get but takes series[0] instead of
                // product[0].
                return JsonConvert.DeserializeObject<ProductGetResponse>(responseString, settings).payload.product.series[0];
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in Search");
                Debug.LogException(e);
            }

            return null;
        }



        public async Task<ProductResult[]> SearchProductAsync(string uri, string query) {
            return await Task.Run(() => SearchProduct(uri, query));
        }

        public ProductResult[] SearchProduct(string uri, string query) {
            try {
                Debug.LogFormat("ProductRequest.SearchProducts: url={0}\nquery={1}", uri, query);

                // query must already be a JSON string; it is sent unchanged with the JSON content
                // type.
                HttpWebResponse response = POST(uri, RequestQueries.CONTENT_TYPE_JSON, query);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log("Search Result:" + responseString);

                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    Error = HandleDeserializationError,

                    NullValueHandling = NullValueHandling.Ignore
                };
                // Returns the whole product array, which may be empty; a missing payload or
                // product section throws inside the try and also ends as null.
                return JsonConvert.DeserializeObject<ProductSearchResponse>(responseString, settings).payload.product.product;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in SearchProducts");
                Debug.LogException(e);
            }
            return null;
        }

        public async Task<SeriesResult[]> SearchSeriesAsync(string uri, string query) {
            return await Task.Run(() => SearchSeries(uri, query));
        }

        public SeriesResult[] SearchSeries(string uri, string query) {
            try {
                Debug.LogFormat("ProductRequest.SearchSeries: query={0}", query);

                HttpWebResponse response = POST(uri, RequestQueries.CONTENT_TYPE_JSON, query);
                Debug.LogFormat("ProductRequest.SearchSeries: {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log(responseString);

                // Unlike the other readers, these settings leave NullValueHandling at its default,
                // so explicit JSON nulls are assigned to members instead of being skipped.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    Error = HandleDeserializationError
                };

                return JsonConvert.DeserializeObject<ProductSearchResponse>(responseString, settings).payload.product.series;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in SearchSeries");
                Debug.LogException(e);
            }

            return null;
        }

        public async Task<SeriesResult> CreateSeriesDraftAsync(ENVIRONMENT env,SeriesResult series) {
            // Posts to the environment's series base URI followed by /draft?cascade=false.
            return await Task.Run(() => CreateSeriesDraft(AssetPipelineConfig.SERIES_PIM_URI(env) + "/draft?cascade=false", series));
        }
        public SeriesResult CreateSeriesDraft(string uri, SeriesResult series) {
            try {
                // draftParentId is set to the series' own id before serializing, so the posted
                // body names the original series as its parent; this changes the caller's object.
                series.draftParentId = series.id;
                string query = JsonConvert.SerializeObject(series, RequestQueries.jsonSerializerSettings);
                
                Debug.LogFormat("ProductRequest.CreateSeriesDraft: uri={0}\nquery={1}", uri, query);

                HttpWebResponse response = POST(uri, RequestQueries.CONTENT_TYPE_JSON, query);
                Debug.LogFormat("ProductRequest.CreateSeriesDraft: {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log(responseString);

                // The created draft is read as series[0] of a PimGetResponse, a different payload
                // shape from the product endpoints, using the shared RequestQueries settings.
                return JsonConvert.DeserializeObject<PimGetResponse>(responseString, RequestQueries.jsonSerializerSettings).payload.pim.series[0];
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in Create Draft");
                Debug.LogException(e);
            }

            return null;
        }

        public async Task<string> DiscardSeriesDraftAsync(ENVIRONMENT env, SeriesResult draftSeriesId) {
            // Builds base/draft/{id} from the draft's id, so id 42 gives ".../draft/42", and
            // issues a DELETE there.
            return await Task.Run(() => DiscardSeriesDraft(string.Format("{0}/draft/{1}", AssetPipelineConfig.SERIES_PIM_URI(env), draftSeriesId.id)));
        }
        public string DiscardSeriesDraft(string uri) {
            try {

                Debug.LogFormat("ProductRequest.DiscardSeriesDraft: uri={0}", uri);

                HttpWebResponse response = DELETE(uri);
                Debug.LogFormat("ProductRequest.DiscardSeriesDraft: {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                Debug.Log(responseString);

                // The raw body is returned without parsing; null means the call threw.
                return responseString;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in DiscardSeriesDraft");
                Debug.LogException(e);
            }

            return null;
        }



        public async Task UpdateFileUnityAsync(ENVIRONMENT env, long id, SeriesPatchQuery draftSeries) {
            // The URI puts id into the draft path with cascade and forceCascade both false; id is
            // passed on as well but is only written to the log there.
            await Task.Run(() => UdpateFileUnity(string.Format("{0}/draft/{1}?cascade=false&forceCascade=false", AssetPipelineConfig.SERIES_PIM_URI(env), id), id, draftSeries));
        }
        public void UdpateFileUnity(string uri, long id, SeriesPatchQuery draftSeries) {
            try {
                // The draft is serialized with RequestQueries.jsonSerializerSettings, the same
                // settings the other series calls use.
                string query = JsonConvert.SerializeObject(draftSeries, RequestQueries.jsonSerializerSettings);
                Debug.Log(string.Format("ProductRequest.UpdateFile unity  bundle: id=<color=#CCAAFF>{0}</color> initialized\nURI : {1}\nRequestQuery : {2}", id, uri, query));

                HttpWebResponse response = PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, query);
                Debug.LogFormat("ProductRequest.UpdateFile upload complete. Status : {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                // The method returns nothing, so the outcome shows only in the logged status and
                // body; a parse exception here is caught below.
                ProductGetResponse updateResult = JsonConvert.DeserializeObject<ProductGetResponse>(responseString);
                Debug.Log("UpdateFileUnity responseString: " + responseString);
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in UpdateFile");
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Uses the same draft URI pattern as UpdateFileUnityAsync; this overload builds it from
        /// env and id, and the string overload sends it.
        /// </summary>
        public async Task UpdateSeriesFileUnityWebGL(ENVIRONMENT env, long id, SeriesPatchQuery series) {
            await Task.Run(() => UpdateSeriesFileUnityWebGL(string.Format("{0}/draft/{1}?cascade=false&forceCascade=false",
                AssetPipelineConfig.SERIES_PIM_URI(env), id), id, series));
        }

        public void UpdateSeriesFileUnityWebGL(string uri,
            long id, SeriesPatchQuery series) {
            try {
                Debug.Log(string.Format("ProductRequest.UpdateFile webGL bundle: id=<color=#CCAAFF>{0}</color> initialized\nURI : {1}",
                    id, uri));

                var unityFile = new ProductResult.ProductResultFile();
                // Unlike UdpateFileUnity, series is serialized with Newtonsoft.Json defaults
                // rather than RequestQueries.jsonSerializerSettings.
                HttpWebResponse response = PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, JsonConvert.SerializeObject(series));
                Debug.LogFormat("ProductRequest.UpdateFile webgl upload complete. Status : {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                ProductGetResponse updateResult = JsonConvert.DeserializeObject<ProductGetResponse>(responseString);
                Debug.Log("UploadWebglFile responseString: " + responseString);
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in UpdateFile");
                Debug.LogException(e);
            }
        }

        public void UpdateFileUnityMountingOffsets(string uri, string contentType, long productId, ProductResult.ProductResultFileUnityMountingOffsets fileUnityMountingOffsets) {
            try {
                Debug.LogFormat("ProductRequest.UpdateFile mounting offsets : productId=<color=black><b>{0}</b></color>", productId);

                // Wraps the offsets so the PATCH body is {"unity": {...}} under default serializer
                // settings; uri and contentType are used exactly as passed.
                var request = new UpdateProductFileUnityMountingOffsetsRequest {
                    unity = fileUnityMountingOffsets
                };

                string content = JsonConvert.SerializeObject(request);

                HttpWebResponse response = PATCH(uri, contentType, content);
                Debug.LogFormat("ProductRequest.UpdateFileUnityMountingOffsets: request: {0}, response: {1}", content, response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                ProductGetResponse updateResult = JsonConvert.DeserializeObject<ProductGetResponse>(responseString);
                // updateResult is logged through its ToString, not as the raw body.
                Debug.LogFormat("ProductRequest.UpdateFileUnityMountingOffsets: response: {0}", updateResult);
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in UpdateFileUnityMountingOffsets");
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// uri is used exactly as given, unlike the env-based wrappers above.
        /// </summary>
        public async Task UpdateSeriesFileUnityAsync(string uri, long id, SeriesResult seriesResult) {
            await Task.Run(() => UpdateSeriesFileUnity(uri, id, seriesResult));
        }
        
        public void UpdateSeriesFileUnity(string uri, long id, SeriesResult seriesResult) {
            try {

                // The full series, serialized with the shared settings, becomes the PATCH body.
                string seriesQueryString = JsonConvert.SerializeObject(seriesResult, RequestQueries.jsonSerializerSettings);
                Debug.LogFormat("ProductRequest.UpdateFile for series : id=<color=#CCAAFF>{0}</color> initialized\n{1}", id, seriesQueryString);

                HttpWebResponse response = PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, seriesQueryString);
                Debug.LogFormat("ProductRequest.UpdateFile upload complete. Status : {0}", response.StatusCode);

                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                ProductGetResponse updateResult = JsonConvert.DeserializeObject<ProductGetResponse>(responseString);
                Debug.Log("UploadWindowsFile responseString: " + responseString);
            }
            catch (Exception e) {
               
                Debug.LogFormat("Caught exception in UpdateFile");
                Debug.LogException(e);
            }
        }





        /// <summary>
        /// Flags each deserialization error as handled, so Newtonsoft.Json skips the failing member
        /// and continues instead of throwing.
        /// </summary>
        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs) {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Changes the caller's series so testStatus becomes "DORRATEC Ready" even if the PATCH fails.
        /// Always targets the DataQA environment.
        /// </summary>
        public bool SetSeriesTestStatus(SeriesResult series) {
            try {
                // The old status is kept only for the log line below.
                var currentTestStatus = series.testStatus;

                //set the test status
                series.testStatus = "DORRATEC Ready";

                // Targets base/{id} directly, not a draft path.
                string uri = AssetPipelineConfig.SERIES_PIM_URI(ENVIRONMENT.DataQA) + "/" + series.id;
                // The whole series with its new status is sent as the body, so any other changed
                // fields on the caller's object are patched as well.
                string seriesQueryString = JsonConvert.SerializeObject(series, RequestQueries.jsonSerializerSettings);

                Debug.Log("ProductRequest.SetSeriesTestStatus from " + currentTestStatus + " to DORRATEC Ready\nurl=" + uri + "\nquery:" + seriesQueryString);
                HttpWebResponse response = PATCH(uri, RequestQueries.CONTENT_TYPE_JSON, seriesQueryString);
                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();

                Debug.Log("Response String:" + responseString);

                var responseSeries = JsonConvert.DeserializeObject<PimGetResponse>(responseString, RequestQueries.jsonSerializerSettings);
                // Success means the echoed series[0] reports the same testStatus that was sent; a
                // mismatch returns false, as does any exception.
                return responseSeries.payload.pim.series[0].testStatus == series.testStatus;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in Set Series Test Status" );
                Debug.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// platform and fileID go straight to the URI builder and are not checked here.
        /// </summary>
        public MaterialAssetBundle[] SetMaterialAssetBundle(ENVIRONMENT env, string platform, string fileID) {
            try {
                // NONE has no endpoint, so it is rejected before building the uri.
                if(env == ENVIRONMENT.NONE) {
                    Debug.LogError(string.Format("Fail to set material bundle for env {0}", env));
                    return null;
                }

                string uri = AssetPipelineConfig.PRODUCT_MATERIAL_UPLOAD_URI(env, platform, fileID);
                Debug.LogFormat("ProductRequest.SetMaterialAssetBundle: url=" + uri);


                // The PATCH is issued with the URI alone, since this overload takes no content
                // type or content.
                HttpWebResponse response = PATCH(uri);
                // parse reponse
                string responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();

                Debug.Log("Materials Update Result:" + responseString);

                var materialResponse = JsonConvert.DeserializeObject<ProductMaterialBundleResponse>(responseString, RequestQueries.jsonSerializerSettings);

                // Returns the asset bundle array from payload.product; a missing payload throws
                // and ends as null.
                return materialResponse.payload.product.assetBundle;
            }
            catch (Exception e) {
                Debug.LogFormat("Caught exception in SearchProducts");
                Debug.LogException(e);
            }
            return null;
        }


    }

}
