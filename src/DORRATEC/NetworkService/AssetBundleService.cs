/*
 * Fetches Unity asset bundles for product prefabs, and one shared material bundle, from the remote
 * file API. The batch methods walk the products, group them by bundle file id so each bundle is
 * requested once, await all downloads, and then link the remaining products to the asset already
 * cached for that file id. Each single download first asks AssetCache whether the file id is
 * already held; otherwise it requests the versioned bundle with token and app-id headers, loads a
 * prefab, swaps in cached materials and stores the prefab in the cache. Materials are only
 * replaced if LoadRemoteMaterials has already filled the material cache, so it must run before
 * prefab downloads for replacements to happen.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    public class AssetBundleService : WebService
    {
        /// <summary>
        /// Memory cache for prefabs (keyed by product id and file id) and for materials (keyed by
        /// name); assigned in Awake and used by every download path.
        /// </summary>
        public AssetCache assetCache;

        /// <summary>
        /// Static, so it is shared by all instances. A drawing is added once per product that lacks
        /// bundle data, so the same drawing can appear several times; nothing here clears it.
        /// </summary>
        public static List<SpecResult.SpecDrawing> drawingsMissingAssetBundles = new List<SpecResult.SpecDrawing>();
        /// <summary>
        /// File ids already scheduled in the current batch call; each batch method clears it before
        /// use.
        /// </summary>
        private List<string> fileIdsToDownload = new List<string>();

        private const string assetBundlePrefix = "assets/vsbassetpipeline/stagingprefabs/";

        private const bool loadMaterialsEveryTimeLoginIsInitialized = false;

        private void Awake()
        {
            // Reuses an AssetCache already on this GameObject or adds one; every download method
            // dereferences assetCache, so this must run first.
            assetCache = gameObject._GetOrAddComponent<AssetCache>();
        }

        // Downloads all prefab products with remote assets in the spec to cache
        public async Task DownloadProductsAssetsAsync(string accessToken, SpecResult spec)
        {
            // Without this clear, ids from an earlier batch would mark their products as
            // duplicates, and those products would only be linked, not downloaded.
            fileIdsToDownload.Clear();
            var downloadProductTasks = new List<Task>();
            List<ProductResult> productsWithDuplicateAssets = new List<ProductResult>();

            foreach (var specDrawing in spec.drawings)
            {
                foreach (var product in specDrawing.products)
                {
                    // A product without a file, Unity data or any bundle id is skipped, and its
                    // drawing is recorded as missing bundles.
                    if (product.file == null || product.file.unity == null || !UnityFileHasAssetBundleInformation(product.file.unity))
                    {
                        Debug.LogWarning($"Product assetbundle information for product {product.categoryName}_[{product.name}]_{product.id}  is missing");
                        drawingsMissingAssetBundles.Add(specDrawing);
                        continue;
                    }

                    var fileId = GetAssetBundleFileId(product.file.unity);
                    // The first product with a given file id starts the download; later products
                    // with that id wait. Example: products A and B share file F, so only A
                    // requests F, and B is linked to F after all downloads finish.
                    if (fileIdsToDownload.Contains(fileId) == false)
                    {
                        fileIdsToDownload.Add(fileId);
                        var downloadTask = DownloadProductAssetAsync(accessToken,
                            product.productNumber,
                            product.id.ToString(),
                            product.series.ToString(),
                            fileId,
                            GetAssetBundleVersion(product.file.unity));
                        downloadProductTasks.Add(downloadTask);
                    }
                    else
                    {
                        productsWithDuplicateAssets.Add(product);
                    }
                }
            }

            // Linking must wait until every download is done, because a duplicate can only link to
            // an asset that its first product has put in the cache.
            await Task.WhenAll(downloadProductTasks.ToArray());

            for (int i = 0; i < productsWithDuplicateAssets.Count; i++)
            {
                string productId = productsWithDuplicateAssets[i].id.ToString();
                string fileId = GetAssetBundleFileId(productsWithDuplicateAssets[i].file.unity);
                // If the first download for this file id failed, nothing is cached, so the link
                // fails and a warning is logged.
                if (assetCache.AddProductPrefabLinkToExistingAsset(productId, fileId) == true)
                    Debug.Log("<color=#0077AD>Successfully linked product <color=#22d873>" + productId + "</color> to <color=#22d873>" + fileId + "</color></color>");
                else
                    Debug.LogWarning("<color=orange>Failed to find <color=#c10000>" + fileId + "</color></color>");
            }
        }

        /// <summary>
        /// Same grouping and linking as DownloadProductsAssetsAsync, but over a flat array with no
        /// drawings or series ids. Each bundle is expected to hold an asset named after its product
        /// id.
        /// </summary>
        public async Task DownloadRemoteProductsAssetsAsync(string accessToken, ProductResult[] ProductRequestList)
        {
            fileIdsToDownload.Clear();
            var downloadProductTasks = new List<Task>();
            List<ProductResult> productsWithDuplicateAssets = new List<ProductResult>();

            for (int i = 0; i < ProductRequestList.Length; i++)
            {
                var product = ProductRequestList[i];
                if (product.file == null || product.file.unity == null || !UnityFileHasAssetBundleInformation(product.file.unity))
                {
                    Debug.LogWarning($"Product assetbundle information for product {product.categoryName}_[{product.name}]_{product.id}  is missing");
                    // Unlike the spec path, skipped products are only logged here, not recorded in
                    // drawingsMissingAssetBundles.
                    continue;
                }
                else
                {
                    var fileId = GetAssetBundleFileId(product.file.unity);
                    if (fileIdsToDownload.Contains(fileId) == false)
                    {
                        fileIdsToDownload.Add(fileId);
                        var downloadTask = DownloadRemoteProductAssetAsync(accessToken,
                            product.productNumber,
                            product.id.ToString(),
                            fileId,
                            GetAssetBundleVersion(product.file.unity));
                        downloadProductTasks.Add(downloadTask);
                    }
                    else
                    {
                        productsWithDuplicateAssets.Add(product);
                    }
                }
            }
            await Task.WhenAll(downloadProductTasks.ToArray());

            for (int i = 0; i < productsWithDuplicateAssets.Count; i++)
            {
                string productId = productsWithDuplicateAssets[i].id.ToString();
                string fileId = GetAssetBundleFileId(productsWithDuplicateAssets[i].file.unity);
                // Only failed links are logged; successful links are silent here.
                if (assetCache.AddProductPrefabLinkToExistingAsset(productId, fileId) == false)
                    Debug.LogWarning("<color=orange>Failed to find <color=#c10000>" + fileId + "</color></color>");
            }
        }

        /// <summary>
        /// Uses the same precedence as GetAssetBundleFileId: the windows entry first, then the
        /// top-level assetBundle. A product that passes this check therefore always gets a
        /// non-empty file id.
        /// </summary>
        private bool UnityFileHasAssetBundleInformation(ProductResult.ProductResultFileUnity unityFile)
        {
            if (unityFile.windows != null && !string.IsNullOrEmpty(unityFile.windows.assetBundle))
            {
                return true;
            }

            return !string.IsNullOrEmpty(unityFile.assetBundle);
        }

        private string GetAssetBundleFileId(ProductResult.ProductResultFileUnity unityFile)
        {
            if (unityFile.windows != null && !string.IsNullOrEmpty(unityFile.windows.assetBundle))
            {
                return unityFile.windows.assetBundle;
            }

            return unityFile.assetBundle;
        }

        /// <summary>
        /// Only the windows entry carries a version. Otherwise an empty string is returned and
        /// passed on to Hash128.Parse.
        /// </summary>
        private string GetAssetBundleVersion(ProductResult.ProductResultFileUnity unityFile)
        {
            if (unityFile.windows != null && !string.IsNullOrEmpty(unityFile.windows.assetBundleVersion))
            {
                return unityFile.windows.assetBundleVersion;
            }

            return string.Empty;
        }

        /// <param name="version">Is a string representation of a Hash128</param>
        public async Task<GameObject> DownloadProductAssetAsync(string accessToken, string productNumber, string productId, string seriesId, string fileId, string version)
        {
            GameObject prefab = null;
            // If the cache reports a link to an existing asset for this file id, the prefab comes
            // from memory and no request is sent.
            if (assetCache.AddProductPrefabLinkToExistingAsset(productId, fileId))
            {
                return assetCache.GetAssetPrefabFromMemoryCache(productId);

            }

            string path = string.Format(ApiConfig.API_FILE, fileId);
            Hash128 hashVersion = Hash128.Parse(version);
            // Checked before sending the request, so the logs can tell a load from Unity's bundle
            // cache apart from a fresh download.
            var wasPreviouslyCached = Caching.IsVersionCached(path, hashVersion);

            Debug.Log($"Retrieving <color=yellow>{productNumber}</color> from <color=#55CCFF>{path}</color> version: <color=#BF85FF>{version}</color> => <color=#FF85BF>{hashVersion}</color>");
            // Passing a Hash128 makes Unity store the bundle in, or load it from, its disk cache
            // under that version; a CRC of 0 disables the CRC check.
            var request = UnityWebRequestAssetBundle.GetAssetBundle(path, hashVersion, 0);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await request.SendWebRequest();

            AssetBundle bundle = null;
            // On a network error, bundle stays null, so the code falls through to the null-bundle
            // warning as well.
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Failed {(wasPreviouslyCached ? "loading" : "downloading")} assetbundle for productId: {productId}, fileId: {fileId}, version: {version} url: {path} failed, responseCode: {request.responseCode}, error: {request.error}");
            }
            else
            {
                bundle = DownloadHandlerAssetBundle.GetContent(request);
            }

            if (bundle != null)
            {
                // Removes cached versions other than hashVersion, so only the version just used
                // stays on disk.
                Caching.ClearOtherCachedVersions(fileId, hashVersion);
                Debug.Log($"{(wasPreviouslyCached ? "Loaded from cache" : "Downloaded remote")} assetbundle for productId {productId} seriesId {seriesId} fileId: {fileId} version: {version} from url: {path}");

                // Only the first name that GetAllAssetNames returns is loaded, so a bundle is
                // expected to hold a single prefab.
                List<string> bundleAssets = new List<string>(bundle.GetAllAssetNames());
                if (bundleAssets.Count > 0)
                {
                    prefab = (GameObject)await bundle.LoadAssetAsync(bundleAssets[0]);
                    // Reads AssetMetadata only to log whether smart assets and a category are
                    // present.
                    var metadata = prefab.GetComponent<AssetMetadata>();
                    Debug.Log($"<color=magenta>Asset status: SmartAsset:<color=#1133EE>{metadata.smartAssets != null}</color> Category:<color=#1133EE>{metadata.productCategory != null}</color></color>");

                }

                if (prefab != null)
                {
                    // Renderer materials are replaced in place from the material cache; the same
                    // object is returned.
                    prefab = ApplyMaterialsToPrefab(prefab);

                    if(prefab == null)
                        Debug.LogError("ERROR! Something went wrong applying materials to the prefab");

                    Debug.Log("adding to cache: productId " + productId + " fileId: " + fileId + " version: " + version + " from url: " + path);
                    // Cached under both product id and file id, so later products with this file
                    // id can link to it without downloading.
                    assetCache.AddAssetPrefabToMemoryCache(productId, fileId, prefab);
                }
                else
                {
                    Debug.LogWarning("No asset found!");
                }
                // Unload(false) frees the bundle but keeps objects already loaded from it, so the
                // cached prefab stays valid.
                bundle.Unload(false);
            }
            else
            {
                Debug.LogWarning($"Assetbundle downloaded was null (url: {path} productNumber: {productNumber} productId: {productId} fileId: {fileId} version: {version}");
            }
            request?.Dispose();

            // Null when the request failed, the bundle was empty or no asset loaded.
            return prefab;
        }

        /// <summary>
        /// Same flow as DownloadProductAssetAsync, but the asset is picked by product id, not by
        /// position, and no metadata is read.
        /// </summary>
        public async Task<GameObject> DownloadRemoteProductAssetAsync(string accessToken, string productNumber, string productId, string fileId, string version)
        {
            GameObject prefab = null;

            if (assetCache.AddProductPrefabLinkToExistingAsset(productId, fileId))
            {
                return assetCache.GetAssetPrefabFromMemoryCache(productId);

            }

            string path = string.Format(ApiConfig.API_FILE, fileId);
            Hash128 hashVersion = Hash128.Parse(version);
            var wasPreviouslyCached = Caching.IsVersionCached(path, hashVersion);

            var request = UnityWebRequestAssetBundle.GetAssetBundle(path, hashVersion, 0);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await request.SendWebRequest();

            AssetBundle bundle = null;
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Failed {(wasPreviouslyCached ? "loading" : "downloading")} assetbundle for productId: {productId}, fileId: {fileId}, version: {version} url: {path} failed, responseCode: {request.responseCode}, error: {request.error}");
            }
            else
            {
                bundle = DownloadHandlerAssetBundle.GetContent(request);
            }

            if (bundle != null)
            {
                Caching.ClearOtherCachedVersions(fileId, hashVersion);
                Debug.Log($"{(wasPreviouslyCached ? "Loaded from cache" : "Downloaded remote")} assetbundle for productId {productId} fileId: {fileId} version: {version} from url: {path}");
                // For example, productId "42" loads "42.prefab"; if the bundle has no asset by
                // that name, nothing is cached and null is returned.
                prefab = (GameObject)await bundle.LoadAssetAsync(productId + ".prefab");

                if (prefab != null)
                {
                    prefab = ApplyMaterialsToPrefab(prefab);
                    assetCache.AddAssetPrefabToMemoryCache(productId, fileId, prefab);
                }
                bundle.Unload(false);
            }
            else
            {
                Debug.LogWarning($"Assetbundle downloaded was null (url: {path} productNumber: {productNumber} productId: {productId} fileId: {fileId} version: {version}");
            }
            request?.Dispose();

            return prefab;
        }

        //Local assetbundle FILES
        public async Task<GameObject> LoadProductAssetBundleLocalAsync(string productId, string fileId)
        {
            GameObject prefab = null;

            string path = System.IO.Path.Combine("file:///", AssetPathCommon.GetLocalBundlesPath(), AssetPathCommon.CURRENT_PLATFORM_FOLDER, fileId);
            var request = UnityWebRequestAssetBundle.GetAssetBundle(path);
            Debug.Log("Loading local assetbundle from url: " + path);
            await request.SendWebRequest();

            AssetBundle bundle = null;
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Loading local assetbundle for productId: {productId}, fileId: {fileId} url: {path} failed, responseCode: {request.responseCode}, error: {request.error}");
            }
            else
            {
                bundle = DownloadHandlerAssetBundle.GetContent(request);
            }

            if (bundle != null)
            {
                Debug.Log($"Loaded assetbundle for productId {productId} fileId: {fileId} from url: {path}");
                // A product id of "0" switches the asset name to the file id; for example, fileId
                // "chair" loads "chair.prefab". The prefab is returned without material
                // replacement or caching.
                string name = productId == "0" ? fileId : productId;
                prefab = (GameObject)await bundle.LoadAssetAsync(name + ".prefab");
                bundle.Unload(false);
            }
            else
            {
                Debug.Log($"Assetbundle loaded was null");
            }
            request?.Dispose();

            return prefab;
        }

        //Materials are now asset bundles
        public async Task LoadRemoteMaterials(string[] matName, string token)
        {
            // Any cached material stops the load, so materials are fetched at most once per
            // session, as the log message says.
            if (assetCache.materialMemoryCache.Count > 0)
            {
                Debug.Log("<color=#bcc000>Material cache has already populated</color>\nRestart the application to see updates");
                return;
            }

            Material mat = null;
            // The bundle's file id is first looked up from the materials endpoint; a null or empty
            // result ends the method without a request.
            string fileIdToLoad = await GetRemoteMaterialFileId(ApiConfig.API_MATERIALS_UNITY, token);
            if (string.IsNullOrEmpty(fileIdToLoad))
            {
                Debug.LogWarning("<color=orange>Something went wrong retrieving updated materials!</color>");
                return;
            }

            string uri = string.Format(ApiConfig.API_FILE, fileIdToLoad);

            // No version hash is given, so this bundle is fetched each time the method gets past
            // the cache check, not kept in Unity's disk cache.
            var request = UnityWebRequestAssetBundle.GetAssetBundle(uri);
            request.SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            request.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            Debug.Log("Loading local assetbundle from url: " + uri);
            await request.SendWebRequest();

            AssetBundle bundle = null;
            if (NetworkUtils.IsNetworkError(request))
            {
                Debug.LogError($"Loading local assetbundle at {uri} failed, responseCode: {request.responseCode}, error: {request.error}");
            }
            else
            {
                bundle = DownloadHandlerAssetBundle.GetContent(request);
            }

            if (bundle != null)
            {
                // Each name already in the memory cache is skipped; the rest are loaded from the
                // bundle under that exact name and cached.
                for (int i = 0; i < matName.Length; i++)
                {
                    mat = assetCache.GetAssetMaterialFromMemoryCache(matName[i]);
                    if (mat == null)
                    {
                        mat = (Material)await bundle.LoadAssetAsync(matName[i]);
                        assetCache.AddAssetMaterialToMemoryCache(matName[i], mat);
                    }
                }

                // Unload(false) keeps the loaded materials alive after the bundle is released.
                bundle.Unload(false);
                Debug.Log("<color=#22d873>Completed update of memory cache</color>");
            }
            else
            {
                Debug.Log($"Assetbundle loaded was null");
            }

            request?.Dispose();
        }

        private async Task<string> GetRemoteMaterialFileId(string uri, string token)
        {
            // Headers are set on the shared WebService request state before GET, so they apply to
            // this call.
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            var response = await GET(uri);
            // An empty response gives null, which LoadRemoteMaterials treats as failure.
            if (string.IsNullOrEmpty(response)) return null;

            var payload = JsonConvert.DeserializeObject<ProductMaterialBundleResponse>(response, RequestQueries.jsonSerializerSettings);
            Debug.Log("Found asset bundle info from <color=#22d873>" + uri + "</color>\nResponse: " + response);

            string stringToReturn = "";
            // If several entries have the platform "windows", the last one wins. If none does, ""
            // is returned, which the caller also treats as failure.
            for (int i = 0; i < payload.payload.product.assetBundle.Length; i++)
            {
                if (payload.payload.product.assetBundle[i].platform == "windows")
                {
                    stringToReturn = payload.payload.product.assetBundle[i].fileId;
                }
            }

            return stringToReturn;
        }

        /// <summary>
        /// Works on the object passed in and returns it; go is only an alias.
        /// </summary>
        public GameObject ApplyMaterialsToPrefab(GameObject prefab)
        {
            GameObject go = prefab;

            var renderers = go.GetComponentsInChildren<Renderer>();
            for (int j = 0; j < renderers.Length; j++)
            {
                // Materials named "Generic" are left as they are.
                if (renderers[j].sharedMaterial.name == "Generic")
                    continue;

                // Only each renderer's first material, sharedMaterial, is looked up, and it is
                // matched by name against the material cache keys.
                var impMat = assetCache.GetAssetMaterialFromMemoryCache(renderers[j].sharedMaterial.name);
                if (impMat != null)
                {
                    // Assigning through the material property sets this renderer's material to the
                    // cached one.
                    renderers[j].material = impMat;
                    Debug.Log("Set " + renderers[j].gameObject.name + "'s material " + impMat.name);
                }
                else
                {
                    // Materials not in the cache keep the material that came from the bundle.
                    Debug.Log(renderers[j].gameObject.name + "'s material " + renderers[j].sharedMaterial.name + " isn't cached");
                }
            }

            return go;
        }
    }
}
