/*
 * Forwards game requests to the remote API through one scene-wide access point. Each public method
 * gets an access token, passes it with its arguments to one of twelve service components on the
 * same GameObject, and returns that service's result. Awake registers the singleton and fetches
 * those service components, so it must run before any request method is used. Most calls get their
 * token from GetAccessTokenAsync, which can switch to the app token for guests. Some spec, image
 * and asset-bundle paths read the auth service's stored token directly instead. Spec and
 * asset-bundle lookups can be served locally first, with the network as the fallback when the
 * local result is null.
 */
using System.Threading.Tasks;
using UnityEngine;
using System;
using TaltaTia.Remote.Types;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Linq;
using System.Threading;
using static UILoginManager;

namespace DORRATEC.NetworkService
{
	/// <summary>
	/// This class takes care of all the remote data service requests in the application and stores the data responses for reuse and avoiding unnessary requests
	/// 
	/// The intended use is to take advantage of the fact that this class is a singleton and hold the results of a service call to be able to be reused it avoid nunnecessary requests and thus latency
	/// </summary>
	public class RemoteDataService : MonoBehaviour
	{
		/// <summary>
		/// Public, so Unity serializes it and it can be set in the Inspector. When true,
		/// GetSpecAsync and GetMastersSpecAsync ask the spec service for a local copy before making
		/// a network request.
		/// </summary>
		public bool useSpecCache = false;
		/// <summary>
		/// When true, DownloadProductAssetAsync tries a local asset bundle first and only downloads
		/// when that load returns null.
		/// </summary>
		public bool useLocalAssets = false;

		/// <summary>
		/// The service references below are assigned in Awake and stay null until then, so a
		/// request made before Awake fails on a null reference.
		/// </summary>
		AccountService accountService;
		AuthService authService;
		DrawingService drawingService;
		ImageService imageService;
		ProductService productService;
		PimService pimService;
		SpecService specService;
		AssetBundleService assetBundleService;
		ListService listService;
		FileService fileService;
		PrintService printService;
		ProjectService projectService;

		/// <summary>
		/// Raised and lowered only by SaveSpecConfigRemotelyAsync and GetSpecDORRATECConfigAsync.
		/// It is public so other code can see whether a spec-config request is still running.
		/// </summary>
		public bool isSpecRequestInProgress = false;

