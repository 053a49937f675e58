/*
 * Wraps the spec endpoints of a remote API for a Unity client. Each request method sets its
 * headers through the inherited SetRequestHeader, builds an endpoint from ApiConfig, sends it with
 * the base class's GET, POST, PATCH or DELETE, and parses the JSON reply with JsonUtility or
 * Newtonsoft. A spec fetched through GetSpecAsync passes through ValidateSpecResponse, which takes
 * the first spec and logs its drawings and products. KeepProductData then indexes that spec's
 * products into a per-instance dictionary, which GetProductResultFromSpec reads. Two loaders read
 * cached spec JSON files from disk instead of the server.
 */
using UnityEngine;
using System.Threading.Tasks;
using TaltaTia.Remote.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.IO;

namespace DORRATEC.NetworkService
{
    public class SpecService : WebService
    {
        #region Product memos

        /// <summary>
        /// Product id string to product, for the spec most recently loaded through GetSpecAsync; it
        /// is rebuilt by KeepProductData and read by GetProductResultFromSpec.
        /// </summary>
        private Dictionary<string, ProductResult> specProducts = new Dictionary<string, ProductResult>();

        #endregion

        /// <summary>
        /// Renames a spec with a PATCH and returns the raw response text. isMaster picks the
        /// masters endpoint instead of the regular spec endpoint, and the id fills that endpoint's
        /// format placeholder in both cases.
        /// </summary>
        public async Task<string> RenameSpecAsync(string token, string id, string newName, bool isMaster )
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // JsonConvert.ToString emits a quoted, escaped JSON string, so a name such as a"b
            // becomes {"name":"a\"b"}. A null name is sent as {"name":""}.
            string body = "{" + $"\"name\":{JsonConvert.ToString(newName ?? string.Empty)}" + "}";
            string api = string.Format(ApiConfig.API_SPEC, id);
            if (isMaster)
            {
                api = string.Format(ApiConfig.API_MASTERS_GET_SPEC, id);
            }

            return await PATCH(api, body);
        }

        /// <summary>
        /// Deletes a Spec with the given id.
        /// </summary>
        public async Task<string> DeleteSpecAsync(string token, string id)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            // The id is inserted through the API_SPEC format string, the same endpoint that
            // GetSpecAsync and RenameSpecAsync use for regular specs.
            string api = string.Format(ApiConfig.API_SPEC, id);

