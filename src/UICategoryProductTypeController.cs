/*
 * Represents a single product-type button: it shows the product type's name, can take a downloaded
 * texture as its tinted icon, and on click records an analytics event, sets the search screen's
 * primary filter to this category, and runs a category search with its id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UICategoryProductTypeController : MonoBehaviour
{
    public TextMeshProUGUI TMProlabel;
    public Image image;

    private CategoryResult.ProductType productType;

    /// <summary>
    /// Exposes the id as text, which is the key the tab controller uses to fetch this button's
    /// image.
    /// </summary>
    public string id{
        get { return productType.id.ToString(); }
    }

    public void SetProductType(CategoryResult.ProductType productType)
    {
        this.productType = productType;
        TMProlabel.text = productType.name;
    }

    public void SetImage(Texture2D imgRaw, Color imageColor)
    {
        Rect rect = new Rect(0, 0, imgRaw.width, imgRaw.height);
        // The sprite covers the whole texture, pivots on its centre and uses 100 pixels per unit.
        image.sprite = Sprite.Create(imgRaw, rect, new Vector2(.5f, .5f), 100);
        // The image colour tints the sprite, so the icon takes the category line colour.
        image.color = imageColor;
    }

    public void SearchProductType()
    {
        Debug.Log("Searching for category " + productType.name);
        AnalyticsManager.instance.recordEvent("Category Clicked", "Category", productType.name);
        UISearchFilter.FilterData filterData = new UISearchFilter.FilterData();

        filterData.filterTypeLabel = "Product Category";
        filterData.filterTypeValue = "Category";
        filterData.selectedFilterLabel = productType.name;
        filterData.selectedFilterValue = productType.id.ToString();

        // The filter label is set before the search runs, so the search screen shows this category
        // as its active filter.
        UIManager.Instance.uiProductCatalogManager.ProductSearch.primarySearchFilter.SetText(filterData);
        UIManager.Instance.uiProductCatalogManager.ProductSearch.SearchCategory(productType.id, true);
    }
}
