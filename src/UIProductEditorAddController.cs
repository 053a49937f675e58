/*
 * An "Add <category>" button built from a MissingResponse. Init resolves the category name, taken
 * from the response when the id is -1 and otherwise from the category browse manager, and keeps
 * the response. On click, guests are stopped unless legacy guest login is enabled, the pending
 * product replacement is cleared, and the response's filters go to
 * DrawingEditorManager.ValidateDrawing if they format to a non-null query.
 */
using TMPro;
using Newtonsoft.Json;
using UnityEngine;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UIProductEditorAddController : MonoBehaviour
{
    public TextMeshProUGUI AddText;

    private UIProductEditorControllerManager controllerManager;
    [TextArea]
    private string missingFilterAsString;

    private MissingResponse missingFilter;
    public MissingResponse MissingFilter
    {
        get
        {
            return missingFilter;
        }
    }

    private string categoryName;
    private long categoryId;
    public long CategoryId
    {
        get
        {
            return categoryId;
        }
    }

    public void Init(MissingResponse missingResult, UIProductEditorControllerManager manager)
    {
        categoryId = missingResult.category.id;
        // An id of -1 means the name comes directly from the response instead of the category
        // list.
        if (categoryId == -1)
        {
            categoryName = missingResult.category.name;
        }
        else
        {
            categoryName = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(categoryId);
        }
        missingFilterAsString = JsonConvert.SerializeObject(missingResult);
        AddText.text = "Add\n" + categoryName;
        missingFilter = missingResult;
        controllerManager = manager;
    }

    public void OnClicked()
    {
        if (DorratecApplication.IsGuest && !DorratecApplication.UseLegacyGuestLogin)
            return;

        // Reset product to replace if clicking this add button
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productToReplace = null;

        // Use this filter and add item. Double check if filter is valid (there should be one, as it comes from the server)
        var filters = DORRATEC.NetworkService.RequestQueries.FormatSearchFilters(missingFilter.filters);
        // The formatted result is only checked for null. ValidateDrawing receives the unformatted
        // filters.
        if (filters == null)
        {
            return;
        }
        DrawingEditorManager.Instance.ValidateDrawing(missingFilter.filters, categoryName, categoryId);
    }
}
