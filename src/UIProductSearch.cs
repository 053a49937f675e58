/*
 * Drives the product catalog's search panel. It turns search-bar input, category picks and drawing
 * validation into queries for the ProductSearch component, then reacts to that component's events
 * by showing loading, results, filter breadcrumbs or an error panel. Entry points such as
 * SearchBarInputChanged, SearchCategory and ValidateDrawingSearch record the last query, type and
 * category id, and reset the shared results and filter UI held by UIManager. They may await a
 * remote ValidateDrawing call to turn missing-product filters into a query, then call
 * search.StartSearch and load category filters. The ProductSearch events subscribed in OnEnable
 * route back into SetStartSearchUI, the Display methods, the SearchException methods and
 * EndSearch, which closes the loading screen and revalidates filters. Several async methods write
 * the last-search fields, and only SearchBarInputChanged checks after its await whether a newer
 * search replaced its own.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

/// <summary>
/// Must sit on a GameObject that also has a LayoutElement, because Awake fetches it and the
/// breadcrumb methods toggle it without a null check.
/// </summary>
public class UIProductSearch : MonoBehaviour
{
	/// <summary>
	/// Source of the search events handled here and the target of every StartSearch and
	/// CancelSearch call. Assign it in the Inspector, because OnEnable subscribes to it right away.
	/// </summary>
	public ProductSearch search;

	[Header("Search Filters")]
	[Space(10f)]
	public UISearchFilter primarySearchFilter;
	/// <summary>
	/// Parent transform for the breadcrumb instances created by AddSearchBreadcrumUI.
	/// </summary>
	public ContentSizeFitter searchFiltersLayoutGroup;
	public GameObject searchFilterPrefab;

	[Header("Search Bar")]
	[Space(10f)]
	public TMP_InputField inpfSearchBarContents;
	public GameObject tmpSearchTypeDropdown;
	public I2.Loc.Localize searchBarPlaceholderLocalize;

	[Header("Display results found")]
	[Space(10f)]
	public TextMeshProUGUI tmpSearchCount;

	/// <summary>
	/// After a bar search this holds the trimmed search-bar text. ValidateDrawingSearch and Drawing
	/// results store the built request query here instead, and SearchTypeChanged and
	/// DisplayCategoryBrowser clear it.
	/// </summary>
	public string LastSearchQuery
	{
		get { return lastSearchQuery; }
	}
	private SearchType lastSearchType;
	public SearchType LastSearchType
	{
		get { return lastSearchType; }
	}
	private string lastSearchedCategory;
	public string LastSearchedCategory
	{
		get { return lastSearchedCategory; }
	}

	/// <summary>
	/// -1 means no category is selected, and RefreshCategorySearch does nothing while this is
	/// negative.
	/// </summary>
	public long LastSearchedCategoryId
	{
		get { return lastSearchedCategoryId; }
	}
	/// <summary>
	/// Cancelled, disposed and replaced only in ForceEndSearch.
	/// </summary>
	private CancellationTokenSource cts = new CancellationTokenSource();
	private string lastSearchQuery = "";
	private long lastSearchedCategoryId = -1;
	/// <summary>
	/// LayoutElement on this GameObject. It is disabled and then re-enabled a frame later around
	/// breadcrumb changes so the header layout recalculates.
	/// </summary>
	private LayoutElement searchLayoutGroup;

	/// <summary>
	/// Breadcrumbs currently shown. AddSearchBreadcrumUI keeps at most one per filterTypeValue and
	/// selectedFilterValue pair.
	/// </summary>
	private List<UISearchFilter> searchFilters = new List<UISearchFilter>();

	#region UI
	[Header("Status Sprites to display")]
	[Space(10f)]
	public List<SpriteStatus> statusSprites;
	/// <summary>
	/// These strings are used as localization terms, and each {placeholder} is filled by name. For
	/// example, {name} here matches the "name" parameter passed by SetStartSearchUI, and {search}
	/// in cantFindCat matches "search" in SearchBarInputChanged.
	/// </summary>
	private string searchProdInCat = "Searching for products in categories named {name}";
	private string sorry = "We're Sorry!";
	private string cantFindCat = "We can't seem to find any categories that match your search for {search}";
	private string searchProdNumber = "Search by product ti";
	private string searchProdSeries = "Search by product series or brand";
	private string searchProdCat = "Search by product category";
	/// <summary>
	/// Appended after the count in SetProductsAvailable.
	/// </summary>
	private I2.Loc.LocalizedString prodsAvailable = "125 Products Availab";
	private I2.Loc.LocalizedString productsString = "Products";
	private I2.Loc.LocalizedString categoriesString = "Categories";
	private I2.Loc.LocalizedString seriesString = "Series";
	/// <summary>
	/// {searchT} receives the type word chosen in SearchExceptionNoProducts, and {searchValue}
	/// receives the searched text.
	/// </summary>
	private string cantFindSearch = "We can't seem to find any {searchT} that match your search for {searchValue}";
	private I2.Loc.LocalizedString noString = "No";
	private string networkErrorString = "There was a network error searching for {searchValue} Check your internet connection and verison of DORRATEC";
	private string drawingComplete = "Drawing {drawingID} is Complete!";
	private string completeDrawingMessage = "This is a complete drawing. Click the check mark to finalize your changes and add it to your spec";
	/// <summary>
	/// Pairs a status key passed to SetSearchExceptionReporter, such as "nonet" or "complete", with
	/// the icon shown in the exception panel.
	/// </summary>
	[System.Serializable]
	public class SpriteStatus
	{
		public string status;
		public Sprite icon;
	}
	#endregion

	/// <summary>
	/// The numeric values must match the order of the search-type dropdown, because
	/// SearchTypeChanged casts the selected index straight to this enum.
	/// </summary>
	public enum SearchType
	{
		Product = 0,
		Series = 1,
		Category = 2,
		/// <summary>
		/// Has no branch in SearchBarInputChanged or SearchTypeChanged. lastSearchType becomes
		/// Drawing through ValidateDrawingSearch.
		/// </summary>
		Drawing = 3,
	}

	/// <summary>
	/// Every handler added here is removed in OnDisable. Keep the two lists matched, or a disabled
	/// panel keeps reacting to search events and re-enabling adds a duplicate handler.
	/// </summary>
	private void OnEnable()
	{
		search.OnNewSearchQued += SetStartSearchUI;
		search.OnSearchResultsEmpty += SearchExceptionNoProducts;
		search.OnSearchResultsFail += SearchExceptionBadConnection;
		search.OnDrawingComplete += SearchExceptionDrawingComplete;
		search.OnProductSearchResultsFound += DisplayProductSearchResults;
		search.OnSeriesSearchResultsFound += DisplaySeriesSearchResults;
		search.OnSearchEnd += EndSearch;
	}

	private void OnDisable()
	{
		search.OnNewSearchQued -= SetStartSearchUI;
		search.OnSearchResultsEmpty -= SearchExceptionNoProducts;
		search.OnSearchResultsFail -= SearchExceptionBadConnection;
		search.OnDrawingComplete -= SearchExceptionDrawingComplete;
		search.OnProductSearchResultsFound -= DisplayProductSearchResults;
        search.OnSeriesSearchResultsFound -= DisplaySeriesSearchResults;
		search.OnSearchEnd -= EndSearch;
	}

    void Awake()
	{
		// Shows the category label with no value on the primary breadcrumb at start.
		// SearchTypeChanged and ForceEndSearch restore the same default.
		UISearchFilter.FilterData filterData = new UISearchFilter.FilterData();
		filterData.filterTypeLabel = "Product Category";
		filterData.filterTypeValue = "Category";
		primarySearchFilter.SetText(filterData);
		tmpSearchCount.text = string.Empty;
        searchLayoutGroup = GetComponent<LayoutElement>();
    }

	/// <summary>
	/// Product and Series searches start immediately. A Category search resolves the text to
	/// category ids, awaits ValidateDrawing for the current drawing, and only then starts, so the
	/// primary breadcrumb update and filter reset at the end run after that await.
	/// </summary>
	public async void SearchBarInputChanged(string searchBarContents)
	{
		// Only spaces are trimmed, so "  A12 " becomes "A12" and retyping surrounding spaces does
		// not repeat the same search.
		searchBarContents = searchBarContents.Trim(' ');
		// Identical text with the same type is ignored. SearchTypeChanged clears lastSearchQuery,
		// so switching back to an earlier type and entering the same text still searches.
		if (lastSearchQuery == searchBarContents && lastSearchType == searchType)
		{
			return;
		}

		// Input that is empty after trimming leaves the previous search and its state in place.
		if (string.IsNullOrEmpty(searchBarContents))
		{
			return;
		}
		

		lastSearchQuery = searchBarContents;
		lastSearchType = searchType;
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();

		UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
		primaryFilterData.selectedFilterLabel = lastSearchQuery;
		primaryFilterData.selectedFilterValue = lastSearchQuery;
		// Each branch below overwrites this. For Drawing no branch runs, so the enum name stays as
		// the value.
		primaryFilterData.filterTypeValue = searchType.ToString();

        if (searchType == SearchType.Product)
        {
            // Category state is cleared after starting, so RefreshCategorySearch does nothing
            // until a category is searched again.
            search.StartSearch(lastSearchQuery, SearchType.Product, RequestQueries.ProductSearchByNumber(lastSearchQuery,true), GetDefaultSearchFilters());
            lastSearchedCategory = null;
			lastSearchedCategoryId = -1;
			primaryFilterData.filterTypeLabel = "Product Number";
			primaryFilterData.filterTypeValue = "Product";
			UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(true);

        }else if (searchType == SearchType.Series)
        {
            search.StartSearch(lastSearchQuery, SearchType.Series, RequestQueries.SeriesSearchByName(lastSearchQuery,true), GetDefaultSearchFilters());
            lastSearchedCategory = null;
			lastSearchedCategoryId = -1;
			primaryFilterData.filterTypeLabel = "Series Name";
			primaryFilterData.filterTypeValue = "Series";
			UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(false);
        }else if (searchType == SearchType.Category)
        {
            // GetCategoryID maps the typed name to ids, and only the first id drives the
            // validation and search below.
            long[] categoryIDs = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryID(searchBarContents);
			primaryFilterData.filterTypeLabel = "Product Category";
			primaryFilterData.filterTypeValue = "Category";
			// With no match the loading screen is shown and then replaced at once, because
			// SetSearchExceptionReporter ends the search.
			if (categoryIDs.Length == 0)
			{
				SetStartSearchUI(searchBarContents, searchType, new List<UISearchFilter.FilterData>());
				SetSearchExceptionReporter(sorry, cantFindCat, "nocategory", "search", searchBarContents, null, null);
			}
			else
			{
				UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(2f, 4f);
				lastSearchedCategory = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryIDs[0]);
				lastSearchedCategoryId = categoryIDs[0];
				primaryFilterData.selectedFilterValue = lastSearchedCategoryId.ToString();
				string query = RequestQueries.SeriesSearchByCategoryIDs(categoryIDs[0].ToString(), GetDefaultCategorySearchFilters());

				// Validation here uses the live current drawing object, whereas SearchCategory
				// validates a copy.
				TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing = DrawingEditorManager.Instance.CurrentDrawing.drawing;
				SetStartSearchUI(lastSearchedCategory, searchType, GetDefaultSearchFilters());
				// The user can start another search during this await, and the check below drops
				// this result if the text or type changed meanwhile.
				var response = await UIManager.Instance.remoteDataService.ValidateDrawing(drawing, categoryIDs[0].ToString(), drawing.useAccessibilityStandard, false, false);
				// Every bar search sets lastSearchQuery before its own await, and
				// SearchTypeChanged or DisplayCategoryBrowser can clear it, so a different value
				// means this search is stale.
				if (lastSearchQuery != searchBarContents || lastSearchType != SearchType.Category)
				{
					// A cleared query starts no newer search, so nothing else closes the loading screen.
					if (string.IsNullOrEmpty(lastSearchQuery))
						UIManager.Instance.uiProductCatalogManager.EnableProductSearchLoadingScreen(false);
					return;
				}

				// Takes the first missing entry's filters without checking its category id.
				// Without them, the fallback query filters on category -1.
				if (response?.missing != null && response.missing.Length > 0 && response.missing[0]?.filters != null)
				{
					query = RequestQueries.CombineValidateFiltersWithCategoryFilters(response.missing[0].filters, GetDefaultCategorySearchFilters());
				}
				else
				{
					query = RequestQueries.FormatProductSearchByFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
				}

				search.StartSearch(searchBarContents, SearchType.Category, query, GetDefaultSearchFilters());
				// Passes skipSearch as false, the opposite of the Drawing result handlers.
				SetCategoryFilters(lastSearchedCategory, false);
			}
		}

		// Runs synchronously for Product and Series, and after the await for a found category. A
		// stale category search returns earlier and never reaches it.
		primarySearchFilter.SetText(primaryFilterData);
		UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();
	}


	private SearchType searchType = SearchType.Product;
	/// <summary>
	/// The primary breadcrumb returns to the empty category label whatever type is chosen.
	/// </summary>
	public void SearchTypeChanged(int selectedSearchType)
	{
		searchType = (SearchType)selectedSearchType;
		inpfSearchBarContents.text = string.Empty;
        lastSearchQuery = "";

        #region Search Type Dropdown
        if (searchType == SearchType.Product)
        {
            searchBarPlaceholderLocalize.Term = searchProdNumber;
        }else if (searchType == SearchType.Series)
        {
			searchBarPlaceholderLocalize.Term = searchProdSeries;
        }else if (searchType == SearchType.Category)
        {
			searchBarPlaceholderLocalize.Term = searchProdCat;
		}
        #endregion
        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.filterTypeLabel = "Product Category";
        primaryFilterData.filterTypeValue = "Category";
        primarySearchFilter.SetText(primaryFilterData);
    }

	//This displays the browser after the search bar is closed out
	public void DisplayCategoryBrowser()
	{
        // Making the browser the last sibling draws it above the results panel.
        UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.transform.SetAsLastSibling();
        primarySearchFilter.ClearValue();
        tmpSearchCount.text = string.Empty;
        lastSearchQuery = string.Empty;
        // Resetting to -1 makes RefreshCategorySearch a no-op until a new category search.
        lastSearchedCategoryId = -1;
        // The type dropdown comes back and the filters button hides, which reverses what the
        // Display methods do.
        tmpSearchTypeDropdown.SetActive(true);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();

        #region Search Type Dropdown Search Text
        if (searchType == SearchType.Product)
        {
            searchBarPlaceholderLocalize.Term = searchProdNumber;
        }
        else if (searchType == SearchType.Series)
        {
            searchBarPlaceholderLocalize.Term = searchProdSeries;
        }
        else if (searchType == SearchType.Category)
        {
            searchBarPlaceholderLocalize.Term = searchProdCat;
        }
        #endregion

        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
    }

    /// <summary>
    /// SearchExceptionNoProducts passes the localized "No" here, so the line reads that word
    /// followed by the products-available term.
    /// </summary>
    public void SetProductsAvailable(string productsAvailable)
	{
		tmpSearchCount.text = productsAvailable + prodsAvailable;
	}

	#region Search Filters
	/// <summary>
	/// If the results display is visible, a click raises filter options from sibling index 0 to the
	/// top, and a later click closes the window. If it is hidden, the display is made visible and
	/// interactive, the camera is told the right panel changed, and filter options go on top.
	/// </summary>
	public void ToggleSearchFilterPannel()
	{
		if (UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha == 1)
		{
			//pannel is open
			if (UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.GetSiblingIndex() == 0)
			{
				UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsLastSibling();
			}
			else
			{
				UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
			}
		}
		else
		{
			UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 1;
			UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = true;
			UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = true;
			DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(false);
			UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// A breadcrumb whose type value and selected value both equal an existing one is ignored. For
	/// example, a second "dorratecData" / "Show Dorratec Data" pair adds nothing.
	/// </summary>
	public async void AddSearchBreadcrumUI(UISearchFilter.FilterData filterData)
	{
        if (searchFilters.Find(x => x.filterData.filterTypeValue == filterData.filterTypeValue &&
            x.filterData.selectedFilterValue == filterData.selectedFilterValue) != null)
        {
            return;
        }

        UISearchFilter newSearchFilter = Instantiate(searchFilterPrefab, searchFiltersLayoutGroup.transform).GetComponent<UISearchFilter>();

		newSearchFilter.filterData = filterData;
        newSearchFilter.SetText(filterData);
		newSearchFilter.SetUpImages();

        searchFilters.Add(newSearchFilter);
        // Turning the LayoutElement off and back on after the end of the frame makes the header
        // layout recompute with the new breadcrumb.
        searchLayoutGroup.enabled = false;
        await new WaitForEndOfFrame();
        searchLayoutGroup.enabled = true;
	}

	/// <summary>
	/// If the bar text equals the filter's type value, SearchTypeChanged is rerun with the current
	/// type to clear the bar. Then the first breadcrumb matching both values is removed.
	/// </summary>
	public void RemoveSearchFilterUI(UISearchFilter.FilterData filterData)
	{
        if(inpfSearchBarContents.text == filterData.filterTypeValue)
        {
			SearchTypeChanged((int)searchType);
        }

		for (int i = 0; i < searchFilters.Count; i++)
		{
			if (searchFilters[i].filterData.filterTypeValue == filterData.filterTypeValue 
				&& searchFilters[i].filterData.selectedFilterValue == filterData.selectedFilterValue)
			{
				// Returning right away matters because the overload shrinks the list being
				// indexed.
				RemoveSearchFilterUI(searchFilters[i]);
                return;
			}
		}
	}

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so refreshSearchFiltersHeader
    /// re-enables the LayoutElement one frame later, after the child is gone.
    /// </summary>
    public void RemoveSearchFilterUI(UISearchFilter filter)
    {
        searchLayoutGroup.enabled = false;
        searchFilters.Remove(filter);
        Destroy(filter.gameObject);
        Debug.Log("Removed filter from productSearc");
        StartCoroutine(refreshSearchFiltersHeader());
    }

	/// <summary>
	/// Destroys every breadcrumb and then clears the list. The primary search filter is a separate
	/// field and is left as it is.
	/// </summary>
	public void RemoveAllSearchBreadcrumUI()
    {
        searchLayoutGroup.enabled = false;
        for (int i = 0; i < searchFilters.Count; i++)
        {
            Destroy(searchFilters[i].gameObject);
        }

        searchFilters.Clear();
        StartCoroutine(refreshSearchFiltersHeader());
    }

	/// <summary>
	/// Waits for the end of the frame, then re-enables the LayoutElement that the remove methods
	/// disabled.
	/// </summary>
	IEnumerator refreshSearchFiltersHeader()
	{
        yield return new WaitForEndOfFrame();
        searchLayoutGroup.enabled = true;
    }

	#endregion

	#region Search Types
	/// <summary>
	/// Searches one category by id. With newSearch set, the drawing sent for validation has no
	/// products; otherwise it carries the current drawing's products. The response then chooses the
	/// query.
	/// </summary>
	public async void SearchCategory(long categoryNumber, bool newSearch)
	{
		lastSearchedCategoryId = categoryNumber;
		lastSearchType = SearchType.Category;
		lastSearchedCategory = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryNumber);

		UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
		primaryFilterData.selectedFilterLabel = lastSearchedCategory;
		primaryFilterData.selectedFilterValue = lastSearchedCategoryId.ToString();
		primaryFilterData.filterTypeValue = "Category";
		primaryFilterData.filterTypeLabel = "Product Category";
		primarySearchFilter.SetText(primaryFilterData);
		UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();
		tmpSearchTypeDropdown.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);

        string query = RequestQueries.FormatProductSearchByFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");

		TaltaTia.Remote.Types.SpecResult.SpecDrawing refDrawing = DrawingEditorManager.Instance.CurrentDrawing.drawing;
		// Copies the listed fields into a new object, so emptying products below leaves the
		// current drawing untouched. Any field not listed keeps its default on the copy.
		TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing = new TaltaTia.Remote.Types.SpecResult.SpecDrawing()
		{
			id = refDrawing.id,
			name = refDrawing.name,
			createdBy = refDrawing.createdBy,
			createdDate  = refDrawing.createdDate,
			description = refDrawing.description,
			doneBy = refDrawing.doneBy,
			modifiedBy = refDrawing.modifiedBy,
			mySqlId = refDrawing.mySqlId,
			note = refDrawing.note,
			useAccessibilityStandard = refDrawing.useAccessibilityStandard,
			products = refDrawing.products
		};

		if (newSearch)
		{
			drawing.products= new ProductResult[0];
		}
		Debug.Log("Searching for category using drawing " + drawing.id);

		Debug.Log($"Validating search for '{lastSearchedCategory}:{categoryNumber}' using drawing {JsonConvert.SerializeObject(drawing)}");
		var response = await DORRATEC.UIManager.Instance.remoteDataService.ValidateDrawing(drawing, categoryNumber.ToString(), drawing.useAccessibilityStandard, false, false);

		// When missing[0] has filters, the last missing entry whose category id equals
		// categoryNumber wins, and with no match the -1 fallback stays. Without filters or without
		// a response, accessibility-standard drawings get the fallback and all others get a series
		// search by category id.
		if (response!=null && response.missing.Length>0)
		{
			if (response?.missing[0]?.filters != null)
			{ 
				for (int i = 0; i < response.missing.Length; i++)
				{
					if (response.missing[i].category.id == categoryNumber)
					{
						query = RequestQueries.CombineValidateFiltersWithCategoryFilters(response.missing[i].filters, GetDefaultCategorySearchFilters());
					}
				}
			}
			else if(drawing.useAccessibilityStandard)
			{
				query = RequestQueries.FormatProductSearchByFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
			}
			else
			{
				query = RequestQueries.SeriesSearchByCategoryIDs(categoryNumber.ToString(), GetDefaultCategorySearchFilters());
            }
		}
		else
		{
			if (drawing.useAccessibilityStandard)
			{
				query = RequestQueries.FormatProductSearchByFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
			}
			else
			{
				query = RequestQueries.SeriesSearchByCategoryIDs(categoryNumber.ToString(), GetDefaultCategorySearchFilters());
			}
		}

		// StartSearch runs before SetStartSearchUI here, the reverse of the search-bar category
		// path.
		search.StartSearch(lastSearchedCategory, SearchType.Category, query, GetDefaultSearchFilters());
		SetCategoryFilters(lastSearchedCategory, false);
		SetStartSearchUI(lastSearchedCategory, SearchType.Category, GetDefaultSearchFilters());
	}

	/// <summary>
	/// Reruns the last category search with the drawing's products kept. It does nothing while the
	/// id is below zero.
	/// </summary>
	public void RefreshCategorySearch()
	{
		if (lastSearchedCategoryId < 0)
		{
			return;
		}
		SearchCategory(lastSearchedCategoryId, false);
	}

	/// <summary>
	/// A drawing with no products returns to the category browser and clears the add icons.
	/// Otherwise UpdateAddIcons supplies the category id, and SearchCategory runs with newSearch
	/// false, so validation sees the products.
	/// </summary>
	public async void ValidateDrawing(DrawingObject drawing)
	{
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();

		if (drawing.drawing.products.Length == 0)
		{
			DisplayCategoryBrowser();
			DrawingEditorManager.Instance.productEditorsUI.RemoveAllAddIcons();
            return;
        }
        long category = await DrawingEditorManager.Instance.productEditorsUI.UpdateAddIcons(drawing.drawing);
		SearchCategory(category,false);
	}

    /// <summary>
    /// The primary breadcrumb shows "Drawing &lt;name&gt;" with the drawing id as its value. The
    /// query starts as the category -1 fallback and is replaced by the filters of the missing entry
    /// whose category id equals categoryId, taking the last one if several match.
    /// </summary>
    public async void ValidateDrawingSearch(DrawingObject currentDrawing, SearchFilters filters, string category, long categoryId)
    {
		string drawingName = currentDrawing.drawing.name;
		string drawingID = currentDrawing.drawing.id;
        UIManager.Instance.uiProductCatalogManager.SearchResultsController.ResetResults();

        UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
        primaryFilterData.filterTypeLabel = "Matching Products";
        primaryFilterData.filterTypeValue = "Drawing";
        primaryFilterData.selectedFilterLabel = $"Drawing {drawingName}";
        primaryFilterData.selectedFilterValue = drawingID;
        primarySearchFilter.SetText(primaryFilterData);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ResetFilters();

        var response = await DORRATEC.UIManager.Instance.remoteDataService.ValidateDrawing(DrawingEditorManager.Instance.CurrentDrawing.drawing, categoryId.ToString(), DrawingEditorManager.Instance.CurrentDrawing.drawing.useAccessibilityStandard, false, false);
		string query = RequestQueries.FormatProductSearchByFilters("{ \"and\":[{\"category\":{\"eq\":-1}}]}");
		if (response != null && response.missing!=null && response.missing.Length>0)
		{
			if (response?.missing[0]?.filters != null)
			{
				for (int i = 0; i < response.missing.Length; i++)
				{
					if(response.missing[i].category.id == categoryId)
					{
			            query = RequestQueries.CombineValidateFiltersWithCategoryFilters(response.missing[i].filters, GetDefaultCategorySearchFilters());
					}
				}
			}
		}

		lastSearchType = SearchType.Drawing;
		lastSearchedCategory = category;
		lastSearchedCategoryId = categoryId;
		// Stores the built request string rather than typed text. DisplaySeriesSearchResults and
		// SearchExceptionNoProducts overwrite it the same way for Drawing results.
		lastSearchQuery = query;

		// The search is started as Category even though lastSearchType was just set to Drawing.
		search.StartSearch(category, SearchType.Category, query, GetDefaultSearchFilters());
		SetCategoryFilters(category, false);
	}

	/// <summary>
	/// Groups products by series number and shows one entry per series, so 12 products across 3
	/// series populate 3 entries. A null grouping leaves the UI unchanged. Clearing
	/// LastSeriesSearchResult keeps series data from an earlier search from being shown.
	/// </summary>
	public void DisplayProductSearchResults(string searchValue, SearchType searchType, ProductResult[] productResults, List<UISearchFilter.FilterData> filters)
	{
        Dictionary<string, ProductResult[]> results = UIManager.Instance.remoteDataService.OrganizeProductsBySeriesNumber(productResults);

		if (results == null)
			return;

		Debug.Log($"Found <color=#0077ad>{productResults.Length}</color> products converted into <color=#0077ad>{results.Count}</color> series\nSearch Type: {searchType}");

		UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastProductSearchResult = results;
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = null;
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.PopulateUI(results.Count);

        UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);
        tmpSearchTypeDropdown.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.InitBrandFilters();
    }

    /// <summary>
    /// For Drawing searches this also stores the query and reloads the category's filter options
    /// with skipSearch set to true.
    /// </summary>
    public void DisplaySeriesSearchResults(string searchValue, SearchType searchType, SeriesResult[] seriesResults, List<UISearchFilter.FilterData> filters, string query)
	{
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = seriesResults;

		Debug.Log($"Displaying {seriesResults.Length} series from the {searchType}:\"{searchValue}\" search with {filters.Count} filters");

		if (searchType == SearchType.Drawing)
		{
			lastSearchQuery = query;
			SetCategoryFilters(searchValue, true);
        }

		UIManager.Instance.uiProductCatalogManager.SearchResultsController.PopulateUI(seriesResults.Length);	
		UIManager.Instance.uiProductCatalogManager.FiltersButton.gameObject.SetActive(true);
		tmpSearchTypeDropdown.SetActive(false);
        UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.InitBrandFilters();
    }

	/// <summary>
	/// This is async void, so callers do not wait and the filter options arrive after the caller
	/// has returned. A non-empty name must resolve to at least one category id, because the first
	/// id becomes lastSearchedCategoryId.
	/// </summary>
	private async void SetCategoryFilters(string categoryName,bool skipSearch)
	{
		UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
		if (string.IsNullOrEmpty(categoryName))
		{
			UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(true, new CategoryFilterResult[0], skipSearch);
			return;
		}

		long[] categoryIDs = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryID(categoryName);

		lastSearchedCategory = categoryName;
		lastSearchedCategoryId = categoryIDs[0];

		List<CategoryFilterResult> categoryFilterResults = new List<CategoryFilterResult>();
		for (int i = 0; i < categoryIDs.Length; i++)
		{
			// Fetches filters one id at a time and skips ids that return null. Results are merged
			// without adding an entry the list already Contains.
			var filterResults = await DORRATEC.UIManager.Instance.remoteDataService.GetCategoryFiltersAsync(categoryIDs[i].ToString());
			if (filterResults == null) continue;
            foreach (var filter in filterResults)
			{
				if (!categoryFilterResults.Contains(filter))
				{
					categoryFilterResults.Add(filter);
				}
			}
        }

		UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.Init(false, categoryFilterResults.ToArray(), skipSearch);
	}

	#endregion

	#region Search Exceptions
	/// <summary>
	/// Cancels the running search, whose results are then never shown, and the current token, then
	/// swaps in a new source so later searches do not start out cancelled. Dispose must come after
	/// Cancel and EndSearch.
	/// </summary>
	public void ForceEndSearch()
	{
		search.CancelSearch();
		cts.Cancel();
		// Shows the category browser through UIManager's ProductSearch reference, before the
		// primary breadcrumb is reset below.
		UIManager.Instance.uiProductCatalogManager.ProductSearch.DisplayCategoryBrowser();
		UISearchFilter.FilterData primaryFilterData = new UISearchFilter.FilterData();
		primaryFilterData.filterTypeLabel = "Product Category";
		primaryFilterData.filterTypeValue = "Category";
		primarySearchFilter.SetText(primaryFilterData);
		// An empty filter list closes the loading screen and re-enables the search bar.
		EndSearch(new List<UISearchFilter.FilterData>());
		cts.Dispose();
		cts= new CancellationTokenSource();
    }

	/// <summary>
	/// Series and Drawing both report as series, Category as categories, and anything else as
	/// products. For Drawing searches the query is kept and category filters reload without
	/// starting a search.
	/// </summary>
	public void SearchExceptionNoProducts(string searchValue, SearchType searchType, string query)
	{
		string typeString = productsString;
		switch (searchType)
		{
			case SearchType.Category:
				typeString = categoriesString;
				break;
			case SearchType.Series:
				typeString = seriesString;
                break;
			case SearchType.Drawing:
				typeString = seriesString;
				break;
			default:
				typeString = productsString;
				break;
		}

		SetSearchExceptionReporter(sorry, cantFindSearch, "missingcategory", "searchT", typeString, "searchValue", searchValue);

        if (searchType == SearchType.Drawing)
        {
			lastSearchQuery = query;
            SetCategoryFilters(searchValue, true);
        }

        SetProductsAvailable(noString);
	}

	/// <summary>
	/// Uses the "nonet" icon and fills {searchValue} in the network error message.
	/// </summary>
	public void SearchExceptionBadConnection(string searchValue, SearchType searchType)
	{
		SetSearchExceptionReporter(sorry, networkErrorString, "nonet", "searchValue", searchValue, null, null);
	}

	/// <summary>
	/// Shows the completion message only when isComplete is true. false does nothing, not even
	/// closing the loading screen.
	/// </summary>
	public void SearchExceptionDrawingComplete(string drawingID, bool isComplete = true)
	{
        if (isComplete)
		{
			SetSearchExceptionReporter(drawingComplete, completeDrawingMessage, "complete", null, null, null, null);
		}
	}

	/// <summary>
	/// Shows the exception panel with an icon chosen by status key plus localized title and message
	/// terms, and fills at most two placeholders. The second placeholder is set only when the first
	/// is given. The panel always ends the search, so the loading screen closes.
	/// </summary>
	private void SetSearchExceptionReporter(string NoProductsFoundTitle, string NoProductsFoundMessage, string iconResult, string param = null, string paramValue = null, string param1 = null, string paramValue1 = null)
	{
        Sprite newSprite = ConvertStatus(iconResult);

        UIManager.Instance.uiProductCatalogManager.SearchIconDisplay.sprite = newSprite;
        UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterTitle.transform.parent.SetAsLastSibling();
		UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterTitle.Term = NoProductsFoundTitle;
		UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterDetails.Term = NoProductsFoundMessage;
		if (!string.IsNullOrEmpty(param))
		{
			UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterDetailsParams.SetParameterValue(param, paramValue, true);
			if (!string.IsNullOrEmpty(param1))
			{
				UIManager.Instance.uiProductCatalogManager.SearchExceptionReporterDetailsParams.SetParameterValue(param1, paramValue1, true);
			}
		}
        EndSearch(new List<UISearchFilter.FilterData>());
	}

    /// <summary>
    /// Returns the icon of the last entry whose status equals the key. If none matches, for example
    /// with an unlisted key, it returns statusSprites[0]'s icon.
    /// </summary>
    private Sprite ConvertStatus(string status)
	{
		Sprite value = statusSprites[0].icon;
        for (int i = 0; i < statusSprites.Count; i++)
		{
			if (status == statusSprites[i].status)
			{
				value = statusSprites[i].icon;
            }
		}

		return value;
	}
	#endregion

	/// <summary>
	/// SetStartSearchUI fills these placeholders with the "searchValue" parameter.
	/// </summary>
	private string searchProd = "Searching for products that contain {searchValue} We thank you for your patience";
	private string searchSeries = "Searching for series that contain {searchValue} We thank you for your patience";
	private string searchProdToAdd = "Searching for products to add to the drawing {searchValue} We thank you for your patience";
	/// <summary>
	/// Clears the previous series results and sets the loading message for the type with its
	/// placeholder. It then puts the results controller on top, shows the loading screen and makes
	/// the filters button non-interactable.
	/// </summary>
	public void SetStartSearchUI(string searchValue, SearchType searchType, List<UISearchFilter.FilterData> filters)
	{
		Debug.Log($"Initiating <color=#11E883>{searchType}</color> search for <color=#11E883>{searchValue}</color>");

		UIManager.Instance.uiProductCatalogManager.SearchResultsController.LastSeriesSearchResult = null;

		switch (searchType)
		{
			case SearchType.Product:
				UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(searchProd, 1, 5, "searchValue", searchValue, null,null);
				break;
			case SearchType.Series:
				UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(searchSeries, 1, 5, "searchValue", searchValue, null, null);
				break;
			case SearchType.Category:
				UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(searchProdInCat, 1, 5, "name", searchValue, null, null);
				break;
			case SearchType.Drawing:
                UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(searchProdToAdd, 1, 5, "searchValue", searchValue, null, null);
                break;
			default:
                break;
		}
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.transform.SetAsLastSibling();

		UIManager.Instance.uiProductCatalogManager.EnableProductSearchLoadingScreen(true);
		UIManager.Instance.uiProductCatalogManager.FiltersButton.interactable = false;
	}

	/// <summary>
	/// Closes the loading screen, re-enables the search bar, and hands the same filter list to both
	/// the results controller and the filter options for validation.
	/// </summary>
	private async void EndSearch(List<UISearchFilter.FilterData> filters)
	{
		Debug.Log("ending search");
		UIManager.Instance.uiProductCatalogManager.ProductSearchLoadingController.SetLog(1,1);

		UIManager.Instance.uiProductCatalogManager.EnableProductSearchLoadingScreen(false);
		inpfSearchBarContents.interactable = true;
		UIManager.Instance.uiProductCatalogManager.SearchResultsController.ValidateFilters(filters);
		UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.ValidateFilters(filters);
    }

    /// <summary>
    /// Returns a new list on each call, so callers may change it. It holds only the "Has Visuals"
    /// filter.
    /// </summary>
    public List<UISearchFilter.FilterData> GetDefaultSearchFilters()
	{
		return new List<UISearchFilter.FilterData>()
		{
			new UISearchFilter.FilterData()
			{
				filterTypeValue = "dorratecData",
				filterTypeLabel = "Has Visuals",
				selectedFilterLabel = "Show only options with visuals",
				selectedFilterValue = "Show Dorratec Data",
			}
		};
	}

	/// <summary>
	/// The same "Has Visuals" filter in category-filter form for RequestQueries. Its value strings
	/// match those in GetDefaultSearchFilters.
	/// </summary>
	public List<CategoryFilterResult> GetDefaultCategorySearchFilters()
	{
		return new List<CategoryFilterResult>()
		{
			new CategoryFilterResult()
			{
				label = "Has Visuals",
				value = "dorratecData",
				values = new AttributeFilterResult[]
				{
					new AttributeFilterResult()
					{
						value = "Show Dorratec Data",
						label = "Show only options with visuals",
					}
				}
			}
		};
	}
}
