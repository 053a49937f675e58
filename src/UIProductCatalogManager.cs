/*
 * Holds Inspector references to the product catalog's search, loading cover, results, filter,
 * category browse and product detail panels, which other classes reach through
 * UIManager.Instance.uiProductCatalogManager. On Awake it hides the loading cover and initialises
 * the results controller with the card container.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DORRATEC;

public class UIProductCatalogManager : MonoBehaviour
{
    [Header("Product Search")]
    [Space(10)]
    public UIProductSearch ProductSearch;

    [Header("Search Loading Cover")]
    [Space(10)]
    public UIProductSearchLoadingController ProductSearchLoadingController;

    [Header("Search Results")]
    [Space(10)]
    public UISearchResultsController SearchResultsController;

    public GameObject SearchResultsCardContainer;

    public Image SearchIconDisplay;
    public Localize SearchExceptionReporterTitle;
    public Localize SearchExceptionReporterDetails;
    public LocalizationParamsManager SearchExceptionReporterDetailsParams;
    public UIFilterOptionManager SearchFilterOptions;

    public Button FiltersButton;

    [Header("Category Selection")]
    [Space(10)]
    public UICategoryBrowseManager CategoryBrowseManager;

    [Header("Product Details on the Right")]
    [Space(10)]
    public UIRightProductResultDisplay productSearchResultDisplay;

    private void Awake()
    {
        // The loading cover starts hidden. Later calls show or hide it by activating its
        // GameObject.
        EnableProductSearchLoadingScreen(false);

        SearchResultsController.Init(SearchResultsCardContainer);
    }

    public void EnableProductSearchLoadingScreen(bool enable)
    {
        ProductSearchLoadingController.gameObject.SetActive(enable);
    }
}
