/*
 * Holds the latest product or series search results and pages them across a fixed set of result
 * cards. It also turns the user's active filters into grouped queries that restart the search. The
 * mode depends on LastSeriesSearchResult: when it is null the product dictionary keys are paged,
 * otherwise the series list is. Init must run first to collect the cards, whose count sets the
 * page size. PopulateUI resets to the first page, and the paging buttons, brand sorting and
 * language changes all end in PopulateContainers, which also reapplies the selected card. Filter
 * edits go through FilterResults, which starts a new search rather than filtering locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia;
using TaltaTia.Remote.Types;
using Debug = UnityEngine.Debug;

public class UISearchResultsController : MonoBehaviour
{
    /// <summary>
    /// Keyed by product id; the keys are what gets paged in product mode, and each card receives
    /// that id's result array.
    /// </summary>
    public Dictionary<string, ProductResult[]> LastProductSearchResult = new Dictionary<string, ProductResult[]>();
    /// <summary>
    /// Null means product mode; any non-null array, even an empty one, switches every paging method
    /// to SeriesToDisplay.
    /// </summary>
    public SeriesResult[] LastSeriesSearchResult;

    /// <summary>
    /// The subset of LastProductSearchResult keys currently shown; SortByBrand narrows it, while
    /// PopulateUI and RefreshUI rebuild it from all keys.
    /// </summary>
    private List<string> ProductsToDisplay = new List<string>();

    [Header("Page Navigation")]
    public Button BtnNextPage;

    public Button BtnPreviousPage;
    public Button BtnFinalPage;
    public Button BtnFirstPage;
    public Texture2D PlaceHolderImage;
    public TextMeshProUGUI pageDisplay;

    private UISearchResultCard[] SearchResultsCards;

    private List<SeriesResult> SeriesToDisplay = new List<SeriesResult>();

    private List<UISearchFilter.FilterData> activeFilters = new List<UISearchFilter.FilterData>();
    /// <summary>
    /// This is the page size; reading it before Init has filled SearchResultsCards throws a
    /// NullReferenceException.
    /// </summary>
    private int cardCount => SearchResultsCards.Length;


    private int page;

    private int searchResults;
    private string selectedSeriesID;
    private LocalizedString valueOf = "{valueX} - {valueY} of {valueMax}";
    private LocalizedString showingString = "Showing {amount}";

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled controller stops redrawing on
        // language changes.
        LocalizationManager.OnLanguageChange += RefreshUI;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChange -= RefreshUI;
    }

    /// <summary>
    /// Must be called before any paging, since the cards found under the container fix the page
    /// size and their order fixes which card shows which result.
    /// </summary>
    public void Init(GameObject productSearchResultContainer)
    {
        SearchResultsCards = productSearchResultContainer.GetComponentsInChildren<UISearchResultCard>();
        foreach (var c in SearchResultsCards) c.Init();
    }


    public void PopulateUI(int searchResults)
    {
        // The count is kept for the available-products label and is not checked against the sizes
        // of the display lists.
        this.searchResults = searchResults;
        page = 0;
        if (LastSeriesSearchResult != null)
            SeriesToDisplay = new List<SeriesResult>(LastSeriesSearchResult);

        // Rebuilding from all keys discards any brand narrowing done earlier by SortByBrand.
        ProductsToDisplay = new List<string>(LastProductSearchResult.Keys);

        PopulateContainers(page);
        if (!string.IsNullOrEmpty(UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.filterData
                .selectedFilterValue))
        {
            // //Don't show for "Show All Results"
            UIManager.Instance.uiProductCatalogManager.ProductSearch.SetProductsAvailable(searchResults.ToString());
        }

        UIManager.Instance.uiProductCatalogManager.FiltersButton.interactable = true;
    }


    /// <summary>
    ///     Localization callback, do not call otherwise.
    /// </summary>
    private void RefreshUI()
    {
        // Same steps as PopulateUI except that page and searchResults are kept, so the user stays
        // on the current page after a language switch.
        if (LastSeriesSearchResult != null)
            SeriesToDisplay = new List<SeriesResult>(LastSeriesSearchResult);

        ProductsToDisplay = new List<string>(LastProductSearchResult.Keys);

        PopulateContainers(page);
        if (!string.IsNullOrEmpty(UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.filterData
                .selectedFilterValue))
        {
            // //Don't show for "Show All Results"
            UIManager.Instance.uiProductCatalogManager.ProductSearch.SetProductsAvailable(searchResults.ToString());
        }

        UIManager.Instance.uiProductCatalogManager.FiltersButton.interactable = true;
    }


    public void FinalPage()
    {
        int count;
        if (LastSeriesSearchResult == null)
            count = ProductsToDisplay.Count;
        else
            count = SeriesToDisplay.Count;

        // Zero-based index of the last page: 25 results over 10 cards gives (25 - 1) / 10 = 2.
        page = (count - 1) / cardCount;
        Debug.Log($"{count} results fits on {page} pages of {cardCount} cards");
        PopulateContainers(page);
    }

    public void NextPage()
    {
        // The field is not clamped here; this relies on PopulateContainers having disabled
        // BtnNextPage on the last page.
        page++;

        PopulateContainers(page);
    }

    public void PreviousPage()
    {
        page--;

        PopulateContainers(page);
    }

    public void FirstPage()
    {
        page = 0;
        PopulateContainers(page);
    }

    /// <summary>
    /// Hides every card, then shows only the slice starting at page * cardCount, sets the
    /// navigation buttons and the range label, and reapplies the selected highlight.
    /// </summary>
    public void PopulateContainers(int page)
    {
        int searchCount;
        if (LastSeriesSearchResult == null)
            searchCount = ProductsToDisplay.Count;
        else
            searchCount = SeriesToDisplay.Count;

        foreach (var t in SearchResultsCards) t.gameObject.SetActive(false);

        // A page starting past the end, such as page 3 with 25 results and 10 cards (25 < 30), is
        // drawn as page 0; only this parameter is reset, not the page field.
        if (searchCount < page * cardCount)
        {
            Debug.LogWarning($"Not enough product results for {page} pages! resetting page number");
            page = 0;
        }

        // First and previous stay disabled on page 0 so those buttons cannot push the page field
        // below zero.
        if (page == 0)
        {
            BtnPreviousPage.interactable = false;
            BtnFirstPage.interactable = false;
        }
        else
        {
            BtnPreviousPage.interactable = true;
            BtnFirstPage.interactable = true;
        }

        var productsIndex = page * cardCount;

        // Results left from this page's start; capped to cardCount below when more than a page
        // remains.
        var totalPageResults = searchCount - productsIndex;
        // Next and last are enabled only while more than one page's worth is left, so with 20
        // results and 10 cards, page 1 has exactly 10 left and disables them.
        if (cardCount < totalPageResults)
        {
            totalPageResults = cardCount;
            BtnNextPage.interactable = true;
            BtnFinalPage.interactable = true;
            pageDisplay.text = valueOf;
            pageDisplay.text = pageDisplay.text.Replace("{[valueX]}", (productsIndex + 1).ToString());
            pageDisplay.text = pageDisplay.text.Replace("{[valueY]}", (productsIndex + cardCount).ToString());
            pageDisplay.text = pageDisplay.text.Replace("{[valueMax]}", searchCount.ToString());
        }
        else
        {
            BtnNextPage.interactable = false;
            BtnFinalPage.interactable = false;

            pageDisplay.text = valueOf;
            pageDisplay.text = pageDisplay.text.Replace("{[valueX]}", (productsIndex + 1).ToString());
            // The last shown position: with 25 results, 10 cards and page 2, productsIndex 20 +
            // (24 % 10) + 1 gives 25.
            pageDisplay.text = pageDisplay.text.Replace("{[valueY]}",
                (productsIndex + (searchCount - 1) % cardCount + 1).ToString());
            pageDisplay.text = pageDisplay.text.Replace("{[valueMax]}", searchCount.ToString());
        }


        // Walks the whole key list counting positions and fills card index i - productsIndex only
        // for positions inside this page.
        if (LastSeriesSearchResult == null)
        {
            var i = 0;

            foreach (var id in ProductsToDisplay)
            {
                if (i >= productsIndex)
                {
                    var index = i - productsIndex;

                    if (index < totalPageResults)
                    {
                        SearchResultsCards[index].gameObject.SetActive(true);

                        SearchResultsCards[index]
                            .PopulateCard(id,
                                LastProductSearchResult[id]);
                    }
                }

                i++;
            }
        }
        else
        {
            var i = 0;
            // Gathers one text for all shown series so the page is logged in a single call.
            var str = "";

            foreach (var series in SeriesToDisplay)
            {
                //If we have skipped the amount of products its supposed to be at this point
                if (i >= productsIndex)
                {
                    var index = i - productsIndex;

                    //Check if we havent reached the maximum index.
                    if (index < totalPageResults)
                    {
                        SearchResultsCards[index].gameObject.SetActive(true);
                        SearchResultsCards[index].PopulateCard(series);
                        str +=
                            $"Displaying series {series.id}:{series.name} | dorratec data : {ProductUtils.hasUnityData(series)}";
                    }
                }

                i++;
            }

            Debug.Log(str);
        }

        // Reapplies the stored selected series id to every card after they have been refilled.
        UpdateSelectedCard(selectedSeriesID);
    }

    /// <summary>
    /// Replaces the breadcrumbs with one per filter; activeFilters now refers to the caller's list
    /// itself, not a copy, so later AddFilter or RemoveFilter calls change that list too.
    /// </summary>
    public void ValidateFilters(List<UISearchFilter.FilterData> filters)
    {
        UIManager.Instance.uiProductCatalogManager.ProductSearch.RemoveAllSearchBreadcrumUI();
        activeFilters = filters;
        for (var i = 0; i < activeFilters.Count; i++)
            UIManager.Instance.uiProductCatalogManager.ProductSearch.AddSearchBreadcrumUI(activeFilters[i]);
    }


    public void AddFilter(UISearchFilter.FilterData filterData)
    {
        // With no primary filter value, nothing is added and no search is started.
        if (string.IsNullOrEmpty(UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.filterData
                .selectedFilterValue))
            return;

        // A filter counts as a duplicate when both its type and selected value match;
        // FilterResults still runs for a duplicate.
        if (activeFilters.Find(x => x.filterTypeValue == filterData.filterTypeValue &&
                                    x.selectedFilterValue == filterData.selectedFilterValue) == null)
            activeFilters.Add(filterData);


        Debug.Log("Added filter: " + filterData.filterTypeValue + ":" + filterData.selectedFilterValue);
        FilterResults();
    }

    public void RemoveFilter(UISearchFilter.FilterData filterData)
    {
        Debug.Log("<color=red>Removing Filter:</color> " + filterData.filterTypeValue +
                  " <color=red>:</color> " + filterData.selectedFilterValue);
        // Matching is by type and value rather than by reference, so an equal FilterData from
        // elsewhere removes the stored one; the search reruns even when nothing was found.
        var removeFilter = activeFilters.Find(x => x.filterTypeValue == filterData.filterTypeValue &&
                                                   x.selectedFilterValue == filterData.selectedFilterValue);


        if (removeFilter != null)
            activeFilters.Remove(removeFilter);
        else
            Debug.LogWarning("<color=red>Filter Not Found</color>");

        Debug.Log("Removed filter: " + filterData.filterTypeValue + ":" + filterData.selectedFilterValue);
        FilterResults();
    }

    public void SetDefaultFilters()
    {
        // This replaces every active filter with the single "dorratecData" filter, which FilterResults
        // reads as the flag passed to the name and number searches.
        activeFilters.Clear();
        activeFilters.Add(new UISearchFilter.FilterData
        {
            filterTypeValue = "dorratecData",
            filterTypeLabel = "Has Visuals",
            selectedFilterLabel = "Show only options with visuals",
            selectedFilterValue = "Show Dorratec Data"
        });

        FilterResults();
    }

    /// <summary>
    /// Builds a query from the grouped filters and the last search's type, query and category, then
    /// restarts the search through ProductSearch; being async void, callers cannot await it or
    /// catch its exceptions.
    /// </summary>
    public async void FilterResults()
    {
        var searchFilter = UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter;
        var filtersSelected = SortFiltersIntoOrGroups();
        // This is true when the "dorratecData" default filter is active, and it is passed to the name
        // and number searches as their flag.
        var returnAllOption = filtersSelected.Find(x => x.value == "dorratecData") != null;

        var query = UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchQuery;
        var category = UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategory;

        // For drawing searches the stored query is JSON for a MissingResponse, whose filters are
        // merged with the selected groups into a category search.
        if (UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchType ==
            UIProductSearch.SearchType.Drawing)
        {
            var missingResponse = JsonConvert.DeserializeObject<MissingResponse>(query,
                RequestQueries.jsonSerializerSettings);

            if (missingResponse != null)
            {
                var missingFilterQuery = RequestQueries.CombineValidateFiltersWithCategoryFilters(
                    missingResponse.filters, filtersSelected);

                UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(category,
                    UIProductSearch.SearchType.Category, missingFilterQuery,
                    activeFilters);
            }
            else
            {
                Debug.LogWarning($"No valid filters found for {missingResponse}");
            }
        }
        else if (searchFilter.filterData.filterTypeValue != "Product")
        {
            //If we searched a series with categories and no results from filter
            if (!string.IsNullOrEmpty(category))
            {
                // Starts from a series query by category id, which the current drawing's
                // validation replaces if it reports missing filters.
                var seriesByCategoryFilterQuery = RequestQueries.SeriesSearchByCategoryIDs(
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategoryId.ToString(),
                    filtersSelected);

                var validateResult = await UIManager.Instance.remoteDataService.ValidateDrawing(
                    DrawingEditorManager.Instance.CurrentDrawing.drawing,
                    UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategoryId
                        .ToString(),
                    DrawingEditorManager.Instance.useAda,
                    false, false);

                // Only the first missing entry is checked for filters, but every entry whose
                // category id matches the last searched category overwrites the query, so the last
                // match wins.
                if (validateResult?.missing?.ElementAtOrDefault(0)?.filters != null)
                {
                    for (var i = 0; i < validateResult.missing.Length; i++)
                    {
                        if (validateResult.missing[i].category.id ==
                            UIManager.Instance.uiProductCatalogManager.ProductSearch.LastSearchedCategoryId)
                            seriesByCategoryFilterQuery = RequestQueries.CombineValidateFiltersWithCategoryFilters(
                                validateResult.missing[i].filters, filtersSelected);
                    }

                    Debug.Log($"Searching using ada filters: {seriesByCategoryFilterQuery}");
                }
                else
                {
                    // Without validation filters, a fixed category filter string is used instead.
                    seriesByCategoryFilterQuery = RequestQueries.FormatProductSearchByFilters(
                        "{ \"and\":[{\"category\":{\"eq\":-1}}]}");
                }


                UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(category,
                    UIProductSearch.SearchType.Category, seriesByCategoryFilterQuery,
                    activeFilters);

                UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(category,
                    UIProductSearch.SearchType.Category, activeFilters);
            }
            else
            {
                // With no category this is a series name search; returnAllOption carries the
                // default filter's flag.
                UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(category,
                    UIProductSearch.SearchType.Series, RequestQueries.SeriesSearchByName(query, returnAllOption),
                    activeFilters);
                UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(query,
                    UIProductSearch.SearchType.Series, activeFilters);
            }
        }
        else
        {
            // Product-type searches go by product number with the same flag.
            UIManager.Instance.uiProductCatalogManager.ProductSearch.search.StartSearch(category,
                UIProductSearch.SearchType.Product, RequestQueries.ProductSearchByNumber(query, returnAllOption),
                activeFilters);
            UIManager.Instance.uiProductCatalogManager.ProductSearch.SetStartSearchUI(query,
                UIProductSearch.SearchType.Product, activeFilters);
        }
    }

    /// <summary>
    /// Narrows the shown series or products to the brands selected in the active filters and
    /// redraws from page 0; with no brand filter it returns without changing anything.
    /// </summary>
    public void SortByBrand(SeriesResult[] seriesSearch = null)
    {
        //Sort by brando
        var resultCount = LastProductSearchResult.Count;
        // resultCount is the total shown in the label: the given series count in series mode, the
        // number of product ids otherwise.
        if (seriesSearch != null) resultCount = seriesSearch.Length;

        var FilterByBrands =
            SortFiltersIntoOrGroups()
                .FindAll(x => x.value == "brand");

        if (FilterByBrands.Count == 0)
        {
            return;
        }

        var filteredBrands = new List<string>();
        // Brand values are gathered from every brand group, skipping repeats.
        for (var f = 0; f < FilterByBrands.Count; f++)
        for (var i = 0; i < FilterByBrands[f].values.Length; i++)
            if (!filteredBrands.Contains(FilterByBrands[f].values[i].value))
                filteredBrands.Add(FilterByBrands[f].values[i].value);


        if (seriesSearch != null)
        {
            SeriesToDisplay = new List<SeriesResult>();
            // A series is kept once when its brand equals any selected brand; the given array also
            // becomes LastSeriesSearchResult, which puts paging into series mode.
            for (var i = 0; i < seriesSearch.Length; i++)
            for (var j = 0; j < filteredBrands.Count; j++)
                if (seriesSearch[i].brand == filteredBrands[j] && !SeriesToDisplay.Contains(seriesSearch[i]))
                    SeriesToDisplay.Add(seriesSearch[i]);
            Debug.Log(
                $"Set to display {SeriesToDisplay.Count}/{resultCount} series sorted by {filteredBrands.Count} brands");
            LastSeriesSearchResult = seriesSearch;
        }
        else
        {
            ProductsToDisplay = new List<string>();
            // A product id is kept when any of its results has a selected brand; the Contains
            // check prevents adding it twice.
            foreach (var product in LastProductSearchResult)
            for (var j = 0; j < product.Value.Length; j++)
            for (var i = 0; i < filteredBrands.Count; i++)
                if (product.Value[j].brand == filteredBrands[i] && !ProductsToDisplay.Contains(product.Key))
                    ProductsToDisplay.Add(product.Key);

            Debug.Log(
                $"Set to display {ProductsToDisplay.Count}/{resultCount} products sorted by {filteredBrands.Count} brands");
        }

        page = 0;
        // The label is the localized showing text followed by the shown and total counts.
        UIManager.Instance.uiProductCatalogManager.ProductSearch.SetProductsAvailable(
            (string)showingString + $"{ProductsToDisplay.Count + SeriesToDisplay.Count}/{resultCount}");

        PopulateContainers(page);
        // Both the filter options panel and this controller's breadcrumbs are resynced with
        // activeFilters.
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ValidateFilters(activeFilters);
        ValidateFilters(activeFilters);
    }

    /// <summary>
    /// Turns the flat filter list into one group per filter type, each holding its selected values,
    /// for the query builders; a null argument means activeFilters.
    /// </summary>
    public List<CategoryFilterResult> SortFiltersIntoOrGroups(
        List<UISearchFilter.FilterData> filtersToSort = null)
    {
        var sortedFilters = new List<CategoryFilterResult>();
        var filterList = filtersToSort ?? activeFilters;
        // Sorting by type puts same-type filters next to each other so one pass can group them:
        // brand:A, color:red, brand:B becomes brand[A, B] then color[red].
        var orderedFilterList = filterList.OrderBy(x => x.filterTypeValue).ToList();

        //Get all attributes from category filter and add them to LastProductSearchResult.CategoryFilters
        var currentCategory = string.Empty;
        var attributeGroup = new List<AttributeFilterResult>();
        for (var i = 0; i < orderedFilterList.Count; i++)
            if (currentCategory.CaseInsensitiveContains(orderedFilterList[i].filterTypeValue))
            {
                var attribute = new AttributeFilterResult();
                attribute.value = orderedFilterList[i].selectedFilterValue;
                attributeGroup.Add(attribute);
            }
            else
            {
                // Closes the previous group before starting a new one; ToArray copies, so clearing
                // attributeGroup next does not empty the stored group.
                if (currentCategory != string.Empty)
                {
                    var newCategoryGroup = new CategoryFilterResult();
                    newCategoryGroup.value = currentCategory;
                    newCategoryGroup.values = attributeGroup.ToArray();
                    sortedFilters.Add(newCategoryGroup);
                }

                currentCategory = orderedFilterList[i].filterTypeValue;
                attributeGroup.Clear();
                var attribute = new AttributeFilterResult();
                attribute.value = orderedFilterList[i].selectedFilterValue;
                attributeGroup.Add(attribute);
            }

        //add current/last category returns
        if (currentCategory != string.Empty)
        {
            // The loop only closes a group when a new type appears, so the last open group is
            // added here; an empty input returns an empty list.
            var newCategoryGroup = new CategoryFilterResult();
            newCategoryGroup.value = currentCategory;
            newCategoryGroup.values = attributeGroup.ToArray();
            sortedFilters.Add(newCategoryGroup);
        }

        return sortedFilters;
    }

    /// <summary>
    /// Clears the selection and the product results and sets LastSeriesSearchResult to null,
    /// returning paging to product mode; the display lists stay as they are until PopulateUI
    /// rebuilds them.
    /// </summary>
    public void ResetResults()
    {
        UpdateSelectedCard(null);
        LastProductSearchResult.Clear();
        LastSeriesSearchResult = null;
        for (var i = 0; i < SearchResultsCards.Length; i++) SearchResultsCards[i].SetImageToPlaceholder();
    }

    /// <summary>
    /// Stores the id so PopulateContainers can reapply it after each page change; null clears the
    /// selection.
    /// </summary>
    public void UpdateSelectedCard(string seriesID)
    {
        selectedSeriesID = seriesID;
        for (var i = 0; i < SearchResultsCards.Length; i++) SearchResultsCards[i].SetSelected(selectedSeriesID);
    }
}
