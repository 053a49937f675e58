/*
 * Wraps the remote product API for the catalog: product lookup and search, series lookup and
 * search, series drafts, product matching, categories and category filters. Every request method
 * sets the content-type, app-id and caller token headers through the inherited SetRequestHeader,
 * then sends a GET or POST and deserializes the JSON text with the shared RequestQueries settings.
 * A null or empty response becomes a null result. Most search and series calls add a draft query
 * taken from RequestQueries.GetDraftOption. SearchAllSeriesInCategory pages through SearchAsync,
 * and OrganizeProductsBySeriesResultAsync groups products with OrganizeProductsBySeriesNumber
 * before fetching each group's series through GetSeriesAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;

namespace DORRATEC.NetworkService
{
    /// <summary>
    /// Each public call builds its own URI and headers, so one call's request setup does not carry
    /// over into the next.
    /// </summary>
    public class ProductService : WebService
    {
        public async Task<ProductResult> GetProductAsync(string token, string productId)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The product id fills the placeholder in the product endpoint format string.
            var response = await GET(string.Format(ApiConfig.API_PRODUCT_PRODUCT, productId));
            if (!string.IsNullOrEmpty(response))
            {
                var productResponse =
                    JsonConvert.DeserializeObject<ProductGetResponse>(response, RequestQueries.jsonSerializerSettings);
                // The product is returned only when the container and its array both exist and the
                // array has an entry. Otherwise the method falls through to null. Only the first
                // element is used, so any further matches in the response are dropped.
                if (productResponse.payload.product != null && productResponse.payload.product.product != null &&
                    productResponse.payload.product.product.Length > 0)
                {
                    return productResponse.payload.product.product[0];
                }
            }

            return null;
        }

        public async Task<ProductResult[]> SearchProductsAsync(string token, string query, CancellationToken ct,
            IProgress<int> progress)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string URI = ApiConfig.API_PRODUCT_SEARCH_URI;
            // Maps the draft setting to a query value: hide gives draft=false, show gives
            // draft=null and showOnly gives draft=true. Any other option leaves the URI without a
            // draft query.
            switch (RequestQueries.GetDraftOption())
            {
                case ShowDraftOptions.hide:
                    URI += "?draft=false";
                    break;
                case ShowDraftOptions.show:
                    URI += "?draft=null";
                    break;
                case ShowDraftOptions.showOnly:
                    URI += "?draft=true";
                    break;
            }

            // The query string is sent as the POST body to the search endpoint.
            var response = await POST(URI, query);
            Debug.Log("Product search response: " + response);

            await new WaitForEndOfFrame();

            // Like the other calls, this treats a null or empty string as no response.
            if (!string.IsNullOrEmpty(response))
            {
                var deserializedObject =
                    JsonConvert.DeserializeObject<ProductSearchResponse>(response, RequestQueries.jsonSerializerSettings);
                // Only the payload is copied from the parsed object into a fresh response object,
                // and the checks and return value below read from that copy.
                ProductSearchResponse productSearchResponse = new ProductSearchResponse();
                productSearchResponse.payload = deserializedObject.payload;
                // A missing payload or product container is logged and gives null.
                if (productSearchResponse.payload == null || productSearchResponse.payload.product == null)
                {
                    Debug.LogWarning("<color=orange>Something went wrong with deserializing</color>");
                    return null;
                }
                else
                {
                    // The count is logged only after both payload levels are known to be non-null.
                    Debug.Log(string.Format("Found {0} products",
                        productSearchResponse.payload.product.product.Length));
                }
                return productSearchResponse.payload.product.product;
            }

            return null;
        }

        public async Task<SeriesResult[]> SearchSeriesAsync(string token, string query)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            string URI = ApiConfig.API_PRODUCT_SERIES_SEARCH_URI;
            // Uses the same draft mapping as the product search, applied here to the series search
            // endpoint.
            switch (RequestQueries.GetDraftOption())
            {
                case ShowDraftOptions.hide:
                    URI += "?draft=false";
                    break;
                case ShowDraftOptions.show:
                    URI += "?draft=null";
                    break;
                case ShowDraftOptions.showOnly:
                    URI += "?draft=true";
                    break;
            }

            var response = await POST(URI, query);
            if (!string.IsNullOrEmpty(response))
            {
                var deserializedObject =
                    JsonConvert.DeserializeObject<ProductSearchResponse>(response, RequestQueries.jsonSerializerSettings);
                // The null-conditional chain returns null when either the payload or its product
                // container is missing, without logging anything.
                return deserializedObject.payload?.product?.series;
            }

            return null;
        }

        /// <summary>
        /// Used as the page fetcher for SearchAllSeriesInCategory. The caller supplies the full
        /// URI, including any draft query, and gets back the whole container, whose series, count
        /// and options fields drive the paging.
        /// </summary>
        public async Task<ProductResponsePayload.ProductSearchContainer> SearchAsync(string token, string uri,
            string query)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            var response = await POST(uri, query);

            if (!string.IsNullOrEmpty(response))
            {
                var deserializedObject =
                    JsonConvert.DeserializeObject<ProductSearchResponse>(response, RequestQueries.jsonSerializerSettings);
                return deserializedObject.payload?.product;
            }

            return null;
        }


        public async Task<SeriesResult> GetSeriesAsync(string token, string seriesName)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The series name is formatted into the endpoint path first, and only then is the
            // draft query appended.
            string URI = string.Format(ApiConfig.API_PRODUCT_SERIES, seriesName);

            switch (RequestQueries.GetDraftOption())
            {
                case ShowDraftOptions.hide:
                    URI += "?draft=false";
                    break;
                case ShowDraftOptions.show:
                    URI += "?draft=null";
                    break;
                case ShowDraftOptions.showOnly:
                    URI += "?draft=true";
                    break;
            }
            
            var response = await GET(URI);

            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            else
            {
                var productResponse =
                    JsonConvert.DeserializeObject<ProductGetResponse>(response, RequestQueries.jsonSerializerSettings);
                // Only the first series in the response is returned.
                return productResponse.payload.product.series[0];
            }
        }

        /// <summary>
        /// Collects every series in a category by requesting one page after another until a stop
        /// condition is met. The result keeps server order and includes all pages fetched before
        /// the stop.
        /// </summary>
        public async Task<SeriesResult[]> SearchAllSeriesInCategory(string token, string categoryId)
        {
            bool AllSeriesRecorded = false;
            List<SeriesResult> seriesResults = new List<SeriesResult>();
            // Starts at offset 0, and each following page uses the offset that the server reported
            // back.
            long offset = 0;
            string uri = ApiConfig.API_PRODUCT_SERIES_SEARCH_URI;

            switch (RequestQueries.GetDraftOption())
            {
                case ShowDraftOptions.hide:
                    uri += "?draft=false";
                    break;
                
                case ShowDraftOptions.show:
                    uri += "?draft=null";
                    break;
                
                case ShowDraftOptions.showOnly:
                    uri += "?draft=true";
                    break;
            }

            do
            {
                // Each page's query body is built from the category id and the current offset.
                string query = RequestQueries.SeriesSearchUnfilteredByCategoryIDs(categoryId, offset);

                // SearchAsync returns null when the response is empty. That ends the loop with the
                // series gathered so far.
                var payload = await SearchAsync(token,uri, query);
                if (payload == null)
                {
                    break;
                }

                // An empty or missing series array marks the end of the loop, but the offset check
                // below still runs for this page.
                if (payload.series == null || payload.series.Length == 0)
                {
                    AllSeriesRecorded = true;
                }
                else
                {
                    foreach (var series in payload.series)
                    {
                        seriesResults.Add(series);
                    }
                }
                

                // The server's count is compared with its reported offset. For example, count 50
                // with offset 20 sets the next request to offset 20, while count 50 with offset 50
                // stops the loop.
                if (payload.count > payload.options.offset)
                {
                    offset = payload.options.offset;
                }
                else
                {
                    AllSeriesRecorded = true;
                }
            } while (!AllSeriesRecorded);



            return seriesResults.ToArray();
        }

        public async Task<SeriesResult> GetSeriesDraftAsync(string token, string seriesDraftId,
            CancellationToken ct)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // This uses the PIM draft endpoint and a PimGetResponse, and adds no draft query.
            var response = await GET(string.Format(ApiConfig.API_PIM_SERIES_DRAFT, seriesDraftId));
            if (!string.IsNullOrEmpty(response))
            {
                var productResponse =
                    JsonConvert.DeserializeObject<PimGetResponse>(response, RequestQueries.jsonSerializerSettings);
                // The first series in the PIM payload is returned.
                return productResponse.payload.pim.series[0];
            }

            return null;
        }

        /// <summary>
        /// Organize the product results into matching series. So each series has a list of compatible products.
        /// </summary>
        /// <returns>The series result with all the compatible products.</returns>
        public async Task<Dictionary<SeriesResult, ProductResult[]>> OrganizeProductsBySeriesResultAsync(string token, ProductResult[] products, CancellationToken ct)
        {
            // Groups the products by series key first, so each distinct series is fetched only
            // once.
            var ProductsSortedBySeries = OrganizeProductsBySeriesNumber(products);

            Dictionary<SeriesResult, ProductResult[]> series = new Dictionary<SeriesResult, ProductResult[]> ();

            int index = 0;

            // Series are fetched one after another, and each await finishes before the next
            // request starts.
            foreach (var productGroup in ProductsSortedBySeries)
            {
                index++;
                // The group's string key is passed as the series name. A null result means the
                // server returned an empty response for that series.
                var temp = await GetSeriesAsync(token, productGroup.Key);
                if (temp != null)
                {
                    // The dictionary is keyed by the SeriesResult objects returned from each
                    // fetch.
                    series.Add(temp, productGroup.Value);
                }
                else
                {
                    Debug.LogWarning($"Series {productGroup.Key} with {productGroup.Value.Length} products doesn't exist on server! ");
                }
                
                // Updates the catalog loading screen after every group, whether or not its series
                // was found. For example, the third of ten groups shows 3/10.
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(
                    $"Getting customization options for products \n<color=#0077AD>{index}</color>/{ProductsSortedBySeries.Count}\nWe thank you for your patience");
            }

            return series;
        }

        /// <summary>
        /// Groups the products by series, with each product's series converted to a string as the
        /// key. Products in a group keep the order they had in the input array.
        /// </summary>
        public Dictionary<string, ProductResult[]> OrganizeProductsBySeriesNumber(ProductResult[] products)
        {
            Dictionary <string, ProductResult[]> Series = new Dictionary<string, ProductResult[]>();
            
            for (int i = 0; i < products.Length; i++)
            {
                List<ProductResult> tempProducts = new List<ProductResult>();
                // Scans from the current index onward, so each group is collected starting from
                // the first product that has that series.
                for (int j = i; j < products.Length; j++)
                {

                    if(products[i].series == products[j].series)
                    {
                        tempProducts.Add(products[j]);
                    }
                }

                // Only the first occurrence of a series adds an entry, and later occurrences are
                // skipped. For example, series A, B, A at indexes 0, 1 and 2 gives A mapped to
                // products 0 and 2, and B mapped to product 1.
                if (!Series.ContainsKey(products[i].series.ToString()))
                {
                    Series.Add(products[i].series.ToString(),tempProducts.ToArray());
                }
            }

            return Series;
        }

        
        public async Task<MatchProductResult> MatchProductAsync(string seriesId, string create, string token, string query, CancellationToken ct)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The series id and the create argument fill the match endpoint format, and the query
            // is sent as the POST body.
            var response = await POST(string.Format(ApiConfig.API_MATCH_PRODUCT, seriesId, create), query);


            await new WaitForEndOfFrame();

            if (!string.IsNullOrEmpty(response))
            {
                var productResponse =
                    JsonConvert.DeserializeObject<MatchProductResponse>(response, RequestQueries.jsonSerializerSettings);
                // Returns the matched product from the response payload.
                return productResponse.payload.product;
            }

            return null;
        }

        public async Task<CategoryResult[]> GetCategoriesAsync(string token)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);

            // The categories endpoint takes no arguments and no draft query.
            var response = await GET(ApiConfig.API_PRODUCT_CATEGORIES_URI);

            if (!string.IsNullOrEmpty(response))
            {
                var deserializedPayload = JsonConvert.DeserializeObject<ProductGetResponse>(response, RequestQueries.jsonSerializerSettings);
                // Categories are read from the product section of the generic product response.
                return deserializedPayload.payload.product.productCategories;
            }

            return null;
        }

        public async Task<CategoryFilterResult[]> GetCategoryFilters(string token, string categoryID)
        {
            SetRequestHeader(RequestQueries.HEADER_CONTENT_TYPE, RequestQueries.CONTENT_TYPE_JSON);
            SetRequestHeader(RequestQueries.HEADER_APP_ID, ApiConfig.APP_ID);
            SetRequestHeader(RequestQueries.HEADER_TOKEN, token);
            // A null or empty response gives null.
            var response = await GET(string.Format(ApiConfig.API_PRODUCT_SPEC_PRODUCT_FILTERS, categoryID));
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            var deserializedObject =
                JsonConvert.DeserializeObject<ProductGetResponse>(response, RequestQueries.jsonSerializerSettings);
            // Filters come from the attributes array of the product payload.
            return deserializedObject.payload.product.attributes;
        }
    }
}
