/*
 * Shows a chosen series in the catalog's right-hand product panel and turns the user's option
 * choices into one product placed in a drawing. DisplayProduct stores the series and its viable
 * products. It splits the series attributes into fixed facts and selectable options, and hands the
 * options to productSeriesOptions. UpdateProductDisplay then resolves one product from the options
 * and fills the detail view. AddProductToDrawing and CreateNewDrawing resolve productToAdd the
 * same way, then either finish at once or wait on the shared warning popup, whose Continue event
 * runs the matching Complete method. The fields series, viableProductsInSeries, productToAdd and
 * productToReplace carry state between these calls, and the later methods read what DisplayProduct
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;
using ProductResult = TaltaTia.Remote.Types.ProductResult;

public class UIRightProductResultDisplay : MonoBehaviour
{
    [Header("Navigation Options")] [Space(10)]
    public Transform CloseButton;

    public Transform DrawingEditorNavigationOptions;
    public Transform RoomEditorNavigationOptions;
    public Button AddToDrawing;
    public Button AddToNewDrawing;

    [Header("Tabs")] [Space(10)] public UIProductDetailManager productDetailManager;
    public UISearchResultOptionsManager productSeriesOptions;
    public UiTabsSeriesAttributeController optionsTab;
    public UiTabsSeriesAttributeController featuresTab;

    [Header("Misc")] [Space(10)] public CanvasGroup canvasGroup;

    public Sprite missingImage;
    public GameObject warningPnl;
    public UIAttributeOptionsPrompt optionsPrompt;
    public TMP_InputField CategoryName;
    public GameObject discontinuedTag;
    /// <summary>
    /// Title and button text for the warning popup raised when the resolved product has no Unity
    /// asset data.
    /// </summary>
    private LocalizedString caution = "Caution";
    private LocalizedString continueText = "CONTINUE";

    /// <summary>
    /// Popup message used by AddProductToDrawing; reportToInfo below is the one used by
    /// CreateNewDrawing, and the two differ only in their contact line.
    /// </summary>
    private LocalizedString reportToSupport =
        "The selected product might not have proper assets associated. We are always updating records to keep up to date. Please check back at a later time or report missing asset to support@catalog.example. Thank you.";

    private LocalizedString reportToInfo =
        "The selected product might not have proper assets associated. We are always updating records to keep up to date. Please check back at a later time or report missing asset to info@catalog.example. Thank you.";

    /// <summary>
    /// Name and description pairs for series attributes that hold one value for the whole series.
    /// The list is rebuilt on each DisplayProduct and passed as productData in every detail
    /// display.
    /// </summary>
    private List<(string, string)> consistentSeriesAttributeData = new List<(string, string)>();

    [Header("Availability")] [Space(10)] public GameObject canadaFlagPanel;

    public GameObject unitedStatesFlagPanel;

    /// <summary>
    /// Products the current series can still yield. Set by DisplayProduct and replaced by
    /// UpdateProductDisplay when it is given new data.
    /// </summary>
    private ProductResult[] viableProductsInSeries;
    private SeriesResult series;
    /// <summary>
    /// When set, the option toggles start from this product, and CompleteAddProductToDrawing
    /// removes it from the drawing before adding the new product.
    /// </summary>
    public UIProductEditorController productToReplace = null;
    /// <summary>
    /// Set by AddProductToDrawing or CreateNewDrawing and read later by
    /// CompleteAddProductToDrawing, possibly only after the user continues past the warning popup.
    /// </summary>
    private ProductResult productToAdd = null;

    public void DisplayProduct(SeriesResult seriesResult, ProductResult[] products, Sprite image,
        UIProductEditorController productToReplace = null)
    {
        // A non-interactable canvas group means the panel was hidden by CloseWindow. This block
        // does the reverse: it restores the catalog's result panel canvas group and tells the
        // camera the right panel changed.
        if (!canvasGroup.interactable)
        {
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 1;
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = true;
            DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = true;
            DORRATEC.DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(false);
        }

        DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchFilterOptions.transform.SetAsFirstSibling();

        // The features tab is selected first, and the options tab replaces it below only when the
        // series has selectable attributes.
        featuresTab.TabClicked();

        viableProductsInSeries = products;
        series = seriesResult;
        // This overwrites any value given earlier through SetProductToReplace, including with null
        // when the argument is omitted.
        this.productToReplace = productToReplace;

        // A new list each call keeps attribute pairs from the previously shown series out of this
        // one.
        consistentSeriesAttributeData = new List<(string, string)>();

        // With no series, only the warning panel changes; the options, flags and discontinued tag
        // keep their previous state.
        if (series == null)
        {
            warningPnl.SetActive(true);
            return;
        }
        else
        {
            warningPnl.SetActive(false);
        }

        CategoryName.text = series.categoryName;

        List<TaltaTia.Remote.Types.SeriesAttributeData> AttributeOptionsList =
            new List<TaltaTia.Remote.Types.SeriesAttributeData>();

        //Extract Series specific attributes (same data for all products within the series)
        foreach (SeriesAttributeData sad in series.SeriesAttributesData())
        {
            // Attributes marked isAttribute are fixed for the series, so only the first value is
            // read; their values list must hold at least one entry.
            if (sad.isAttribute)
            {
                consistentSeriesAttributeData.Add((sad.name, sad.values[0].description));
            }
            else
            {
                // The remaining entries are selectable options, and Contains keeps an entry out if
                // the list already holds it by the type's equality.
                if (!AttributeOptionsList.Contains(sad))
                {
                    AttributeOptionsList.Add(sad);
                }
            }
        }

        if (AttributeOptionsList.Count > 0)
        {
            optionsTab.TabClicked();
        }


        // Passing the replaced product lets the options start from its current choices; without
        // one, null leaves them unset.
        if (productToReplace != null)
        {
            productSeriesOptions.DisplayProductOptions(AttributeOptionsList.ToArray(), series, viableProductsInSeries,
                productToReplace.Product);
        }
        else
        {
            productSeriesOptions.DisplayProductOptions(AttributeOptionsList.ToArray(), series, viableProductsInSeries, null);
        }


        // With no unavailability data, both flag panels are shown.
        if (seriesResult.unavailability == null || seriesResult.unavailability.container == null)
        {
            canadaFlagPanel.SetActive(true);
            unitedStatesFlagPanel.SetActive(true);
        }
        else
        {
            // Otherwise each flag panel is shown only when the unavailability country list holds
            // an entry with that panel's id.
            canadaFlagPanel.SetActive(seriesResult.unavailability.container.country
                .ToList().FindIndex(x => x.id == 6252001) > -1);
            unitedStatesFlagPanel.SetActive(seriesResult.unavailability.container.country
                .ToList().FindIndex(x => x.id == 6251999) > -1);
        }

        if (series.status == "discontinued")
            discontinuedTag.SetActive(true);
        else
            discontinuedTag.SetActive(false);
    }


    /// <summary>
    /// Call this after DisplayProduct, because DisplayProduct assigns productToReplace from its own
    /// argument.
    /// </summary>
    public void SetProductToReplace(UIProductEditorController productToReplace = null)
    {
        this.productToReplace = productToReplace;
    }


    /// <summary>
    /// This is async void, so callers cannot await it, and its exceptions do not reach them.
    /// Passing null keeps the current viable products.
    /// </summary>
    public async void UpdateProductDisplay(ProductResult[] newMatchProductData = null)
    {
        if (newMatchProductData != null)
        {
            viableProductsInSeries = newMatchProductData;
        }

        DORRATEC.UIProductDetailManager.ProductDetails productDetail = new DORRATEC.UIProductDetailManager.ProductDetails();
        // With no viable products, the view is filled from the series alone: "--" as the number,
        // the series price and the series cutsheet. Execution then still continues below with an
        // empty ProductResult, and a second DisplayProductDetail call follows.
        if (viableProductsInSeries == null || viableProductsInSeries.Length == 0)
        {
            // The cutsheet id stays empty when file, media or manufacturer_cutsheet is missing.
            string m_cutsheet = "";
            if (series.file != null && series.file.media != null && series.file.media.manufacturer_cutsheet != null)
            {
                m_cutsheet = series.file.media.manufacturer_cutsheet.fileId;
            }

            Texture2D texture = await DORRATEC.UIManager.Instance.remoteDataService.GetSeriesImageOutsideOfSpecAsync(series);

            if (texture != null)
            {
                // Texture to sprite
                Rect rec = new Rect(0, 0, texture.width, texture.height);
                // The sprite covers the whole texture, is pivoted at its centre and uses 100
                // pixels per unit, so a 200×100 texture becomes a 2×1 unit sprite.
                productDetail.img =
                    Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
            }
            else
            {
                productDetail.img = missingImage;
            }


            productDetail.prodTitle = series.description;
            productDetail.prodNo = "--";
            productDetail.manName = series.brand;
            productDetail.price = series.GetSeriesPrice();
            productDetail.productData = consistentSeriesAttributeData;
            productDetail.pdfId = m_cutsheet;
            productDetail.draft = series.draft;
            productDetail.hasDORRATECData = ProductUtils.hasUnityData(series);
            // seriesDraftId is filled only for draft series and is otherwise left at its default.
            if (series.draft)
            {
                productDetail.seriesDraftId = series.id.ToString();
            }


            productDetailManager.DisplayProductDetail(productDetail);
        }


        ProductResult product = new ProductResult();
        if (viableProductsInSeries != null && viableProductsInSeries.Length > 0)
        {
            // No toggle on means the options do not tell the viable products apart, so the best
            // default is taken from all of them.
            if (productSeriesOptions.GetAttributetogglesThatAreOn(true).Length == 0)
            {
                Debug.LogWarning(
                    $"<color=orange>Warning! Found {viableProductsInSeries.Length} viable products but no attribute differences! Check data for duplicates</color>\nDefault adding product <color=yellow>{ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries).productNumber}</color>");
                product = ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries);
            }
            else
            {
                // Otherwise the options decide. An empty match falls back to the best default of
                // all viable products rather than showing nothing.
                ProductResult[] productArray =
                    await productSeriesOptions.GetProductsBasedOnOptionsSelected(false);
                if (productArray.Length > 0)
                {
                    product = ProductUtils.GetBestDefaultProductInArray(productArray);
                }
                else
                {
                    Debug.LogWarning("No compatible products for the current selection!");
                    product = ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries);
                }
            }
        }


        Debug.Log(
            $"Updated product to <color=#ED9EEE>{product.id}</color> : <color=yellow>{product.productNumber}</color>");
        // The image is fetched for the resolved product, and a null texture shows missingImage.
        Texture2D productTexture =
            await DORRATEC.UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(product);

        if (productTexture != null)
        {
            // Texture to sprite
            Rect rec = new Rect(0, 0, productTexture.width, productTexture.height);
            productDetail.img =
                Sprite.Create(productTexture, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            productDetail.img = missingImage;
        }


        // Cutsheet and Revit file ids are chosen for the current localization language; a missing
        // file leaves that id as it was.
        if (series.file != null && series.file.media != null)
        {
            if (series.file.media.GetManufacturerCutsheetFile(LocalizationManager.CurrentLanguage) != null)
            {
                productDetail.pdfId = series.file.media
                    .GetManufacturerCutsheetFile(LocalizationManager.CurrentLanguage).fileId;
            }

            if (series.file.media.GetRevitFile(LocalizationManager.CurrentLanguage) != null)
            {
                productDetail.revitId = series.file.media.GetRevitFile(LocalizationManager.CurrentLanguage).fileId;
            }
        }


        // Title, number, price and draft flag come from the product, while the brand and fixed
        // attributes come from the series.
        productDetail.prodTitle = product.description;
        productDetail.prodNo = product.productNumber;
        productDetail.manName = series.brand;
        productDetail.price = product.price;
        productDetail.productData = consistentSeriesAttributeData;
        productDetail.draft = product.draft;
        productDetail.hasDORRATECData = ProductUtils.hasUnityData(product);

        // The draft id follows series.draft, whereas the draft flag above follows product.draft.
        if (series.draft)
        {
            productDetail.seriesDraftId = series.id.ToString();
        }

        productDetailManager.DisplayProductDetail(productDetail);
    }

    /// <summary>
    /// While the prompt is shown, the add buttons are disabled. For a discontinued series they stay
    /// disabled even after the prompt is hidden.
    /// </summary>
    public void ShowSelectProductPrompt(bool show)
    {
        if (show && series != null)
        {
            optionsPrompt.SetSeries(series.description, series.name, series.brand);
        }
        else if (show && series == null)
        {
            // Without a series, the prompt is cleared with empty strings rather than keeping the
            // previous series text.
            optionsPrompt.SetSeries("", "", "");
        }

        if (series != null && series.status == "discontinued")
            EnableAddToDrawingButton(false);
        else
            EnableAddToDrawingButton(!show);
        optionsPrompt.gameObject.SetActive(show);
    }


    /// <summary>
    /// With more than one viable product, the options pick the product unless no toggle is on. A
    /// single product is used directly, and if its id is 0 it is resolved again through the
    /// options. Example: three viable products with one toggle on go through
    /// GetProductsBasedOnOptionsSelected(true).
    /// </summary>
    public async void AddProductToDrawing()
    {
        productToAdd = null;
        if (viableProductsInSeries.Length > 1)
        {
            if (productSeriesOptions.GetAttributetogglesThatAreOn(true).Length == 0)
            {
                Debug.LogWarning(
                    $"<color=orange>Warning! Found {viableProductsInSeries.Length} viable products but no attribute differences! Check data for duplicates</color>\nDefault adding product <color=yellow>{ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries).productNumber}</color>");
                productToAdd = ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries);
            }
            else
            {
                productToAdd = ProductUtils.GetBestDefaultProductInArray(
                    await productSeriesOptions.GetProductsBasedOnOptionsSelected(true));
            }
        }
        else
        {
            productToAdd = ProductUtils.GetBestDefaultProductInArray(viableProductsInSeries);
            if (productToAdd != null && productToAdd.id == 0)
            {
                Debug.LogWarning("<color=orange>Product ID is 0!</color>");
                productToAdd = ProductUtils.GetBestDefaultProductInArray(
                    await productSeriesOptions.GetProductsBasedOnOptionsSelected(true));
            }
        }

        // A product with Unity data is added at once. Otherwise the popup's Continue event does
        // the adding, and its Closed event removes both handlers so repeated attempts do not stack
        // them.
        if (ProductUtils.hasUnityData(productToAdd))
        {
            CompleteAddProductToDrawing();
        }
        else
        { UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += CompleteAddProductToDrawing;
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeAddProductToDrawing;
            UIManager.Instance.warningPopUp.Init(caution, reportToSupport, continueText, true);
        }
    }


    protected void UnsubscribeAddProductToDrawing()
    {
        DORRATEC.UIManager.Instance.warningPopUp.OnWarningWindowContinue -= CompleteAddProductToDrawing;
        DORRATEC.UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeAddProductToDrawing;
    }


    /// <summary>
    /// The drawing is validated for the product's category and the ADA setting before anything is
    /// removed or added. A replaced product is removed first, so the new one takes its place.
    /// </summary>
    protected async void CompleteAddProductToDrawing()
    {
        await DORRATEC.UIManager.Instance.remoteDataService.ValidateDrawing(DrawingEditorManager.Instance.CurrentDrawing.drawing,
            productToAdd.category.ToString(),
            DrawingEditorManager.Instance.useAda, true);

        if (productToReplace != null)
        {
            DORRATEC.DrawingEditorManager.Instance.RemoveProductFromDrawing(productToReplace, productToReplace.Product, false);
        }

        // The series-level asset bundle is tried first, downloaded under the product and series
        // ids; when it loads, the product is added with it and the method returns.
        if (series != null && ProductUtils.hasUnityData(series))
        {
            string assetName = "";
            string assetVersion = "";
            assetName = series.file.unity.windows.assetBundle;
            assetVersion = series.file.unity.windows.assetBundleVersion;
            GameObject unityObject =
                await DORRATEC.UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToAdd.id.ToString(),
                    productToAdd.series.ToString(),
                    assetName, assetVersion);

            if (unityObject != null)
            {
                DORRATEC.DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToAdd, unityObject);
                productSeriesOptions.loadingPanel.SetActive(false);
                return;
            }
        }


        // This is reached when the series has no Unity data or its download returned null. The
        // product's own bundle is tried next, and its result is passed on even if null.
        if (ProductUtils.hasUnityData(productToAdd))
        {
            string assetName = "";
            string assetVersion = "";
            assetName = productToAdd.file.unity.windows.assetBundle;
            assetVersion = productToAdd.file.unity.windows.assetBundleVersion;
            GameObject unityObject =
                await DORRATEC.UIManager.Instance.remoteDataService.DownloadProductAssetAsync(productToAdd.id.ToString(),
                    productToAdd.series.ToString(),
                    assetName, assetVersion);
            DORRATEC.DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToAdd, unityObject);
        }
        else
        {
            // With no asset data at all, the product is added without a Unity object.
            DORRATEC.DrawingEditorManager.Instance.AddProductToCurrentDrawing(productToAdd);
        }

        // The loading panel, shown by the clicked search card, is hidden on both exit paths.
        productSeriesOptions.loadingPanel.SetActive(false);
    }

    /// <summary>
    /// In the drawing editor state this just adds to the current drawing. Otherwise it resolves a
    /// product like AddProductToDrawing and starts a new drawing, using the reportToInfo message
    /// when no Unity data exists.
    /// </summary>
    public async void CreateNewDrawing()
    {
        if (StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor))
        {
            AddProductToDrawing();
        }
        else
        {
            productToAdd = null;
            ProductResult[] productArray;

            if (viableProductsInSeries.Length > 1)
            {
                // The toggle query's result is not used here; only the options query on the next
                // line decides productArray.
                productSeriesOptions.GetAttributetogglesThatAreOn(true);
                productArray = await productSeriesOptions.GetProductsBasedOnOptionsSelected(true);
            }

            else
            {
                productArray = viableProductsInSeries;
            }

            productToAdd = ProductUtils.GetBestDefaultProductInArray(productArray);
            // A product id of 0 makes the product be resolved again from the options before
            // deciding on the popup.
            if (productToAdd != null && productToAdd.id == 0)
            {
                Debug.LogWarning("<color=orange>Product ID is 0!</color>");
                productArray = await productSeriesOptions.GetProductsBasedOnOptionsSelected(true);
                productToAdd = ProductUtils.GetBestDefaultProductInArray(productArray);
            }

            if (ProductUtils.hasUnityData(productToAdd))
            {
                CompleteCreateNewDrawing();
            }
            else
            {
                UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                UIManager.Instance.warningPopUp.OnWarningWindowContinue += CompleteCreateNewDrawing;
                UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribeCompleteNewDrawing;
                UIManager.Instance.warningPopUp.Init(caution, reportToInfo, continueText, true);
            }
        }
    }


    protected void UnsubscribeCompleteNewDrawing()
    {
        DORRATEC.UIManager.Instance.warningPopUp.OnWarningWindowContinue -= CompleteCreateNewDrawing;
        DORRATEC.UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribeCompleteNewDrawing;
    }

    /// <summary>
    /// Enters the drawing editor initialisation state and makes a temporary drawing. When that
    /// fails, it returns to the RoomEdit3D state without adding anything.
    /// </summary>
    protected async void CompleteCreateNewDrawing()
    {
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);
        if (DORRATEC.DrawingEditorManager.Instance.CreateTempDrawing())
        {
            CompleteAddProductToDrawing();
        }
        else
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }
    }

    /**************************************Navigation Functions**************************************************/
    public void SetDrawingEditorNavigation()
    {
        // Being the last sibling draws these options above the room editor options under the same
        // parent; SetRoomEditorNavigation does the reverse.
        DrawingEditorNavigationOptions.SetAsLastSibling();
    }

    public void SetRoomEditorNavigation()
    {
        RoomEditorNavigationOptions.SetAsLastSibling();
    }

    /// <summary>
    /// Both add buttons always share one interactable state.
    /// </summary>
    public void EnableAddToDrawingButton(bool isActive)
    {
        AddToDrawing.interactable = isActive;
        AddToNewDrawing.interactable = isActive;
    }


    /**************************************************************************************************************/
    public void CloseWindow()
    {
        // The panel is hidden through its canvas group, so the object stays active; DisplayProduct
        // reverses these four steps.
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.alpha = 0;
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.interactable = false;
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.canvasGroup.blocksRaycasts = false;
        DORRATEC.DrawingEditorManager.Instance.drawingEditorCamera.RightPannelChanged(true);
    }
}
