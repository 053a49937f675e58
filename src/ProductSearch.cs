/*
 * Queues product and series searches and runs them one at a time against the remote data service,
 * reporting each outcome through public Action events. StartSearch appends a request and starts
 * the Search loop if none is running. That loop always works on the newest queued request, and if
 * a newer one with a different type or query arrives during an await, it drops the stale result
 * and searches again. CancelSearch swaps the cancellation source, so a loop still awaiting sees
 * its captured token cancelled and returns without reporting. Drawing searches first validate the
 * current drawing and build their series filter from the validation response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;
using Newtonsoft.Json;
using System.Threading;
using static UISearchFilter;

public class ProductSearch : MonoBehaviour 
{
    /// <summary>
    /// True while a Search loop is running. It keeps StartSearch from starting a second loop, and
    /// it is cleared by the loop itself once it reports, or by CancelSearch.
    /// </summary>
    bool searchInProgress = false;
    
    public class SearchInfo
    {
        public string DisplayName;
        public UIProductSearch.SearchType SearchType;
        public string query;
        public List<FilterData> filters = new List<UISearchFilter.FilterData>();
    }

    /// <summary>
    /// Entries are only ever appended, and the loop reads only the last entry.
    /// </summary>
    public List<SearchInfo> SearchQue = new List<SearchInfo>();
    private CancellationTokenSource cts = new CancellationTokenSource();

    private static ProductSearch instance;
    public static ProductSearch Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<ProductSearch>();
            }
            return instance;
        }
    }

    /// <summary>
    /// OnSearchStart fires only when this call starts a new loop, after Search has run up to its
    /// first await. OnNewSearchQued fires on every call, so a search added while another is running
    /// raises only the latter.
    /// </summary>
    public void StartSearch(string searchValue, UIProductSearch.SearchType searchType, string query, List<FilterData> filters)
    {
        SearchQue.Add(new SearchInfo()
        {
            DisplayName = searchValue,
            SearchType = searchType,
            query = query,
            filters = filters
        });

        Debug.Log($"add search to que {searchType}:{searchValue}, \nquery: {query} | filter count: {filters.Count}");

        if (!searchInProgress)
        {
            searchInProgress = true;
            Search();
            OnSearchStart?.Invoke(searchValue,  searchType, filters);
        }

        OnNewSearchQued?.Invoke(searchValue, searchType, filters);
    }

    /// <summary>
    /// Cancels the running search, so its results are never reported; the next search starts a
    /// loop of its own.
    /// </summary>
    public void CancelSearch()
    {
        // The running loop holds the old token, so cancelling it before replacing the source makes
        // that loop return at its next cancellation check. Searches started afterwards take a
        // token from the fresh source.
        cts.Cancel();
        cts = new CancellationTokenSource();
        searchInProgress = false;
    }

    public Action<string, UIProductSearch.SearchType, List<FilterData>> OnSearchStart;
    public Action<string, UIProductSearch.SearchType, List<FilterData>> OnNewSearchQued;
    public Action<string, UIProductSearch.SearchType> OnSearchResultsFail;
    public Action<string, UIProductSearch.SearchType, string> OnSearchResultsEmpty;
    public Action<string, bool> OnDrawingComplete;
    public Action<string, DrawingSpecValidateResponse> OnDrawingValidate;
    public Action<string, UIProductSearch.SearchType, ProductResult[], List<FilterData>> OnProductSearchResultsFound;
    public Action<string, UIProductSearch.SearchType, SeriesResult[], List<FilterData>, string> OnSeriesSearchResultsFound;
    public Action<List<FilterData>> OnSearchEnd;

    /// <summary>
    /// Each pass captures the newest request and the current token and awaits the remote call. It
    /// returns if the token was cancelled, and loops with the new newest request if the queue's
    /// last entry changed type or query meanwhile. Otherwise it raises its result events and clears
    /// searchInProgress, which ends the loop after OnSearchEnd.
    /// </summary>
    private async void Search()
    {
        while (searchInProgress)
        {
            SearchInfo SearchData = SearchQue[SearchQue.Count - 1];

            // This token allows us to cancel the search
            var cancellationToken = cts.Token;

            // Product searches and non-drawing series searches report this raw query. A drawing
            // search replaces it with a product-search query built from the validation filters.
            string queryToSend = SearchData.query;

            //progress update code here:
            var progress = new Progress<int>(percent =>
            {
                //Update progress bar
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(percent, 100);
            });

            Debug.Log($"<color=#12D685>Searching Type: {SearchData.SearchType}</color>");
            switch (SearchData.SearchType)
            {
                // This branch handles every search type other than Product. Drawing validates
                // first, and the other types send the query straight to the series search.
                default:
                    SeriesResult[] seriesResults = null;

                    if (SearchData.SearchType == UIProductSearch.SearchType.Drawing)
                    {
                        Debug.Log("Validating Drawing " + SearchData.DisplayName + " with query " + SearchData.query);

                        DrawingSpecValidateResponse validateResponse = await UIManager.Instance.remoteDataService.ValidateDrawing(
                        DrawingEditorManager.Instance.CurrentDrawing.drawing,
                        "",
                        DrawingEditorManager.Instance.CurrentDrawing.drawing.useAccessibilityStandard,
                        false,
                        false);

                        string filterString = null;

                        // When the first missing entry carries filters, they are merged with the
                        // request's category filters for the series search. They are also
                        // serialized on their own into the product query that gets reported.
                        if (validateResponse?.missing[0]?.filters != null)
                        {
                            //Get category filters
                            List<CategoryFilterResult> categoryFilterResults = UIManager.Instance.uiProductCatalogManager.SearchResultsController.SortFiltersIntoOrGroups(SearchData.filters);
                            //Combine category filters with filters from the API
                            filterString = RequestQueries.CombineValidateFiltersWithCategoryFilters(validateResponse.missing[0].filters, categoryFilterResults, 0, 500);

                            Debug.Log("Drawing Filters are: " + filterString);

                            queryToSend = RequestQueries.FormatProductSearchByFilters(JsonConvert.SerializeObject(validateResponse.missing[0].filters, RequestQueries.jsonSerializerSettings), 0, 500);

                            //Search for products and categories that match the filters
                            seriesResults = await UIManager.Instance.remoteDataService.SearchSeriesAsync(filterString);
                        }
                        else
                        {
                            // Without filters no series search runs, so seriesResults stays null
                            // and the drawing is later reported through OnDrawingComplete with
                            // true rather than through a failure event.
                            queryToSend = RequestQueries.FormatProductSearchByFilters("{}", 0, 500);
                        }

                        // Raised before the cancellation and staleness checks, so listeners
                        // receive the validation even for a drawing search whose results are later
                        // dropped.
                        OnDrawingValidate?.Invoke(SearchData.DisplayName, validateResponse);

                        if (validateResponse?.missing[0]?.filters != null && seriesResults != null)
                        {
                            // The display name becomes the category name only when filters were
                            // found and the series search returned a non-null array.
                            SearchData.DisplayName = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(validateResponse.missing[0].category.id);
                        }
                    }
                    else
                    {
                        seriesResults = await UIManager.Instance.remoteDataService.SearchSeriesAsync(SearchData.query);
                    }

                    // SearchSeriesAsync is not given the token, so cancellation is seen only after
                    // it completes.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Staleness compares only type and query. A newer request that differs only in
                    // filters or display name counts as the same search and is not rerun.
                    if (SearchData.SearchType != SearchQue[SearchQue.Count - 1].SearchType || SearchData.query != SearchQue[SearchQue.Count - 1].query)
                    {
                        continue;
                    }

                    // A null result means failure, an empty array means no matches, and anything
                    // else is shown. Drawing searches also get OnDrawingComplete, with true only
                    // in the null case.
                    if (seriesResults == null)
                    {
                        if (SearchData.SearchType == UIProductSearch.SearchType.Drawing)
                        {
                            OnDrawingComplete?.Invoke(SearchData.DisplayName, true);
                        }
                        else
                        {
                            OnSearchResultsFail?.Invoke(SearchData.DisplayName, SearchData.SearchType);
                        }
                    }
                    else if (seriesResults != null && seriesResults.Length == 0)
                    {
                        OnSearchResultsEmpty?.Invoke(SearchData.DisplayName, SearchData.SearchType, queryToSend);

                        if (SearchData.SearchType == UIProductSearch.SearchType.Drawing)
                        {
                            OnDrawingComplete?.Invoke(SearchData.DisplayName, false);
                        }
                    }
                    else
                    {
                        Debug.Log("Show Series search results for search with Query\n" + queryToSend);

                        OnSeriesSearchResultsFound?.Invoke(SearchData.DisplayName, SearchData.SearchType, seriesResults, SearchData.filters, queryToSend);
                        
                        if (SearchData.SearchType == UIProductSearch.SearchType.Drawing)
                        {
                            OnDrawingComplete?.Invoke(SearchData.DisplayName, false);
                        }
                    }
                    seriesResults = null;
                    break;

                case UIProductSearch.SearchType.Product:
                    ProductResult[] results = null;

                    // The only remote call here that is given the token and the progress reporter.
                    results = await UIManager.Instance.remoteDataService.SearchProductsAsync(SearchData.query, cancellationToken,progress);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    if (SearchData.SearchType != SearchQue[SearchQue.Count - 1].SearchType || SearchData.query != SearchQue[SearchQue.Count - 1].query)
                    {
                        continue;
                    }

                    if (results == null)
                    {
                        OnSearchResultsFail?.Invoke(SearchData.DisplayName, UIProductSearch.SearchType.Product);
                    }
                    else if (results != null && results.Length == 0)
                    {
                        // The empty-result report carries the raw query here, while the series
                        // branch reports queryToSend.
                        OnSearchResultsEmpty?.Invoke(SearchData.DisplayName, UIProductSearch.SearchType.Product, SearchData.query);
                    }
                    else
                    {
                        OnProductSearchResultsFound?.Invoke(SearchData.DisplayName, UIProductSearch.SearchType.Product, results, SearchData.filters);
                    }
                    break;
            }

            // Reached only after results were reported, so the while condition then fails and the
            // loop exits. The continue paths skip this line and loop again.
            searchInProgress = false;
            OnSearchEnd?.Invoke(SearchData.filters);
        }
    }
}
