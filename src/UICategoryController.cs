/*
 * Drives one category tab: Init fills its labels and stores its product-type container and
 * controllers, and a click shows that container, asks the browse manager to hide every other tab,
 * and colours this tab as selected. On the first click only, it may download the category's images
 * and give each product-type button its texture. SetInactive restores the unselected look, and
 * ClearCategory destroys the tab together with its container.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UICategoryController : MonoBehaviour
{
    private Transform productTypesContainer;
    [SerializeField]
    private UICategoryProductTypeController[] productTypes;

    private bool firstTimeClicked = true;

    private CategoryResult categoryResult;

    public TextMeshProUGUI categoryLabel;
    public TextMeshProUGUI divisionNumberLabel;
    public Image VerticalDivider;

    public PaletteColor SelectedColor;
    public PaletteColor OriginalColor;
    public PaletteColor CategoryLinesColor;

    /// <summary>
    /// Colours are read from the white-label palette on each access.
    /// </summary>
    public Color selectedColor
    {
        get { return WhiteLabelConfig.GetColor(SelectedColor); }
    }

    public Color originalTextColor
    {
        get { return WhiteLabelConfig.GetColor(OriginalColor); }
    }

    public Color categoryLinescolor
    {
        get { return WhiteLabelConfig.GetColor(CategoryLinesColor); }
    }

    public void Init(CategoryResult categoryResult, Transform productTypesContainer, UICategoryProductTypeController[] productTypes)
    {
        categoryLabel.text = categoryResult.categoryType;
        categoryLabel.color = originalTextColor;
        // A division number of 8 shows as "Division 8".
        divisionNumberLabel.text = "Division " + categoryResult.divisionNumber;

        this.productTypesContainer = productTypesContainer;
        this.productTypes = productTypes;
        this.categoryResult = categoryResult;
    }

    public async void OnTabClicked()
    {
        // The container is shown before the frame wait so layout can run on it before the other
        // tabs are hidden.
        productTypesContainer.gameObject.SetActive(true);
        await new WaitForEndOfFrame();

        //Any other active tab!
        UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.ChangeTab(this);

        categoryLabel.color = selectedColor;
        VerticalDivider.color = selectedColor;

        if (firstTimeClicked)
        {
            // The flag is cleared before the download awaits, so a second click during the
            // download does not start another one.
            firstTimeClicked = false;

            if (UIManager.Instance.GetCategoryImages)
            {
                await UIManager.Instance.remoteDataService.DownloadCategoryImagesAsync(categoryResult);
                for (int i = 0; i < productTypes.Length; i++)
                {
                    // The lookup key is the product type's id as a string; product types with no
                    // downloaded image keep their current look.
                    Texture2D bitMapRaw = UIManager.Instance.remoteDataService.GetCategoryImage(productTypes[i].id);
                    if (bitMapRaw != null)
                        productTypes[i].SetImage(bitMapRaw, categoryLinescolor);
                }
            }
        }
    }

    public void ClearCategory()
    {
        // Destroy takes effect at the end of the frame, so the objects still exist for the rest of
        // the current frame.
        Destroy(this.productTypesContainer.gameObject);
        Destroy(this.gameObject);
    }

    public void SetInactive()
    {
        productTypesContainer.gameObject.SetActive(false);
        categoryLabel.color = originalTextColor;
        // The divider is made fully transparent rather than disabled, so it keeps its place in the
        // layout.
        VerticalDivider.color = new Color(1, 1, 1, 0f);
    }

}
