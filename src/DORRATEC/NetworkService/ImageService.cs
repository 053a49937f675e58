/*
 * Gets textures for products, categories, series and single files by looking in memory, then in
 * PNG files under the images cache folder, then on the server. Textures live only in
 * downloadedImages, keyed by file id. productImages and categoryImages map a product or product
 * type id to that file id, so entries sharing a file share one texture. A server result is written
 * to disk as <id>_<IMAGE_ICON_SIZE>.png, the same name GetImageFromLocalCache reads back. The
 * batch methods start one fill task per unmapped product or product type and await them all, and
 * each fill stops early once cts reports cancellation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using TaltaTia.Remote.Types;
using System.IO;


namespace DORRATEC.NetworkService
{
    public class ImageService : WebService
    {
        /// <summary>
        /// Keyed by file id (a native-size image by its file id and "_native"); it is the only map
        /// that holds textures, and an entry is added once and never replaced.
        /// </summary>
        private Dictionary<string, Texture2D> downloadedImages =
            new Dictionary<string, Texture2D>();
        private List<string> imageIdsToDownload = new List<string>();

        /// <summary>
        /// Maps a product id to the file id of its main image; the texture is then looked up in
        /// downloadedImages under that file id.
        /// </summary>
        private Dictionary<string, string> productImages =
            new Dictionary<string, string>();

        /// <summary>
        /// Refilled on each product download with the distinct main-image file ids of unmapped
        /// products; the tasks, not this list, decide what gets fetched.
        /// </summary>
        private List<string> productImagesIdsToDownload = new List<string>();

        /// <summary>
        /// Maps a product type id to its png name, which serves as the file id in downloadedImages
        /// and on disk.
        /// </summary>
        private Dictionary<string, string> categoryImages =
            new Dictionary<string, string>();

        /// <summary>
        /// Cleared on each category download; it only collects file ids and does not decide which
        /// downloads start.
        /// </summary>
        private List<string> categoryImageIdsToDownload = new List<string>();

        /// <summary>
        /// Returns the decoded texture, or null when the request fails (logged) or cancellation was
        /// requested while it ran.
        /// </summary>
        public async Task<Texture2D> DownloadImageAsync(
            string accessToken,
            string fileId,
            bool nativeSize = false
        )
        {
            Texture2D texture = null;
            // The resize endpoint is given the file id followed by IMAGE_ICON_SIZE as both width
            // and height, so the default result is a square icon.
            string uri = string.Format(
                ApiConfig.API_IMAGE_RESIZE,
                fileId,
                RequestQueries.IMAGE_ICON_SIZE,
                RequestQueries.IMAGE_ICON_SIZE
            );
            if (nativeSize)
            {
                // Native size drops the resize template and asks for the plain file, so no size
                // values are sent.
                uri = ApiConfig.API_IMAGE + "/" + fileId;
            }

            var uwr = UnityWebRequestTexture.GetTexture(uri);
            uwr.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            uwr.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await uwr.SendWebRequest();

            // Checked only once the request has finished, so a cancelled call still waits for the
            // response and then discards it.
            if (cts.IsCancellationRequested)
            {
                uwr.Dispose();
                return null;
            }

            if (NetworkUtils.IsNetworkError(uwr))
            {
                Debug.LogError(
                    $"Get image for fileId: {fileId} url: {uri} request failed, responseCode: {uwr.responseCode}, error: {uwr.error}"
                );
            }
            else
            {
                texture = DownloadHandlerTexture.GetContent(uwr);
            }

            uwr?.Dispose();
            return texture;
        }

        /// <summary>
        /// Follows the same steps as DownloadImageAsync, but the URL is built from the current
        /// environment and the png name, and no size is requested.
        /// </summary>
        public async Task<Texture2D> DownloadCategoryImageAsync(
            string accessToken,
            string categoryImageName
        )
        {
            Texture2D texture = null;
            string uri = string.Format(ApiConfig.API_CATEGORY_IMAGE, ApiConfig.GetCurrentEnvironment(), categoryImageName);

            var uwr = UnityWebRequestTexture.GetTexture(uri);
            uwr.SetRequestHeader(RequestQueries.HEADER_TOKEN, accessToken);
            uwr.SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);

            await uwr.SendWebRequest();

            if (cts.IsCancellationRequested)
            {
                uwr.Dispose();
                return null;
            }

            if (NetworkUtils.IsNetworkError(uwr))
            {
                Debug.LogError(
                    $"Get category image for fileId: {categoryImageName} url: {uri} request failed, responseCode: {uwr.responseCode}, error: {uwr.error}"
                );
            }
            else
            {
                texture = DownloadHandlerTexture.GetContent(uwr);
            }

            uwr?.Dispose();
            return texture;
        }


        /// <summary>
        /// Only a server result is stored back, both in memory and on disk; a disk hit is returned
        /// without being added to memory, so the next call reads the file again.
        /// </summary>
        public async Task<Texture2D> GetAnyImage(string accessToken, string fileID, bool nativeSize)
        {
            // A native-size image is cached under its own key, apart from the file's icon.
            string cacheId = nativeSize ? fileID + "_native" : fileID;
            Texture2D image = GetImage(cacheId);

            if (image != null)
            {
                return image;
            }
            image = await GetImageFromLocalCache(cacheId);

            if (image != null)
                return image;

            image = await DownloadImageAsync(accessToken, fileID, nativeSize);

            if (image != null)
            {
                AddImagetoMemoryCache(cacheId, image);
                SaveImageToLocalCache(image, cacheId);
            }

            return image;
        }

        /// <summary>
        /// Hands the download URL to Application.OpenURL, so the platform opens it outside this
        /// request pipeline; the token and app id travel as query parameters, and the token is
        /// escaped to survive that.
        /// </summary>
        public void DownloadImage(string token, string fileId)
        {
            string baseUri = string.Format(ApiConfig.API_FILE, fileId);
            Application.OpenURL(baseUri + "?download=true" + "&download=true" + "&X-ATS-TOKEN=" + Uri.EscapeDataString(token) + "&X-ATS-APP-ID=" + ApiConfig.APP_ID);
        }

        /// <summary>
        /// Looks up memory by product id but disk by file id; a disk hit also records the
        /// product-to-file mapping so the next lookup stays in memory.
        /// </summary>
        async Task<Texture2D> GetProductImageFromCache(string productId, string fileId)
        {
            //check for image in memory
            Texture2D texture = GetProductImage(productId);
            if (texture != null)
                return texture;
            //didn't find, check for image in local storage
            texture = await GetImageFromLocalCache(fileId);
            if (texture != null)
                AddProductImageToMemoryCache(productId, fileId, texture);
            return texture;
        }

        /// <summary>
        /// A null spec returns at once; otherwise every product in every drawing is considered, and
        /// only those without a product mapping get a fill task.
        /// </summary>
        public async Task DownloadProductsImagesAsync(string authToken, SpecResult spec)
        {
            if (spec == null)
            {
                return;
            }

            var getImageTasks = new List<Task>();

            productImagesIdsToDownload.Clear();

            foreach (SpecResult.SpecDrawing drawing in spec.drawings)
            {
                foreach (ProductResult product in drawing.products)
                {
                    if (!IsProductImageInMemoryCache(product.id.ToString()))
                    {
                        if (product.file != null && product.file.images != null && product.file.images.main != null)
                        {
                            if (!productImagesIdsToDownload.Contains(product.file.images.main.fileId))
                            {
                                productImagesIdsToDownload.Add(product.file.images.main.fileId);
                            }

                            // If products p1 and p2 share main file f, f is listed once but two
                            // tasks run; the first to finish maps p1 to f and stores the texture,
                            // and the second maps p2 to f while keeping the stored texture.
                            getImageTasks.Add(PopulateProductImageCache(authToken, product.id.ToString(), product.file.images.main.fileId));
                        }
                        else
                        {
                            // A product without main-image file information is logged and left
                            // unmapped, so it gets no task.
                            Debug.LogWarning($"Product image file information for product {product.categoryName}_[{product.name}]_{product.id} is missing");
                        }
                        
                    }
                }
            }

            // The fill tasks are already running when this is reached, so returning only skips
            // waiting for them.
            if (cts.IsCancellationRequested)
            {
                return;
            }

            await Task.WhenAll(getImageTasks.ToArray());
        }

        /// <summary>
        /// Fills the cache for one product: memory, then disk, then server, with a server result
        /// also saved to disk under the file id.
        /// </summary>
        private async Task PopulateProductImageCache(string accessToken, string productId, string fileId)
        {
            if (cts.IsCancellationRequested)
            {
                return;
            }

            //will download the image if can't find in the memory or local cache and not on cancel
            Texture2D texture = null;

            //try to get the image from memory or local cache
            texture = await GetProductImageFromCache(productId, fileId);

            if (texture != null)
                return;

            //since the image was not found in memory or the local cache, try to get it from the locally saved cache(not memory!)
            texture = await GetImageFromLocalCache(fileId);

            if (texture != null)
            {
                AddProductImageToMemoryCache(productId, fileId, texture);
                return;
            }

            //the image was not found, try to download on only if not on cancellation state

            if (cts.IsCancellationRequested)
            {
                return;
            }

            texture = await DownloadImageAsync(accessToken, fileId);


            if (texture != null)
            {
                Debug.Log($"Downloaded texture {texture.width}x{texture.height}");
                AddProductImageToMemoryCache(productId, fileId, texture);
                SaveImageToLocalCache(texture, fileId);
            }
            else
            {
                Debug.Log("texture downloaded was null");
            }
        }

        /// <summary>
        /// Runs the same fill as the spec batch for a single product, then reads the result back
        /// from memory; it returns null when file information is missing or the fill stored
        /// nothing.
        /// </summary>
        public async Task<Texture2D> GetProductImageOutsideOfSpec(string authToken, ProductResult product, System.Threading.CancellationToken ct )
        {

            var productId = product.id.ToString();

            if (product.file != null && product.file.images != null && product.file.images.main != null)
            {
                
                await PopulateProductImageCache(authToken, productId, product.file.images.main.fileId);
                return GetProductImage(productId);
            }
            else
            {
                Debug.LogWarning($"Product image file information for product {product.categoryName}_[{product.name}]_{product.id} is missing");
            }

            return null;
        }

        /// <summary>
        /// Series images have no id map, so the file id itself is the memory key; the order is
        /// memory, disk, then server.
        /// </summary>
        public async Task<Texture2D> GetSeriesImageOutsideOfSpec(string authToken, SeriesResult series, System.Threading.CancellationToken ct)
        {
            string fileId = null;

            if (series.file != null && series.file.images != null && series.file.images.main != null)
            {
                fileId = series.file.images.main.fileId;
            }
            else
            {
                Debug.LogWarning($"Product image file information for product {series.categoryName}_[{series.name}]_{series.id} is missing");
                return null;
            }

            // The message says product although a series is being checked.
            if (IsImageInMemoryCache(fileId))
            {
                return GetImage(fileId);
            }

            Texture2D texture = null;

            texture = await GetImageFromLocalCache(fileId);

            if (texture != null)
            {
                AddImagetoMemoryCache(fileId, texture);
                return texture;
            }

            // There is no cancellation check before this call; only DownloadImageAsync checks cts,
            // after its request ends.
            texture = await DownloadImageAsync(authToken, fileId);

            if (texture != null)
            {
                Debug.Log($"Downloaded texture {texture.width}x{texture.height}");
                AddImagetoMemoryCache(fileId, texture);
                SaveImageToLocalCache(texture, fileId);
            }
            else
            {
                Debug.Log("texture downloaded was null");
            }

            return texture;
        }


        /// <summary>
        /// Returns early when cancelled, when the result is null, or when every product type
        /// already has a mapping.
        /// </summary>
        public async Task DownloadCategoryImagesAsync(string authToken, CategoryResult categoryResult)
        {
            if (cts.IsCancellationRequested)
            {
                return;
            }

            if (categoryResult == null)
            {
                return;
            }

            //check if need to download any images, if not stop
            if (GetNotCachedCategoryImagesNum(categoryResult) == 0)
            {
                return;
            }

            
            var getImageTasks = new List<Task>();


            categoryImageIdsToDownload.Clear();

            Debug.Log("Downloading Images for category:" + JsonUtility.ToJson(categoryResult));

            //download all category images
            foreach (CategoryResult.ProductType productType in categoryResult.productTypes)
            {
                //only download if image is not in the memory cache
                if (!IsCategoryImageInMemoryCache(productType.id.ToString()))
                {
                    if (productType.png != null)
                    {
                        // Every product type starts its own fill, so types sharing a png each get
                        // their category entry; the png is listed once.
                        if (!categoryImageIdsToDownload.Contains(productType.png))
                        {
                            categoryImageIdsToDownload.Add(productType.png);
                        }

                        // If types t1 and t2 share png "x", "x" is listed once and two tasks run,
                        // one for each type id.
                        getImageTasks.Add(GetCategoryImageAsync(authToken, productType.id.ToString(), productType.png));

                    }
                    else
                    {
                        Debug.LogWarning($"Product image file information for category {categoryResult.categoryType}_{productType.divisionName}_{productType.name} is missing");
                    }

                }
            }

            await Task.WhenAll(getImageTasks.ToArray());
        }

        /// <summary>
        /// Counts product types whose id has no mapping yet; a null result counts as zero.
        /// </summary>
        int GetNotCachedCategoryImagesNum(CategoryResult categoryResult)
        {
            if (categoryResult == null)
            {
                return 0;
            }

            int numOfImagesNotInCache = 0;
            //check num of category images
            foreach (CategoryResult.ProductType productType in categoryResult.productTypes)
            {
                if (!IsCategoryImageInMemoryCache(productType.id.ToString()))
                {
                    numOfImagesNotInCache++;
                }
            }

            return numOfImagesNotInCache;
        }

        /// <summary>
        /// Fills the cache for one product type: memory by type id, then disk by png name, then the
        /// category endpoint.
        /// </summary>
        async Task GetCategoryImageAsync(string accessToken, string categoryId, string fileId)
        {
            Debug.Log($"Getting category {categoryId} for {fileId}");

            if (cts.IsCancellationRequested)
            {
                return;
            }

            //check if image was already downloaded in this cycle
            Texture2D texture = GetCategoryImage(categoryId);

            if (texture != null)
                return;

            //try to find the image cached in local storage instead of downloading it from the server
            texture = await GetImageFromLocalCache(fileId);


            if (texture != null)
            {
                AddCateogryImageToMemoryCache(categoryId, fileId, texture);
                return;
            }

            //if not on cancellation, try to download image from the server
            if (cts.IsCancellationRequested)
            {
                return;
            }

            texture = await DownloadCategoryImageAsync(accessToken, fileId);

            if (texture != null)
            {
                AddCateogryImageToMemoryCache(categoryId, fileId, texture);
                SaveImageToLocalCache(texture, fileId);
            }
            else
            {
                Debug.Log("texture downloaded was null");
            }
        }

        //product image in spec
        public Texture2D GetProductImage(
            string productId,
            Action<string, Texture2D> callback = null
        )
        {
            // Two steps: product id to file id, then file id to texture; a missing product mapping
            // gives null.
            if (IsProductImageInMemoryCache(productId))
            {
                return GetImage(productImages[productId]);
            }
            else
            {
                return null;
            }
        }

        public Texture2D GetCategoryImage(
            string categoryId,
            Action<string, Texture2D> callback = null
        )
        {
            // Unlike GetProductImage, a miss here is logged as a warning.
            if (IsCategoryImageInMemoryCache(categoryId))
            {
                return GetImage(categoryImages[categoryId]);
            }
            else
            {
                Debug.LogWarning("No image for " + categoryId + " in database");
                return null;
            }
        }

        public Texture2D GetImage(string imageId)
        {
            if (IsImageInMemoryCache(imageId))
            {
                return downloadedImages[imageId];
            }
            return null;
        }

        bool IsImageInMemoryCache(string imageId)
        {
            // A key whose texture is null is treated as absent, and the same check is used for the
            // two id maps.
            return downloadedImages.ContainsKey(imageId) && downloadedImages[imageId] != null;
        }

        bool IsProductImageInMemoryCache(string productId)
        {
            return productImages.ContainsKey(productId) && productImages[productId] != null;
        }

        bool IsCategoryImageInMemoryCache(string categoryID)
        {
            return categoryImages.ContainsKey(categoryID) && categoryImages[categoryID] != null;
        }

        /// <summary>
        /// The first mapping for a product wins; a later call for that product with another file id
        /// changes nothing, and its texture is not stored either.
        /// </summary>
        void AddProductImageToMemoryCache(string productId, string fileId, Texture2D texture)
        {
            if (!productImages.ContainsKey(productId))
            {
                productImages.Add(productId, fileId);
                AddImagetoMemoryCache(fileId, texture);
            }
        }

        void AddCateogryImageToMemoryCache(string categoryId, string fileId, Texture2D texture)
        {
            if (!categoryImages.ContainsKey(categoryId))
            {
                categoryImages.Add(categoryId, fileId);
                AddImagetoMemoryCache(fileId, texture);
            }
        }

        /// <summary>
        /// Keeps the texture already stored under a file id, so concurrent fills for the same file
        /// settle on whichever finished first.
        /// </summary>
        void AddImagetoMemoryCache(string fileId, Texture2D texture)
        {
            if (!downloadedImages.ContainsKey(fileId))
            {
                downloadedImages.Add(fileId, texture);
            }
        }

        /// <summary>
        /// Creates the folder if needed and writes the PNG-encoded texture, replacing any file with
        /// the same name.
        /// </summary>
        void SaveImageToLocalCache(Texture2D texture, string fileId)
        {
            // The name always carries the icon size; GetAnyImage passes a native-size texture
            // under its own id, so it never overwrites the icon file.
            string path = Path.Combine(AssetPathCommon.GetImagesCachePath(), $"{fileId}_{RequestQueries.IMAGE_ICON_SIZE}.png");

            AssetPathCommon.EnsureDirectoryExists(AssetPathCommon.GetImagesCachePath());
            File.WriteAllBytes(path, texture.EncodeToPNG());
        }

        private async Task<Texture2D> GetImageFromLocalCache(string fileId, bool addPNG = true)
        {
            Texture2D texture = null;

            string uri = "file://" + Path.Combine(AssetPathCommon.GetImagesCachePath(), fileId + "_" + RequestQueries.IMAGE_ICON_SIZE); //no resize for cached images
            if (addPNG)
            {
                uri += ".png";
            }

            var uwr = UnityWebRequestTexture.GetTexture(uri);
            await uwr.SendWebRequest();

            if (!NetworkUtils.IsNetworkError(uwr))
            {
                texture = DownloadHandlerTexture.GetContent(uwr);
            }

            uwr?.Dispose();


            if (texture != null)
            {
                // A texture found on disk is encoded again and written back to the file it came
                // from.
                SaveImageToLocalCache(texture, fileId);
                return texture;
            }
            else
            {
                Debug.Log("image " + fileId + "'s was not found in the locally saved cache");
                return null;
            }
        }
    }
}
