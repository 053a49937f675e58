/*
 * A product entry in the drawing editor list. SetProduct shows the product number, loads the image
 * asynchronously, flags products without Unity data and registers the entry as the product to
 * replace. ClickedThisProduct tells the manager and toggles the options panel, RemoveProduct
 * removes the product from the drawing, and EditProduct loads the series and its products (draft
 * or published) into the detail panel. The async requests share one cancellation source, which
 * OnDisable cancels and replaces.
 */
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UIProductEditorController : MonoBehaviour
{
    public TextMeshProUGUI tmpLabel;
    public Image productImage;
    public GameObject productOptions;
    public ProductResult Product;
    public GameObject noAssetWarning;

    private UIProductEditorControllerManager controllerManager;
    private Sprite missingImage;
    /// <summary>
    /// Shared by every request made during one enabled period.
    /// </summary>
    CancellationTokenSource cts = new CancellationTokenSource();

    private void OnEnable()
    {
        // Runs on every enable, so it records whichever sprite is showing at that moment.
        missingImage = productImage.sprite;
    }

    private void OnDisable()
    {
        // Cancels pending image and series requests when the entry is hidden; a fresh source is
        // created so requests after re-enabling can run.
        cts.Cancel();
        cts.Dispose();
        cts = new CancellationTokenSource();
    }

    public async void SetProduct(ProductResult product, UIProductEditorControllerManager controllerManager)
    {
        this.controllerManager = controllerManager;
        Product = product;
        tmpLabel.text = product.productNumber;
        // The image is requested with the current token. A null texture leaves the existing sprite
        // in place.
        var tex = await UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(product, cts.Token);
        if (tex != null)
        {
            Rect rect = new Rect(0, 0, tex.width, tex.height);
            productImage.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 100);
        }

        if (product == null)
        {
            return;
        }

        // The warning is shown when ProductUtils reports no Unity data for the product.
        noAssetWarning.SetActive(!ProductUtils.hasUnityData(product));

        // Runs on each SetProduct, so the entry whose image load finishes last stays registered as
        // the replacement target.
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.SetProductToReplace(this);
    }

    public void ClickedThisProduct()
    {
        controllerManager.ClickedAProductEditor(this);
        // The manager is notified before the options panel's visibility is flipped.
        productOptions.SetActive(!productOptions.activeInHierarchy);
    }

    public void RemoveProduct()
    {
        DrawingEditorManager.Instance.RemoveProductFromDrawing(this, Product, true);
    }

    public async void EditProduct()
    {
        // The panel is shown before the try block, and the finally block hides it.
        UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel.SetActive(true);
        try
        {
            // The prompt and the selected result card are updated before any data is fetched.
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(true);
            UIManager.Instance.uiProductCatalogManager.SearchResultsController.UpdateSelectedCard(Product.series.ToString());
            SeriesResult series;
            ProductResult[] products;

            // Three sources are used. A draft product loads the draft of its own series. A product
            // whose id has a draft in the spec loads that draft's series. Any other product loads
            // its published series.
            if (Product.draft)
            {
                series = await UIManager.Instance.remoteDataService.GetSeriesDraftAsync(Product.series.ToString(), cts.Token);
                products = await UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchBySeriesID(Product.series.ToString()), cts.Token);
            }
            else if (DORRATEC.SpecBuilder.Instance.GetDraftInSpec(Product.id.ToString()) != null)
            {
                var draftSeries = DORRATEC.SpecBuilder.Instance.GetDraftInSpec(Product.id.ToString());
                string draftSeriesId = draftSeries.series.ToString();
                series = await UIManager.Instance.remoteDataService.GetSeriesDraftAsync(draftSeriesId, cts.Token);
                products = await UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchBySeriesID(draftSeriesId), cts.Token);
            }
            else
            {
                series = await UIManager.Instance.remoteDataService.GetSeriesAsync(Product.series.ToString());
                products = await UIManager.Instance.remoteDataService.SearchProductsAsync(DORRATEC.NetworkService.RequestQueries.ProductSearchBySeriesID(Product.series.ToString()), cts.Token);
            }

            // The panel receives the entry's sprite as it is when the requests finish.
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.DisplayProduct(series, products, productImage.sprite, this);
        }
        catch (System.OperationCanceledException)
        {
        }
        catch (System.Exception e)
        {
            // A cancellation, such as from OnDisable, ends the method silently. Any other
            // exception is logged and the product is not displayed.
            Debug.LogException(e);
        }
        finally
        {
            // The loading panel is hidden whether the requests succeed or throw.
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel.SetActive(false);
        }
    }
}