		/// <summary>
		/// Backing field for Instance. Awake overwrites it, so if several RemoteDataService objects
		/// wake, the last one to run Awake is the one returned.
		/// </summary>
		private static RemoteDataService instance = null;
		/// <summary>
		/// Instance is found lazily when it is read before any Awake has run. It stays null if the
		/// scene has no RemoteDataService, because FindObjectOfType returns null in that case.
		/// </summary>
		public static RemoteDataService Instance
		{
			get
			{
				if(instance == null)
				{
					instance = FindObjectOfType<RemoteDataService>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Asset-bundle cache created or looked up by InitAssebundleCacheAsync and made Unity's
		/// current cache for writing.
		/// </summary>
		private Cache cache;

		/// <summary>
		/// Claims the singleton, then takes each service component from this GameObject through
		/// _GetOrAddComponent. The public methods below depend on these fields being set first.
		/// </summary>
		private void Awake()
		{
			instance = this;
			accountService = gameObject._GetOrAddComponent<AccountService>();
			authService = gameObject._GetOrAddComponent<AuthService>();
			drawingService = gameObject._GetOrAddComponent<DrawingService>();
			imageService = gameObject._GetOrAddComponent<ImageService>();
			productService = gameObject._GetOrAddComponent<ProductService>();
			specService = gameObject._GetOrAddComponent<SpecService>();
			assetBundleService = gameObject._GetOrAddComponent<AssetBundleService>();
			listService = gameObject._GetOrAddComponent<ListService>();
			fileService = gameObject._GetOrAddComponent<FileService>();
			printService = gameObject._GetOrAddComponent<PrintService>();
			projectService = gameObject._GetOrAddComponent<ProjectService>();
			pimService = gameObject._GetOrAddComponent<PimService>();
		}

#region [Auth] 
		/// <summary>
		/// This takes care of retrieving an access token using the password grant.
		/// </summary>
		/// <param name="user">User email or username</param>
		/// <param name="pass">Password for the account</param>
		/// <returns></returns>
		public async Task<int> Login(string user, string pass)
		{
			// The credentials are stored on the auth service before TryLogin is awaited, and the
			// integer it produces is returned unchanged.
			authService.SetUsername(user);
			authService.SetPassword(pass);

			return await authService.TryLogin();
		}


		/// <summary>
		/// Returns the auth service's IsEmailUnique result as-is, so the EmailStatus value is the
		/// one that service decides.
		/// </summary>
		public async Task<EmailStatus> DoesEmailExist(string email )
		{
			return await authService.IsEmailUnique(email);
		}

		public void SetAccessToken(string token)
		{
			authService.SetAccessToken(token);
		}
		public async Task SetAppAuthToken(string appId)
		{
			await authService.SetAppAuthorizeToken(appId);
		}

        /// <summary>
        /// The guest check runs only when DorratecApplication.Instance exists; otherwise isGuest
        /// stays false. For example, with IsGuest true and UseLegacyGuestLogin false, isGuest is
        /// true, so the app token is requested even when useAppAuth is false. With
        /// UseLegacyGuestLogin true, the caller's useAppAuth alone decides.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(bool useAppAuth = false)
        {
            bool isGuest = false;
            if(DorratecApplication.Instance != null)
            {
                isGuest = DorratecApplication.IsGuest && !DorratecApplication.UseLegacyGuestLogin;
            }
            return await authService.GetAccessTokenAsync(useAppAuth || isGuest);
        }
        /// <summary>
        /// Copies the app token into the access-token slot. Later direct reads through
        /// authService.GetAccessToken, such as those in the image and asset-bundle methods, then
        /// return the app token.
        /// </summary>
        public void SetGuestAccessTokenAsAuth()
		{
		    authService.SetAccessToken(authService.GetAppToken());
        }


        public async Task<long> GetOfficeIdAsync()
		{
			return await authService.GetOfficeIdAsync();
		}

		public string GetGivenName()
		{
			return authService.GetGivenName();
		}
		public string GetFamilyName()
		{
			return authService.GetFamilyName();
		}
		public string GetEmail()
		{
			return authService.GetEmail();
		}
		public long GetUserId()
		{
			return authService.GetUserId();
		}
        #endregion

        #region [Account] OFFICE endpoint requests

        /// <summary>
        /// The token is awaited before the call, while the office id is read synchronously from the
        /// auth service's current state.
        /// </summary>
        public async Task<OfficeResult> GetOfficeInfo()
		{
			return await accountService.GetOfficeInfo(await GetAccessTokenAsync(false), authService.GetOfficeId());
		}
        #endregion

        #region [Account] USER endpoint requests
        public async Task<UserResult> GetUserInfo()
        {
            return await accountService.GetUserInfo(await GetAccessTokenAsync(false), authService.GetUserId());
        }
        public async Task<UserResult> PatchUserInfo(UserResult user)
        {
            return await accountService.PatchUserInfo(await GetAccessTokenAsync(false) , user);
        }
        #endregion

        #region [Spec] endpoint requests
        /// <summary>
        /// These searches pass limit and offset straight through for paging. The plain and by-name
        /// variants are scoped by the office id, and the project variants by projectId.
        /// </summary>
        public async Task<SpecSearchContainer> GetAllSpecsAsync(int limit, int offset)
		{
			return await specService.GetAllSpecsAsync(await GetAccessTokenAsync(false), authService.GetOfficeId(), limit, offset);
		}

		public async Task<SpecSearchContainer> GetSpecsByProjectAsync(int limit, int offset, string projectId)
		{
			return await specService.GetSpecsByProjectAsync(await GetAccessTokenAsync(false), projectId, limit, offset);
		}

		public async Task<SpecSearchContainer> GetSpecsByNameAsync(int limit, int offset, string name)
		{
			return await specService.GetSpecsByNameAsync(await GetAccessTokenAsync(false), authService.GetOfficeId() ,limit, offset, name);
		}

		public async Task<SpecSearchContainer> GetSpecsByProjectAndNameAsync(string projectId, int limit, int offset, string name)
		{
			return await specService.GetSpecsByProjectAndNameAsync(await GetAccessTokenAsync(false), projectId, limit, offset, name);
		}

		public async Task<SpecResult> CreateNewSpecAsync(string name)
		{
			return await specService.CreateNewSpecAsync(await GetAccessTokenAsync(false),  name);
		}

		public async Task<string> DeleteSpecAsync(string id)
		{
			return await specService.DeleteSpecAsync(await GetAccessTokenAsync(false), id);
		}

		public async Task<string> DeleteMastersSpecAsync(string id)
		{
			return await specService.DeleteMastersSpecAsync(await GetAccessTokenAsync(false), id);
		}

		public async Task<string> RenameSpecAsync(string id, string newName, bool isMaster)
		{
			return await specService.RenameSpecAsync(await GetAccessTokenAsync(false), id, newName , isMaster);
		}

		/// <summary>
		/// Returns the local copy when the cache is on and the lookup is non-null. For example,
		/// with useSpecCache true and no local copy, the null result sends the request to the
		/// network. With useSpecCache false, the local lookup is never attempted.
		/// </summary>
		public async Task<SpecResult> GetSpecAsync(string specId)
		{
			SpecResult result = null;

			if (useSpecCache)
			{
				result = await specService.GetSpecLocalAsync(specId);
			}

			if(!useSpecCache || result == null)
			{
				// The final false is the same flag GetMastersSpecAsync sets to true for master
				// specs.
				result = await specService.GetSpecAsync(await GetAccessTokenAsync(false), specId, false);
			}
				return result;
		}

		/// <summary>
		/// Makes a service request to save the dorratecConfig remotely in the API.
		/// </summary>
		/// <param name="specSceneModel">Serialized local object containing all minimum configuration to be able to recreate the scene using the minimum amount of characters (at least with this implementation)</param>
		/// <returns></returns>
		public async Task<SpecDORRATECConfigResponse> SaveSpecConfigRemotelyAsync(SpecSceneModel specSceneModel)
		{
			// Guests get null back without any request being made, and the in-progress flag is
			// never raised.
			if (DorratecApplication.IsGuest) return null;

			// The flag is raised before the request and lowered after it, also when the awaited
			// call throws, so anything polling isSpecRequestInProgress stops waiting.
			isSpecRequestInProgress = true;
			try
			{
				return await specService.SaveSpecConfigRemotelyAsync(authService.GetAccessToken(), specSceneModel);
			}
			finally
			{
				isSpecRequestInProgress = false;
			}
		}

		public async Task<SpecDORRATECConfigResponse> GetSpecDORRATECConfigAsync(string specId)
		{
			// The flag is raised before the id is checked, so it is set briefly even on the
			// empty-id path.
			isSpecRequestInProgress = true;
			SpecDORRATECConfigResponse specDORRATECConfigResponse = null;

			// An empty or null id logs a warning and returns null without a request.
			if (!string.IsNullOrEmpty(specId))
			{
				try
				{
					specDORRATECConfigResponse = await specService.GetSpecDORRATECConfigAsync(authService.GetAccessToken(), specId); 
				}
				finally
				{
					isSpecRequestInProgress = false;
				}
			}
			else
			{
				Debug.LogWarning("Can't get the spec dorratec config without spec id");
			}
			// Lowers the flag on the empty-id path. On the request path, the finally block has
			// already lowered it.
			isSpecRequestInProgress = false;

			return specDORRATECConfigResponse;
		}

        /// <summary>
        /// Maintains the copy of the Products data from the Spec into the SpecService for usage else where
        /// such as ProductInventoryManager and UI Drawing/Image society
        /// </summary>
        /// <param name="specResult"></param>
		public void UpdateProductsInSpec(SpecResult specResult)
		{
			// Must run before GetProductResultFromSpec, because that lookup reads the product data
			// kept here.
			specService.KeepProductData(specResult);
		}

		public ProductResult GetProductResultFromSpec(string productId)
		{
			return specService.GetProductResultFromSpec(productId);
		}

		public GameObject GetProductPrefab(string productId)
		{
			// Reads the asset bundle service's in-memory cache without any network request.
			// Whether a prefab is found depends on what was loaded earlier.
			return assetBundleService.assetCache.GetAssetPrefabFromMemoryCache(productId);
		}
		#endregion

		#region [ IMAGES ]
		/// <summary>
		/// Start and Manage image download tasks and cache functions
		/// </summary>
		/// <param name="specResult">SpecResult object retrieved from API (from service getSpecSingle) </param>
		public async Task DownloadAllSpecProductsImagesAsync(SpecResult specResult)
		{
			// Uses the stored token directly. When it is empty, nothing is downloaded, the method
			// only logs a warning, and the returned task still completes normally.
			if (!string.IsNullOrEmpty(authService.GetAccessToken()))
			{
				await imageService.DownloadProductsImagesAsync(authService.GetAccessToken(), specResult);
			}
			else
			{
				Debug.LogWarning("No access token available to get products images");
			}
		}

		public async Task DownloadCategoryImagesAsync(CategoryResult categoryResults)
		{
			if (!string.IsNullOrEmpty(authService.GetAccessToken()))
			{
				await imageService.DownloadCategoryImagesAsync(authService.GetAccessToken(), categoryResults);
			}
			else
			{
				Debug.LogWarning("No access token available to get products images");
			}
		}
		#endregion

		#region [ ASSET BUNDLES ]
		/// <summary>
		/// This method intializes the cache handling for the assetbundles stored in a external storage medium, and waits until the Unity caching system is ready.
		/// </summary>
		/// <returns></returns>

		async Task InitAssebundleCacheAsync()
		{
			// Prepares a dedicated asset-bundle cache folder, clears Unity's default cache if it
			// holds anything, and then reuses or registers the folder's cache.
			string abCachePath = AssetPathCommon.GetProductAssetbundlesCachePath();
			AssetPathCommon.EnsureDirectoryExists(abCachePath);

			if (Caching.defaultCache.spaceOccupied > 0)
			{
				Caching.defaultCache.ClearCache();
			}

			// GetCacheByPath yields an invalid cache when the path was never added, so AddCache
			// registers it in that case.
			cache = Caching.GetCacheByPath(abCachePath);
			if (!cache.valid)
			{
				cache = Caching.AddCache(abCachePath);
			}
			// From here on, bundles Unity downloads into its cache are written to this folder.
			Caching.currentCacheForWriting = cache;

			if (!Caching.ready || !cache.ready)
			{
				Debug.Log("Waiting for the Unity caching system to initialize");

				// Polls every 50 ms with no timeout, so the method only returns once both Unity's
				// caching system and this cache report ready.
				while (!Caching.ready || !cache.ready)
				{
					await Task.Delay(50);
				}
			}

			Debug.Log("Unity's caching system initialized at path " + abCachePath);
		}

        public async Task DownloadProductsAssetsAsync(SpecResult specResult)
        {
            // The cache setup runs on every call, before the token check, so it happens even when
            // no download follows.
            await InitAssebundleCacheAsync();

            if (!string.IsNullOrEmpty(authService.GetAccessToken()))
            {
                await assetBundleService.DownloadProductsAssetsAsync(authService.GetAccessToken(), specResult);
            }
            else
            {
                Debug.LogWarning("No access token available to get products images");
            }
        }

		/// <summary>
		/// This uses the products object instead of the Spec object to return the content
		/// </summary>
		/// <param name="results"></param>
		/// <returns></returns>
		public async Task DownloadRemoteProductAssetsAsync(ProductResult[] results)
		{ 
			// Unlike the spec-based download above, this path gets its token from
			// GetAccessTokenAsync and does not run the cache setup.
			await assetBundleService.DownloadRemoteProductsAssetsAsync(await GetAccessTokenAsync(false), results);
		}

		public async Task<GameObject> DownloadProductAssetAsync(string productId, string seriesId, string fileId, string assetBundleVersion)
		{
			GameObject prefab = null; 
			
			// The local load is tried first. A null prefab, or useLocalAssets being false, sends
			// the request down the download path below.
			if(useLocalAssets)
			{
				prefab = await assetBundleService.LoadProductAssetBundleLocalAsync(productId, fileId);
			}

			if(!useLocalAssets || prefab == null)
			{
				// Without a stored token, nothing is downloaded and the method returns null after
				// a warning.
				if (!string.IsNullOrEmpty(authService.GetAccessToken()))
				{
                    try
                    {
                        // The first download attempt. Any exception it throws is caught below.
                        prefab = await assetBundleService.DownloadProductAssetAsync(authService.GetAccessToken(), "NA", productId, seriesId, fileId, assetBundleVersion);
                    }
                    catch
                    {
                        /// Sometimes changes are applied to the database AFTER retrieving the Spec ProductResult, which causes old file ids to be sent to the Asset Bundle Service for retrieval.
                        /// If product ids, file is, and version are present then this likely means the file bundle service failed, and should try to retrieve Products using the backup method
                        if (!string.IsNullOrEmpty(productId) && !string.IsNullOrEmpty(fileId) && !string.IsNullOrEmpty(assetBundleVersion))
                        {
                            Debug.LogWarning("Failed first attempt to retrieve asset bundle but all information has been provided. Attempting again.");
                            // The second attempt repeats the first with the same arguments and is
                            // not wrapped, so an exception from it propagates to the caller.
                            prefab = await assetBundleService.DownloadProductAssetAsync(authService.GetAccessToken(), "NA", productId, seriesId, fileId, assetBundleVersion);
                        }
                        else
                        {
                            // When any of the three ids is empty, the exception is swallowed and
                            // null is returned.
                            Debug.LogWarning("<color=orange>Failed to retrieve asset bundle, missing product information</color>");
                        }
                    }
				}
				else
				{
					Debug.LogWarning("No access token available to download assetbundle for productId: " + productId + ", fileId: " + fileId + ", version: " + assetBundleVersion);
				}
			}

			return prefab;
		}

		/// <summary>
		/// This is basically a task into the asset bundle service that loads the materials with the given names
		/// </summary>
		/// <param name="matNames"></param>
		/// <returns></returns>
        public async Task LoadMaterialsFromAssetBundle(List<string> matNames)
        {
			// The names are copied to an array, and the app-auth token is requested by passing
			// true.
			await assetBundleService.LoadRemoteMaterials(matNames.ToArray(), await GetAccessTokenAsync(true));
        }

		public bool SetDraftAssetToProduct(string fileId, string productId)
		{
			// Updates the asset cache's draft entry for the product, and the bool from UpdateDraft
			// is returned unchanged.
			return assetBundleService.assetCache.UpdateDraft(productId, fileId);
		}

		public GameObject ApplyMaterialsToPrefab(GameObject drawingObectGO)
		{
			return assetBundleService.ApplyMaterialsToPrefab(drawingObectGO);
		}
		#endregion

		#region [ FILE / IMAGES ] (Endpoints /file & /image )
		/// <summary>
		/// Both "outside of spec" image calls pass the cancellation token on, so a caller can
		/// abandon the download.
		/// </summary>
		public async Task<Texture2D> GetProductImageOutsideOfSpecAsync(ProductResult product, CancellationToken ct = default)
		{
			return await imageService.GetProductImageOutsideOfSpec(await GetAccessTokenAsync(false), product, ct);
		}

		public async Task<Texture2D> GetSeriesImageOutsideOfSpecAsync(SeriesResult series, CancellationToken ct = default)
		{
			return await imageService.GetSeriesImageOutsideOfSpec(await GetAccessTokenAsync(false), series, ct);
		}
		public async Task<Texture2D> GetAnyImageAsync(string fileID, bool nativeSize = false)
		{
            // Requests the app-auth token by passing true, unlike the product and series image
            // calls above.
            return await imageService.GetAnyImage(await GetAccessTokenAsync(true), fileID, nativeSize);
		}

		public Texture2D GetProductImage(string productId)
		{
			// A null or empty id logs a warning and returns null without calling the image
			// service.
			if(!string.IsNullOrEmpty(productId))
			{
				return imageService.GetProductImage(productId, null);
			}
			else
			{ 
				Debug.LogWarning("Could not get product image for productId: " + productId);
				return null;
			}
		}

		/// <summary>
		/// Same guard as GetProductImage, applied to category ids.
		/// </summary>
		public Texture2D GetCategoryImage(string categoryId)
		{  
			if (!string.IsNullOrEmpty(categoryId))
			{
				return imageService.GetCategoryImage(categoryId, null);
			}
			else
			{
				Debug.LogWarning("Could not get product image for productId: " + categoryId);
				return null;
			}
		}

		/// <summary>
		/// An async void method: callers cannot await it or see its exceptions. The image service
		/// call itself is also not awaited, so this returns once the token is obtained.
		/// </summary>
		public async void DownloadImage(string fileId)
		{
			imageService.DownloadImage(await GetAccessTokenAsync(false), fileId);
		}

		#endregion

		#region [ DRAWINGS ] (Endpoints /drawing & /spec/<spec_id>/drawing)

		/// <summary>
		/// The spec id comes from SpecSceneManager.Instance rather than from a parameter, so a spec
		/// must be loaded in that manager before validating.
		/// </summary>
		public async Task<DrawingSpecValidateResponse> ValidateDrawing(SpecResult.SpecDrawing drawing, string categoryId, bool useAda, bool self , bool includeSelf = false)
		{
			return await drawingService.ValidateDrawingAsync(await GetAccessTokenAsync(false), SpecSceneManager.Instance.GetSpecId(), drawing, categoryId, useAda, self, includeSelf);
		}

		public async Task<SpecResult.SpecDrawing> CreateNewDrawingAsync(string specID)
		{
			return await drawingService.CreateDrawingAsync(await GetAccessTokenAsync(false), specID);
		}

		public async Task<SpecResult.SpecDrawing> GetDrawingAsync(string specID, string drawingID)
		{
			return await drawingService.GetDrawingAsync(await GetAccessTokenAsync(false), specID, drawingID);
		}

		public async Task<string> DeleteDrawingAsync(string specID, string drawingID)
		{
			return await drawingService.DeleteDrawingAsync(await GetAccessTokenAsync(false), specID, drawingID);
		}

		public async Task<string> PatchDrawingAsync(string specID, string drawingID, DrawingPatchResult content)
		{
			return await drawingService.PatchDrawingAsync(await GetAccessTokenAsync(false), specID, drawingID, content);
		}
		#endregion

		#region [ PIM ]
		public async Task<string> PublishSeriesDraft(string draftSeriesId)
		{
			// Publishes the draft series identified by draftSeriesId and returns the string result
			// of PublishSeriesAsync.
			return await pimService.PublishSeriesAsync(await GetAccessTokenAsync(false), draftSeriesId);
		}

		#endregion

		#region [ PRODUCT ] (new Product Endpoints /product/)

		/// <summary>
		/// This method will use the contents of the FILE property within the JSON array returned in the API, and disqualify those products if the file content does not contain the keystring for DORRATEC data.
		/// 
		/// (Likely to change with series workflow)
		/// </summary>
		/// <param name="products">Array of ProductResult objects to screen</param>
		/// <returns>Array of ProductResults with only matches for "dorratec" filter term</returns>
		public ProductResult[] ScreenForDORRATECCompatibleProducts(ProductResult[] products)
		{ 
			// Keeps, in their original order, the products whose file.unity.windows is set. For
			// example, if three products are passed and the second has no file, two are returned.
			// A null array or a null element throws a NullReferenceException.
			List<ProductResult> dorratecProducts = new List<ProductResult>();

			for(int x = 0; x < products.Length; x++)
			{
				Debug.Log(string.Format("Screening {0}/{1} Products for DORRATEC Data", x + 1, products.Length));

				// The Contains check means an element already kept is not added a second time.
				if(products[x].file != null && products[x].file.unity != null && products[x].file.unity.windows != null && !dorratecProducts.Contains(products[x]))
				{
					dorratecProducts.Add(products[x]);
				}
			}

			// An empty result is still returned as a zero-length array, not null, and only a
			// warning is logged.
			if(dorratecProducts.Count == 0)
			{
				Debug.LogWarning(string.Format("No DORRATEC Compatible products found out of the {0} products screened" , products.Length));
			}

			return dorratecProducts.ToArray();
		}
		public async Task<ProductResult> GetProductAsync(string productId)
		{
			return await productService.GetProductAsync(await GetAccessTokenAsync(false), productId);
		}
		/// <summary>
		/// The cancellation token and optional progress reporter are passed through to the product
		/// service.
		/// </summary>
		public async Task<ProductResult[]> SearchProductsAsync(string query, CancellationToken ct, IProgress<int> progress = null)
		{
			return await productService.SearchProductsAsync(await GetAccessTokenAsync(false), query, ct, progress);
		}


		public async Task<SeriesResult[]> SearchSeriesAsync(string query)
		{
			return await productService.SearchSeriesAsync(await GetAccessTokenAsync(false), query);
		}

		public async Task<SeriesResult> GetSeriesAsync(string seriesId)
		{
			return await productService.GetSeriesAsync(await GetAccessTokenAsync(false), seriesId);
		}

		/// <summary>
		/// Searches all Series using CategoryId filter
		/// </summary>
		/// <param name="categoryId">CategoryId filter</param>
		/// <returns></returns>
		public async Task<SeriesResult[]> SearchAllSeriesInCategory(string categoryId)
		{
			return await productService.SearchAllSeriesInCategory(await GetAccessTokenAsync(false), categoryId);
		}

		/// <summary>
		/// Obtain the Series Draft data from API giving the draftSeriesId
		/// </summary>
		/// <param name="seriesDraftId"></param>
		/// <returns></returns>
		public async Task<SeriesResult> GetSeriesDraftAsync(string seriesDraftId, CancellationToken ct)
		{
			return await productService.GetSeriesDraftAsync(await GetAccessTokenAsync(false), seriesDraftId, ct);
		}

		/// <summary>
		/// Searches a given series for a product that matches the given criteria
		/// </summary>
		/// <param name="seriesId"> Only use the non-draft(trunk branch) series ID</param>
		/// <param name="create">True for "Create" views for UI, false for "Replace" views of UI</param>
		/// <param name="query">Product Code or UPC generic filter options</param>
		/// <returns></returns>
		public async Task<MatchProductResult> MatchProductAsync(string seriesId, string create, string query, CancellationToken ct)
		{
			// The argument order differs from the service's signature: seriesId and create come
			// before the token there.
			return await productService.MatchProductAsync(seriesId, create, await GetAccessTokenAsync(false), query, ct);
		}

		public async Task<Dictionary<SeriesResult, ProductResult[]>> OrganizeProductsBySeriesAsync(ProductResult[] products, CancellationToken ct)
		{
			// The token is fetched once before the grouping call, so all lookups made by that call
			// use the same token.
			var accessToken = await GetAccessTokenAsync(false); 
			return await productService.OrganizeProductsBySeriesResultAsync(accessToken, products, ct);
		}

		/// <summary>
		/// Organizes the product array given by series identification number
		/// Merging Series and SeriesDraft data
		/// </summary>
		/// <param name="products"></param>
		/// <returns></returns>
		public Dictionary<string, ProductResult[]> OrganizeProductsBySeriesNumber(ProductResult[] products)
		{
			// Synchronous and token-free: the grouping is done entirely by the product service on
			// the given array.
			return productService.OrganizeProductsBySeriesNumber(products);
		}

		public async Task<CategoryResult[]> GetCategoriesAsync()
		{
			return await productService.GetCategoriesAsync(await GetAccessTokenAsync(false));
		}
		public async Task<CategoryFilterResult[]> GetCategoryFiltersAsync(string categoryID)
		{
			return await productService.GetCategoryFilters(await GetAccessTokenAsync(false), categoryID);
		}

		#endregion

		#region [List] from Master list 
		public async Task<ListItem[]> GetCountriesListAsync()
		{
			// List requests carry no access token. The endpoint is an ApiConfig constant, and the
			// country, state or building-class id is substituted into it with string.Format.
			return await listService.GetListAsync(ApiConfig.API_LIST_COUNTRIES);
		}
		public async Task<ListItem[]> GetStatesListAsync(string countryId)
		{
			return await listService.GetListAsync(string.Format(ApiConfig.API_LIST_COUNTRIES_STATES, countryId));
		}

		public async Task<ListItem[]> GetCitiesListAsync(string stateId)
		{
			return await listService.GetListAsync(string.Format(ApiConfig.API_LIST_STATES_CITIES, stateId));
		}
		public async Task<ListItem[]> GetFirmTypeListAsync()
		{
			return await listService.GetFirmTypeAsync();
		}

		public async Task<ListItem[]> GetBuildingClassListAsync()
		{
			return await listService.GetListAsync(ApiConfig.API_LIST_BUILDING_CLASS);
		}

		public async Task<ListItem[]> GetBuildingTypeListAsync(string buildingClassId)
		{
			return await listService.GetListAsync(string.Format(ApiConfig.API_LIST_BUILDING_TYPE, buildingClassId));
		}

		#endregion

		#region [ File ] for TASK: Send Revit and Spec Sheet
		/// <summary>
		/// An async void method, like the spec sheet download below. The file service call is not
		/// awaited, so the method ends once the token is obtained and the download is started.
		/// </summary>
		public async void DownloadRevitFileAsync(string revitId, string fileName)
		{
			fileService.DownloadRevitFileAsync(await GetAccessTokenAsync(false), fileName , string.Format(ApiConfig.API_FILE, revitId));
		}

		public async void DownloadSpecSheetAsync(string pdfId, string fileName)
		{
			fileService.DownloadSpecSheetAsync(await GetAccessTokenAsync(false), fileName, string.Format(ApiConfig.API_FILE, pdfId));
		}


		public async Task<string> PostScreenshotAsync(string imageName, Texture2D img)
		{
			return await fileService.PostScreenshotAsync(await GetAccessTokenAsync(false), imageName, img);
		}

		#endregion

		#region[Print Service] - Print API
		/// <summary>
		/// Returns immediately. The array fetched on the thread pool is not stored here, so callers
		/// that need the images should await GetBrochureCoverImagesAsync instead.
		/// </summary>
		public void GetBrochureCoverImages(string coverType = "productBrochure")
		{
			//Fire and Forget method to acquire the brochures 
			Task.Run(() => GetBrochureCoverImagesAsync(coverType)); 
		}

		public async Task<BrochureCoverImagesItem[]> GetBrochureCoverImagesAsync(string coverType)
		{
			return await printService.GetCoverImagesAsync(await GetAccessTokenAsync(false), coverType);
		}
		public async Task<bool> PrepareBrochureAsync(string coverImageId, SpecResult spec, string productsPerPage, List<string> drawingScreenshots , CancellationToken ct)
		{
			return await printService.PrepareBrochureAsync(await GetAccessTokenAsync(false), coverImageId, spec, productsPerPage, drawingScreenshots, ct);
		}

		public async Task<bool> PrepareSpecBookletAsync(string coverImageId, string specId, ContactInfo contactInfo, CancellationToken ct)
		{
			return await printService.PrepareSpecBookletAsync(await GetAccessTokenAsync(false), coverImageId, specId, contactInfo, ct);
		}

        /// <summary>
        /// includeSubmittalPricing is passed before the cancellation token, which is the reverse of
        /// this method's own parameter order.
        /// </summary>
        public async Task<bool> PreparePrintJobAsync(string specId, string printType, CancellationToken ct, bool includeSubmittalPricing = false)
        {
            return await printService.PreparePrintJobAsync(await GetAccessTokenAsync(false), specId, printType, includeSubmittalPricing, ct);
        }
        /// <summary>
        /// An async void method. The print service call is not awaited, so callers cannot wait for
        /// the download or observe its errors.
        /// </summary>
        public async void DownloadPrintFileAsync(SpecResult spec)
        {
            printService.DownloadPrintFileAsync(await GetAccessTokenAsync(false), spec);
        }
        #endregion

        #region [User]
        /// <summary>
        /// The account-management calls are made without a token from this class, and each passes
        /// its arguments straight to the auth service and returns its bool.
        /// </summary>
        public async Task<bool> TrySignUp(SignUp signUp)
        {
            return await authService.TrySignUp(signUp);
        }

        public async Task<bool> TryForgotPassword(string email)
        {
            return await authService.TryForgotPassword(email);
        }

        public async Task<bool> CompleteRegistration(string key, string email)
        {
            return await authService.CompleteRegistration(key,email);
        }

        public async Task<bool> ResetPassword(string key, string password)
        {
            return await authService.ResetPassword(key, password);
        }

        public async Task<bool> VerifyPassword(string password)
        {
            return await authService.VerifyPassword(password);
        }

        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            return await authService.ChangePassword(currentPassword, newPassword);
        }
        public async Task<bool> ResendActivationEmail(string email)
        {
            return await authService.ResendActivationEmail(email);
        }
        #endregion

        #region [Projects]
        /// <summary>
        /// Project requests follow the same pattern: await a non-app token, then forward the
        /// arguments unchanged.
        /// </summary>
        public async Task<ProjectSearchContainer> GetAllProjectsAsync(int limit, int offset)
        {
            return await projectService.GetAllProjectsAsync(await GetAccessTokenAsync(false), limit, offset);
        }

        public async Task<ProjectSearchContainer> GetProjectsByNameAsync(int limit, int offset, string name)
        {
            return await projectService.GetProjectsByNameAsync(await GetAccessTokenAsync(false), limit, offset, name);
        }

        public async Task<ProjectResult> GetProjectAsync(string projectId)
        {
            return await projectService.GetProjectAsync(await GetAccessTokenAsync(false), projectId);
        }

        public async Task<ProjectResponse> GetProjectResponseAsync(string projectId)
        {
            return await projectService.GetProjectResponseAsync(await GetAccessTokenAsync(false), projectId);
        }

        public async Task<ProjectResult> CreateNewProject(ProjectInfo projectInfo)
        {
            return await projectService.CreateNewProject(await GetAccessTokenAsync(false), projectInfo);
        }

        public async Task<bool> LinkSpecToProject(string specId, string projectId)
        {
            return await projectService.LinkSpecToProject(await GetAccessTokenAsync(false), specId, projectId);
        }

        public async Task<string> DeleteProjectAsync(string projectId)
        {
            return await projectService.DeleteProjectAsync(await GetAccessTokenAsync(false), projectId);
        }

        public async Task<string> EditProjectAsync(string projectId, ProjectResult newProject)
        {
            return await projectService.EditProjectAsync(await GetAccessTokenAsync(false), projectId, newProject);
        }

        public async Task<ProjectDORRATECConfigResponse> GetProjectDORRATECConfigAsync(string projectId)
        {
            return await  projectService.GetProjectDORRATECConfigAsync(await GetAccessTokenAsync(false), projectId);
        }

        public async Task<ProjectDORRATECConfigResponse> SaveProjectConfigRemotelyAsync(ProjectSceneModel projectSceneData)
        {
            return await projectService.SaveProjectConfigRemotelyAsync(await GetAccessTokenAsync(false), projectSceneData);
        }
        #endregion

        #region [Masters] 
        public async Task<ProjectSearchContainer> GetAllMastersProjectsAsync(int limit, int offset)
        {
            // Runs the same master-project search as GetMastersProjectsAsync, with an empty name.
            return await projectService.SearchMasterProjects(await GetAccessTokenAsync(false), limit, offset, "");
        }

        public async Task<ProjectSearchContainer> GetMastersProjectsAsync(int limit, int offset, string name)
        {
            return await projectService.SearchMasterProjects(await GetAccessTokenAsync(false), limit, offset, name);
        }

        public async Task<ProjectResponse> GetMastersProjectResponseAsync(string mastersId)
        {
            return await projectService.GetMastersProjectResponseAsync(await GetAccessTokenAsync(false), mastersId);
        }

        public async Task<ProjectResult> DuplicateMastersAsync(string mastersId)
        {
            return await projectService.DuplicateMasterProject(await GetAccessTokenAsync(false), mastersId);
        }

        public async Task<ProjectResult> CreateNewMasters(ProjectInfo mastersInfo)
        {
            return await projectService.CreateNewMaster(await GetAccessTokenAsync(false), mastersInfo);
        }

        public async Task<SpecResult> GetMastersSpecAsync(string specId)
        {
            // Mirrors GetSpecAsync for master specs. The remote fetch uses the stored token
            // directly, and when that token is empty it logs a warning and returns null.
            SpecResult result = null;

            if (useSpecCache)
            {
                result = await specService.GetMastersSpecLocalAsync(specId);
            }

            if (!useSpecCache || result == null)
            {
                if (!string.IsNullOrEmpty(authService.GetAccessToken()))
                {
                    // Passing true marks the spec as a master, in contrast to the false used by
                    // GetSpecAsync.
                    result = await specService.GetSpecAsync(authService.GetAccessToken(), specId, true);
                }
                else
                {
                    Debug.LogWarning("No access token available to get the spec " + specId);
                }
            }
            return result;
        }

        public async Task<string> EditMastersAsync(string mastersId, ProjectResult newMaster)
        {
            return await projectService.EditMastersAsync(await GetAccessTokenAsync(false), mastersId, newMaster);
        }

        public async Task<SpecResult> AddSpecToMasterAsync(string specName, string masterId)
        {
            return await projectService.AddSpectoMasterAsync(await GetAccessTokenAsync(false), specName, masterId);
        }

        public async Task<string> DeleteMastersAsync(string masterId)
        {
            return await projectService.DeleteMastersAsync(await GetAccessTokenAsync(false), masterId);
        }

        public async Task<ProjectResult> CopyMasterToProject(string masterId, string projectId)
        {
            return await projectService.CopyMastersToProject(await GetAccessTokenAsync(false), masterId, projectId);
        }

        public async Task<SpecResult> CopyDrawingsFromMasterToProject(string projectId, CopyMastersDrawingsToProjectQuery drawings)
        {
            // Calls GetAccessTokenAsync with its default of false, so it gets the same token as
            // the other project calls.
            return await projectService.CopyDrawingsFromMastersToProject(await GetAccessTokenAsync(), projectId, drawings);
        }
        #endregion
    }
}