            return await DELETE(api);
        }

        /// <summary>
        /// Deletes a master Spec with the given id.
        /// </summary>
        public async Task<string> DeleteMastersSpecAsync(string token, string id)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            // Unlike the other endpoints, this masters path is built by appending "/" and the id
            // to API_MASTERS_SPEC rather than by string.Format.
            string api = ApiConfig.API_MASTERS_SPEC + "/" + id;

            return await DELETE(api);
        }

        /// <summary>
        /// Creates a brand new Spec with the given name. The name is not checked to be unique.
        /// </summary>
        /// <param name="name">Name of new spec</param>
        /// <returns>The newly created <see cref="SpecResult"/></returns>
        public async Task<SpecResult> CreateNewSpecAsync(string token, string name)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The request body is built the same way as in RenameSpecAsync, with the name escaped
            // as a JSON string literal.
            string body = "{" + $"\"name\":{JsonConvert.ToString(name ?? string.Empty)}" + "}";
            string response = await POST(ApiConfig.API_CREATE_SPEC, body);
            // JsonUtility parses the reply here, while GetSpecAsync uses Newtonsoft with shared
            // settings for the same SpecGetResponse type.
            SpecGetResponse json = JsonUtility.FromJson<SpecGetResponse>(response);

           // The analytics event is recorded once the reply has been parsed, before the new spec
           // is read out of it.
           AnalyticsManager.instance.recordEvent("New Spec Created");

            // The first element of payload.spec.spec is read directly, without the null and empty
            // checks that ValidateSpecResponse applies in GetSpecAsync.
            return json.payload.spec.spec[0];
        }

        /// <summary>
        /// Queries the specs whose name contains the given search term.
        /// </summary>
        public async Task<SpecSearchContainer> GetSpecsByNameAsync(string token, long officeId, int limit, int offset, string name)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The four search methods differ only in the query RequestQueries builds. All of them
            // POST it to API_SEARCH_SPECS, and limit and offset page through the results.
            string query = RequestQueries.SearchSpecsByName(limit, offset, name);
            string response = await POST(ApiConfig.API_SEARCH_SPECS, query);  

            // Only the inner spec container is returned, so the caller receives the page of
            // results without the payload wrapper.
            SpecSearchResponse json = JsonUtility.FromJson<SpecSearchResponse>(response);
            return json.payload.spec;
        }

        /// <summary>
        /// Queries the specs associated with the given project id.
        /// </summary>
        public async Task<SpecSearchContainer> GetSpecsByProjectAsync(string token, string projectId, int limit, int offset)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The project id, rather than a name term, narrows the search here.
            string query = RequestQueries.AllSpecsByProjectId(projectId, limit, offset);
            string response = await POST(ApiConfig.API_SEARCH_SPECS, query);

            SpecSearchResponse json = JsonUtility.FromJson<SpecSearchResponse>(response);
            return json.payload.spec;
        }

        /// <summary>
        /// Queries the specs associated with the given project id and whose name contains the given search term.
        /// </summary>
        public async Task<SpecSearchContainer> GetSpecsByProjectAndNameAsync(string token, string projectId, int limit, int offset, string name)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The query combines the project filter with the name term, so both must match.
            string query = RequestQueries.SearchSpecsByProjectAndName(projectId, limit, offset, name);
            string response = await POST(ApiConfig.API_SEARCH_SPECS, query);
          

            SpecSearchResponse json = JsonUtility.FromJson<SpecSearchResponse>(response);
            return json.payload.spec;
        }

        /// <summary>
        /// Queries all of the specs.
        /// </summary>
        public async Task<SpecSearchContainer> GetAllSpecsAsync(string token, long officeId, int limit, int offset)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            // Add AppId
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The query carries only paging values, with no name or project filter.
            string query = RequestQueries.AllSpecs(limit, offset);
            string response = await POST(ApiConfig.API_SEARCH_SPECS, query);

            SpecSearchResponse json = JsonUtility.FromJson<SpecSearchResponse>(response);
            return json.payload.spec;
        }

        /// <summary>
        /// Gets a spec based on the id. Pass true if this is from a masters request
        /// </summary>
        public async Task<SpecResult> GetSpecAsync(string authToken, string specId, bool masters)
        {
            // masters selects between two format strings, and the spec id fills the placeholder in
            // either one.
            string api;
            if (masters)
            {
                api = string.Format(ApiConfig.API_MASTERS_GET_SPEC, specId);
            }
            else
            {
                api = string.Format(ApiConfig.API_SPEC, specId);
            }

            // No content type header is set, because this GET sends no body.
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            // Add AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);

            string response = await GET(api);
            // A null response is replaced by an empty string before deserializing. The shared
            // serializer settings from RequestQueries govern how the reply is read.
            SpecGetResponse SpecResponse = JsonConvert.DeserializeObject<SpecGetResponse>(response ?? "", RequestQueries.jsonSerializerSettings);
            // ValidateSpecResponse returns null for any missing level of the reply, so the product
            // cache is refreshed only for a usable spec. After a null result, the previous spec's
            // products stay cached.
            SpecResult specResult = ValidateSpecResponse(SpecResponse);

            if ( specResult != null )
            {
                KeepProductData(specResult);
            }  
            return specResult;
        }

        public async Task<SpecDORRATECConfigResponse> GetSpecDORRATECConfigAsync(string authToken, string specId)
        {
            // This is the same endpoint that SaveSpecConfigRemotelyAsync PATCHes, so reads and
            // writes of the config share one address.
            string api = string.Format(ApiConfig.API_SPEC_DORRATEC_CONFIG, specId);
            // Set Header AuthToken to Header
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            string response = await GET(api);
            SpecDORRATECConfigGetResponse DORRATECConfigResponse = JsonUtility.FromJson<SpecDORRATECConfigGetResponse>(response);
            // The null-conditional chain returns null instead of throwing when the reply, its
            // payload or its spec is missing.
            return DORRATECConfigResponse?.payload?.spec?.dorratecConfig;
        }

        /// <summary>
        /// Walks the reply level by level, logging a warning and returning null at the first
        /// missing or empty level. Otherwise it returns the first spec in the array. Drawings are
        /// only inspected and logged, and problems in them never turn the result into null.
        /// </summary>
        protected SpecResult ValidateSpecResponse(SpecGetResponse specResponse)
        {
            if (specResponse == null)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Spec response is null!</color>");
                return null;
            }
            if (specResponse.payload == null)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Spec response has null payload!</color>");
                return null;
            }
            if (specResponse.payload.spec == null)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Payload has null spec!</color>");
                return null;
            }
            if (specResponse.payload.spec.spec == null)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Spec response has null array of SpecResult!</color>");
                return null;
            }
            if (specResponse.payload.spec.spec.Length == 0)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Spec response has no SpecResult!</color>");
                return null;
            }
            // Only the first spec is used, even when the array holds several.
            SpecResult specResult = specResponse.payload.spec.spec[0];
            Debug.Log("<color=red> " + specResult.id + "</color>");
           
            // A spec with a null drawings array is still returned as valid, just without the
            // per-drawing logging.
            if (specResult.drawings == null)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Drawings array of spec is null!</color>");
                return specResult;
            }
            if (specResult.drawings.Length == 0)
            {
                Debug.LogWarning("<color=#ffd0d0ff>Spec doesn't contain any drawings!</color>");
            }
            // emptyDrawings counts drawings whose products are null or empty.
            int totalDrawings = specResult.drawings.Length;
            int emptyDrawings = 0;
            for (int i = 0; i < totalDrawings; i++)
            {
                SpecResult.SpecDrawing drawing = specResult.drawings[i];
                if (string.IsNullOrEmpty(drawing.id))
                {
                    if (string.IsNullOrEmpty(drawing.name))
                    {
                        Debug.LogWarning("<color=#ffd0d0ff>Drawing has neither an id nor a name!</color>");
                    }
                    else
                    {
                        Debug.LogWarningFormat("<color=#ffd0d0ff>Drawing {0} has no id!</color>", drawing.name);
                    }
                }
                if (drawing.products == null)
                {
                    Debug.LogWarningFormat("<color=#ffd0d0ff>Products of drawing {0} is null!</color>", drawing.id);
                    emptyDrawings++;
                }
                else if (drawing.products.Length == 0)
                {
                    Debug.LogWarningFormat("<color=#ffd0d0ff>Drawing {0} has no products!</color>", drawing.id);
                    emptyDrawings++;
                }
                
                // This can only hold on the last iteration, and only if every drawing was empty.
                // For example, with 3 drawings that all have null products, emptyDrawings reaches
                // 3 at i = 2 and the method returns early. It returns the same spec it would
                // return otherwise, only with that drawing's name log skipped.
                if(emptyDrawings == totalDrawings)
                {
                    Debug.LogWarning("<color=#ffd0d0ff>All drawings of spec are empty!</color>");
                    return specResult;
                }

                Debug.Log("Drawing " + drawing.name);
                // A drawing with null products is still counted and logged above; this check only
                // skips the product loop, which would otherwise dereference null.
                if (drawing.products == null)
                {
                    continue;
                }
                for (int j = 0; j < drawing.products.Length; j++)
                {
                    ProductResult product = drawing.products[j];
                    if (product.file == null)
                    {
                        Debug.Log(" - Product " + product.id + " doesn't have an asset bundle");
                    }
                    else
                    {
                        // The null-conditional access logs an empty asset bundle path when the
                        // unity or windows entry is missing.
                        Debug.Log(" - Product " + product.id + " : " + product.file.unity?.windows?.assetBundle);
                    }                   
                }
            }
            return specResult;
        }

        public async Task<SpecDORRATECConfigResponse> SaveSpecConfigRemotelyAsync(string authToken, SpecSceneModel specSceneModel)
        {
            // The spec id comes from the scene model itself, so the config is saved to the spec
            // that model was built for.
            string specId = specSceneModel.specId;
            string api = string.Format(ApiConfig.API_SPEC_DORRATEC_CONFIG, specId);
            // The second argument of JsonUtility.ToJson asks for indented output, which makes the
            // logged body readable.
            string body = JsonUtility.ToJson(new SpecDORRATECConfig(specSceneModel), true);

            Debug.Log(body);
            // These headers are set on each call before the PATCH; the content type is needed here
            // because a JSON body is sent.
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, authToken);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            string response = await PATCH(api, body);
            SpecDORRATECConfigGetResponse DORRATECConfigResponse = JsonUtility.FromJson<SpecDORRATECConfigGetResponse>(response);
            // The response itself is not null-checked here, unlike in GetSpecDORRATECConfigAsync; only
            // payload and spec are.
            return DORRATECConfigResponse.payload?.spec?.dorratecConfig;
        }

        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            var currentError = errorArgs.ErrorContext.Error.Message;
            errorArgs.ErrorContext.Handled = true;
        }

        /// <summary>
        /// Clears the cache first, so it only ever holds the given spec's products. It then adds
        /// every product of every drawing, keyed by the product id's string form. When the same id
        /// appears in several drawings, the first occurrence is kept and later ones are skipped.
        /// </summary>
        public void KeepProductData(SpecResult specResult)
        {
            specProducts.Clear();
            // Drawings and products can be null, as ValidateSpecResponse allows; both cases are
            // skipped rather than dereferenced.
            if (specResult.drawings == null)
            {
                return;
            }
            foreach (var drawing in specResult.drawings)
            {
                if (drawing.products == null)
                {
                    continue;
                }
                foreach (var product in drawing.products)
                {
                    if ( !specProducts.ContainsKey(product.id.ToString()))
                    {
                        specProducts.Add(product.id.ToString(), product);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id or when no spec has been cached yet. Lookups must use the
        /// same string form that KeepProductData produced from product.id.
        /// </summary>
        public ProductResult GetProductResultFromSpec(string productId)
        {
            if(specProducts.ContainsKey(productId))
            {
                return specProducts[productId];
            }

            return null;
        }

        public async Task<SpecResult> GetSpecLocalAsync(string specId)
        {
            string url = Path.Combine("file:///", AssetPathCommon.GetSpecCachePath(), specId + ".json");
            UnityWebRequest www = UnityWebRequest.Get(url);
            Debug.Log("Loading local spec from url: " + url);

            await www.SendWebRequest();
            // On a failed request, or when there is no download handler, the raw text stays empty
            // and that empty string is what gets deserialized.
            string specResultRaw = string.Empty;

            if ( NetworkUtils.IsNetworkError(www))
            {
                Debug.LogError(string.Format("GetSpecLocal : {0}, url: {1} request failed, responseCode: {2} error: {3}", specId, url, www.responseCode, www.error));
            }
            else
            {
                if ( www.downloadHandler != null )
                {
                    specResultRaw = www.downloadHandler.text;
                    Debug.Log("Loaded spec: " + specResultRaw);
                }
            }
            // Unlike GetSpecAsync, a local load neither runs ValidateSpecResponse nor refreshes
            // the product cache.
            SpecResult specResult = JsonConvert.DeserializeObject<SpecResult>(specResultRaw);

            if (www != null)
                www.Dispose();

            return specResult;
        }

        public async Task<SpecResult> GetMastersSpecLocalAsync(string specId)
        {
            // This mirrors GetSpecLocalAsync, but reads from the masters cache folder.
            string url = Path.Combine("file:///", AssetPathCommon.GetMastersSpecCachePath(), specId + ".json");
            UnityWebRequest www = UnityWebRequest.Get(url);
            Debug.Log("Loading local masters spec from url: " + url);

            await www.SendWebRequest();
            string specResultRaw = string.Empty;

            if (NetworkUtils.IsNetworkError(www))
            {
                Debug.LogError(string.Format("GetMastersSpecLocal : {0}, url: {1} request failed, responseCode: {2} error: {3}", specId, url, www.responseCode, www.error));
            }
            else
            {
                if (www.downloadHandler != null)
                {
                    specResultRaw = www.downloadHandler.text;
                    Debug.Log("Loaded Masters spec: " + specResultRaw);
                }
            }
            // As with the regular local load, the result skips validation and leaves the product
            // cache unchanged.
            SpecResult specResult = JsonConvert.DeserializeObject<SpecResult>(specResultRaw);

            if (www != null)
                www.Dispose();

            return specResult;
        }
    }
}
