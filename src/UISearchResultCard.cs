/*
 * A search result card for one series. It shows a name, tooltip and status tags, loads an image in
 * the background, and on click passes its series and products to the right product panel. The card
 * is filled either from a series key with its products or from a SeriesResult. Each fill cancels
 * the previous image load through cts, so only the latest load sets the image. OnCardClicked
 * fetches whichever of series or products the fill left null before calling DisplayProduct.
 */
using TMPro;
using UnityEngine.SceneManagement;
using TaltaTia.Remote.Types;
using UnityEngine;
using UnityEngine.UI;
using RS = DORRATEC.NetworkService.RequestQueries;
using DORRATEC;
using ProductResult = TaltaTia.Remote.Types.ProductResult;
using SeriesResult = TaltaTia.Remote.Types.SeriesResult;
using System.Threading;








public class UISearchResultCard : MonoBehaviour
{
    /// <summary>
    /// Replaced on every fill; the image loaders and the product fetch on click read its token.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();
    [Header("Images")]
    public Image ProductImage;
    public Sprite PlaceholderImage;

    [Header("Text")]
    public TextMeshProUGUI txtName;
    public TextMeshProUGUI txtProductsCount;


    [Header("Overlays")]

    public GameObject SelectionIndicator;
    public GameObject loadingIcon;
    public GameObject discontinuedTag;
    public GameObject draftTag;

    private string seriesID;
    private SeriesResult series;
    private ProductResult[] products;
    private Sprite sprite;
    private UITooltipController tooltipController;
    
    public void Init()
    {
        // This caches the tooltip controller that both PopulateCard overloads use, so Init must
        // run before any fill.
        gameObject.SetActive(false); // Hide Initially
        SelectionIndicator.SetActive(false);
        tooltipController = GetComponent<UITooltipController>();
    }

    private void OnDisable() 
    {
        // A card disabled and then reused shows no image and a loading icon until its next image
        // load completes.
        ProductImage.sprite = null;
        loadingIcon.SetActive(true);
    }

    /// <summary>
    /// The old token is cancelled so a late image load from earlier data cannot overwrite this
    /// card. The new source is made before SetProductImage reads the token.
    /// </summary>
    public void PopulateCard(string seriesKey, ProductResult[]products)
    {
        cts.Cancel();
        cts = new CancellationTokenSource();
        series = null;
        seriesID = seriesKey;

        this.products = products;
        // The card's name, tooltip, discontinued tag and draft tag all come from the best default
        // product.
        ProductResult defaultProduct = ProductUtils.GetBestDefaultProductInArray(products);

        txtName.text = defaultProduct.description;
        tooltipController.tooltipText = defaultProduct.description;
        discontinuedTag.SetActive(defaultProduct.status == "discontinued");
        draftTag.SetActive(defaultProduct.draft);
        SetProductImage();
    }

    /// <summary>
    /// Same cancel-then-replace order as the product overload; the image request here also uses the
    /// new token.
    /// </summary>
    public void PopulateCard(SeriesResult series)
    {
        cts.Cancel();
        cts = new CancellationTokenSource();
        products = null;
        seriesID = series.id.ToString();
        this.series = series;

        txtName.text = series.description;
        tooltipController.tooltipText = series.description;
        discontinuedTag.SetActive(series.status == "discontinued");
        draftTag.SetActive(series.draft);

        SetSeriesImage();
    }

    /// <summary>
    /// The sprite is set to null; PlaceholderImage is used only when a fetch returns no texture.
    /// </summary>
    public void SetImageToPlaceholder()
    {
        ProductImage.sprite = null;
    }

    private async void SetProductImage()
    {
        CancellationToken token = cts.Token;
        ProductResult product = ProductUtils.GetBestDefaultProductInArray(this.products);
        Texture2D texture = await DORRATEC.UIManager.Instance.remoteDataService.GetProductImageOutsideOfSpecAsync(product,
            token);
        // The card was filled again meanwhile: the newer load sets its image.
        if (token.IsCancellationRequested)
            return;
       
        if (texture != null)
        {
            // Texture to sprite
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            sprite = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            sprite = PlaceholderImage;
        }

        // The sprite is also kept in the sprite field, which is passed to DisplayProduct when the
        // card is clicked.
        ProductImage.sprite = sprite;
        loadingIcon.SetActive(false);
    }

    private async void SetSeriesImage()
    {
        CancellationToken token = cts.Token;
        Texture2D texture =
            await DORRATEC.UIManager.Instance.remoteDataService.GetSeriesImageOutsideOfSpecAsync(series, token);
        if (token.IsCancellationRequested)
            return;

        if (texture != null)
        {
            // Texture to sprite
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            sprite = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
        }
        else
        {
            sprite = PlaceholderImage;
        }

        ProductImage.sprite = sprite;
        loadingIcon.SetActive(false);
    }

    /// <summary>
    /// This shows the panel's loading overlay and select prompt, and marks this card as selected.
    /// Series and products are fetched only when the fill left them null, and the fetched values
    /// stay on the card for later clicks. DisplayProduct gets no product to replace, so its
    /// productToReplace becomes null.
    /// </summary>
    public async void OnCardClicked()
    {
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel
            .SetActive(true);
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.ShowSelectProductPrompt(true);
        DORRATEC.UIManager.Instance.uiProductCatalogManager.SearchResultsController.UpdateSelectedCard(seriesID);

        if (series == null)
        {
            series = await DORRATEC.UIManager.Instance.remoteDataService.GetSeriesAsync(seriesID);
        }

        if (products == null)
        {
            products = await DORRATEC.UIManager.Instance.remoteDataService.SearchProductsAsync(RS.ProductSearchBySeriesID(seriesID), cts.Token);
        }
      
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.DisplayProduct(series,products,sprite);
        DORRATEC.UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.productSeriesOptions.loadingPanel
            .SetActive(false);

    }

    public void SetSelected(string selectedSeries)
    {
        // The indicator is on only when the given key equals this card's seriesID.
        SelectionIndicator.SetActive(seriesID == selectedSeries);
    }
}
