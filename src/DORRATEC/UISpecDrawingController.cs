/*
 * Drives one drawing card in the spec list. The Drawing setter fills in the title and product
 * count, and SetImage and Start set up the category image and cart buttons, then run UpdatePage
 * and UpdateWarnings. Paging shows a window of the child product controllers: four per page while
 * the ecommerce button is active, five otherwise. A click checks the drawing's data and either
 * warns through the shared warning popup or hands a newly built drawing to DrawingPlacer. Hovering
 * and deleting go through the parent UIMySpecManager found in Start, and scene instance counts
 * refresh on SpecSceneManager's event while the card is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;
using FailedLog = TaltaTia.Remote.Types.FailedLog;

namespace DORRATEC
{
public class UISpecDrawingController : MonoBehaviour, IPointerEnterHandler
{

    private SpecDrawing drawing;
    public Color normalColor = Color.white;

    [Header("Images")]
    [Space(10)]
    public Image panelImage;
    public Image categoryImage;
    [Space(10)]
    public Sprite MissingImagePlaceholder;

    /// <summary>
    /// Tint for a real category image; placeholder images use normalColor instead.
    /// </summary>
    Color categoryLineColor { get { return WhiteLabelConfig.GetColor(CategoryLineColor); } }
    public PaletteColor CategoryLineColor;

    [Space(10)]
    public Image flashImg;
    Color flashColor { get { return WhiteLabelConfig.GetColor(FlashColor); } }
    public PaletteColor FlashColor;
    /// <summary>
    /// Seconds the flash takes to fade back; Fadeback divides deltaTime by this, which is why the
    /// range excludes zero.
    /// </summary>
    [Range(.1f, 4f)]
    public float fadeDuration;
    /// <summary>
    /// Fade progress from 0 to 1, shared by FlashCard and Fadeback.
    /// </summary>
    private float t;

    [Header("Buttons")]
    [Space(10)]
    public Button deleteDrawingButton;
    public Button editDrawingButton;
    public Button addToCartButton;
    public Button removeFromCartButton;
    public GameObject cartButtonsHolder;
    public bool isOnCart;

    [Header("Text Fields")]
    [Space(10)]
    public TextMeshProUGUI drawingTitle;
    public TextMeshProUGUI productQuantity;
    public TextMeshProUGUI drawingInstanceQuantity;

    [Header("Warnings")]
    [Space(10)]
    public GameObject missingDORRATECDataImage;
    public GameObject noProductsImage;
    public GameObject missingMainProductImage;
    public GameObject incompleteDrawingImage;
    public UITooltipController incompleteDrawingTooltip;

    [Header("Objects")]
    [Space(10)]
    public Transform panelContainerProduct;
    /// <summary>
    /// Product entries used for paging; when empty, UpdatePage fills it from
    /// panelContainerProduct's children, inactive ones included.
    /// </summary>
    public UISpecProductController[] specProductControllers;

    /// <summary>
    /// Parent list manager, found in Start; hover selection and deletion depend on it.
    /// </summary>
    public UIMySpecManager uiSpecDrawingPopulate;

    [Header("Product Pages")]
    [Space(10)]
    public Button LeftArrow;
    public Button FourSlotRightArrow;

    /// <summary>
    /// One-based page number.
    /// </summary>
    private int currentPage = 1;
    private int productsPerPage = 4;
    /// <summary>
    /// Points at whichever right arrow SetNumberOfProductsToDisplay activated; it stays null until
    /// that method runs.
    /// </summary>
    private Button RightArrow;
    public Button FiveSlotRightArrow;

    //Drawing Dialogue
    LocalizedString valueOfProds = "1 - {amountX} of {amontY} Products";
    LocalizedString drawingIncomplete = "Drawing is incomplete:";
    LocalizedString deleteDrawingString = "Delete Drawing ";
    LocalizedString deleteDrawingConfirm = "Are you sure you want to delete drawing {DrawingTitle}? This action is irreversable.";
    LocalizedString deleteString = "Delete";
    LocalizedString cautionString = "Caution";
    LocalizedString continueString = "CONTINUE";
    LocalizedString noMainProd = "The current drawing contains no main product or a main product that might not have proper assets associated. We are always updating records to keep up to date.";
    LocalizedString noAssets = "The current drawing contains product(s) that might not have proper assets associated. We are always updating records to keep up to date.";
    LocalizedString incomplete = "The current drawing is not yet complete. Please finish adding products before placing it in the room. Thank you.";

    /// <summary>
    /// Setting the drawing fills the label as if every product fits on one page, e.g.
    /// DrawingProductQuantity "7" gives "1 - 7 of 7 Products"; UpdatePage later rewrites it for the
    /// current page. The value must not be null.
    /// </summary>
    public SpecDrawing Drawing
    {
        get
        {
            return drawing;
        }
        set
        {
            drawing = value;
            drawingTitle.text = value.DrawingTitle;
            //Changed text to reflect current amount of products already added
            productQuantity.text = valueOfProds;
            productQuantity.text = productQuantity.text.Replace("{amount}", "1");
            productQuantity.text = productQuantity.text.Replace("{amountX}", value.DrawingProductQuantity);
            productQuantity.text = productQuantity.text.Replace("{amontY}", value.DrawingProductQuantity);
        }
    }

    /// <summary>
    /// SpecSceneManager.Instance must already exist when the card is enabled.
    /// </summary>
    private void OnEnable()
    {
        //Update the number of drawing instances.
        SpecSceneManager.Instance.OnDrawingInstancesUpdated += OnDrawingInstancesUpdated;
    }

    private void OnDisable()
    {
        // Instance can already be null during teardown, so unsubscribing is guarded.
        if (SpecSceneManager.Instance != null)
        {
            SpecSceneManager.Instance.OnDrawingInstancesUpdated -= OnDrawingInstancesUpdated;
        }
    }

    /// <summary>
    /// Async void, so callers do not wait: the image appears after the download, and UpdatePage and
    /// UpdateWarnings run only after that.
    /// </summary>
    public async void SetImage()
    {
        //If there is no image assigned the placeholder image is used.
        ProductObject mainProduct = SpecBuilder.Instance.GetMainProduct(drawing.DrawingID);

        // The placeholder is used when the drawing has no main product or category images are
        // switched off.
        if (mainProduct == null)
        {
            categoryImage.sprite = MissingImagePlaceholder;
            categoryImage.color = normalColor;
        }
        else if (!UIManager.Instance.GetCategoryImages)
        {
            categoryImage.sprite = MissingImagePlaceholder;
            categoryImage.color = normalColor;
        }
        else
        {
            CategoryResult catRes = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryProductType(mainProduct.product.category);
            
            Debug.Log($"getting image for {catRes.productTypes[0].id}:{catRes.productTypes[0].name}");
            
            // Category images are downloaded first so that the lookup below, keyed by the
            // category's string form, can find the texture.
            await UIManager.Instance.remoteDataService.DownloadCategoryImagesAsync(catRes);

            Texture2D newTexture = UIManager.Instance.remoteDataService.GetCategoryImage(mainProduct.product.category.ToString());
            
            if (newTexture == null)
            {
                categoryImage.sprite = MissingImagePlaceholder;
                categoryImage.color = normalColor;
            }
            else
            {
                Rect rec = new Rect(0, 0, newTexture.width, newTexture.height);
                // The sprite covers the whole texture, with a centred pivot and 100 pixels per
                // unit.
                categoryImage.sprite = Sprite.Create(newTexture, rec, new Vector2(0.5f, 0.5f), 100);
                categoryImage.color = categoryLineColor;
            }
        }

        UpdatePage();
        UpdateWarnings();
    }

    void Start()
    {
        uiSpecDrawingPopulate = GetComponentInParent<UIMySpecManager>();

        //Check if this drawing has any products added if so hide cart buttons
        int prodQantity = int.Parse(drawing.DrawingProductQuantity);

        //Determine if cart buttons should be displayed (only for orders)
        bool enableCartButtons = UIManager.Instance.ecommerceButton.activeInHierarchy && prodQantity > 0;

        // Cart buttons appear only when the ecommerce button is active and the drawing has at
        // least one product; DrawingProductQuantity must parse as an integer, or int.Parse throws.
        cartButtonsHolder.SetActive(enableCartButtons);
        // Start expects Drawing to have been set before the first frame; whether the drawing is in
        // the cart comes from the ecommerce manager.
        UpdateCartStatus(UIEcommerceManager.Instance.CheckIfDrawingIsInCart(this));

        UpdatePage();
        UpdateWarnings();
    }

    /// <summary>
    /// Sets the page size and which right arrow is live. The cart buttons take up one slot, so
    /// there are four products per page while the ecommerce button is active and five without it.
    /// currentPage is not reset, so a change in page size shifts the window.
    /// </summary>
    private void SetNumberOfProductsToDisplay()
    {
        if (UIManager.Instance.ecommerceButton.activeInHierarchy)
        {
            FiveSlotRightArrow.gameObject.SetActive(false);
            FourSlotRightArrow.gameObject.SetActive(true);

            RightArrow = FourSlotRightArrow;
            productsPerPage = 4; //cart buttons, so show 4 only
        }
        else
        {
            FiveSlotRightArrow.gameObject.SetActive(true);
            FourSlotRightArrow.gameObject.SetActive(false);

            RightArrow = FiveSlotRightArrow;
            productsPerPage = 5; //no cart buttons, so show 5
        }
    }

    /// <summary>
    /// Edit and delete can be clicked only while the card is selected.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        editDrawingButton.interactable = isSelected;
        deleteDrawingButton.interactable = isSelected;
    }

    /// <summary>
    /// Finds the spec drawing with this card's id and opens the drawing editor on it; if SetDrawing
    /// throws, the state goes back to RoomEdit3D. Nothing happens when no id matches.
    /// </summary>
    public void EditDrawingButton()
    {
        SpecResult.SpecDrawing[] sDrawings = SpecBuilder.Instance.currentSpec.drawings;
        for (int i = 0; i < sDrawings.Length; i++)
        {
            if (sDrawings[i].id == Drawing.DrawingID)
            {
                StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeDrawingEditor);
                try
                {
                    DrawingEditorManager.Instance.SetDrawing(sDrawings[i]);
                }
                catch (Exception)
                {
                    StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Guests get the login popup. Adding passes the card's sprite and tint so the cart entry shows
    /// the same image; removing goes by drawing id.
    /// </summary>
    public void OnAddToCartButton(bool add)
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }

        if (add)
        {
            UIEcommerceManager.Instance.AddItemToCart(this, categoryImage.sprite, categoryImage.color);
        }
        else
        {
            UIEcommerceManager.Instance.RemoveItemFromCart(drawing.DrawingID);
        }
    }

    /// <summary>
    /// Shows the remove button when the drawing is in the cart and the add button otherwise, and
    /// records the state in isOnCart. Drawings with no products, and cards without an add button,
    /// are left unchanged.
    /// </summary>
    public void UpdateCartStatus(bool add)
    {
        if (Drawing.specProduct.Count < 1)
        {
            return;
        }

        if (addToCartButton != null)
        {
            addToCartButton.gameObject.SetActive(!add);
            removeFromCartButton.gameObject.SetActive(add);
            isOnCart = add;
        }
    }


    [ContextMenu("Warnings")]
    public async void UpdateWarnings()
    {
        int productQuantity = int.Parse(drawing.DrawingProductQuantity);
        ProductObject mainProduct = SpecBuilder.Instance.GetMainProduct(drawing.DrawingID);
        
        var drawingInSpec = SpecBuilder.Instance.GetDrawingInSpec(drawing.DrawingID);

        var validateResponse = await UIManager.Instance.remoteDataService.ValidateDrawing(drawingInSpec, "",
            drawingInSpec.useAccessibilityStandard, false, false);

        //No validation bullets - handle this if we are no longer using validate call from local rules - use generic messaging
        if (validateResponse == null)
        {
            // A missing validation response is treated as no failed rules.
            incompleteDrawingTooltip.tooltipText = "";
        }
        else
        {
            FailedLog[] failedRequirements = validateResponse.GetFailedLog();

            if (failedRequirements.Length == 0)
            {
                incompleteDrawingTooltip.tooltipText = "";
            }
            else
            {
                // The tooltip is the heading followed by one line per failed rule description,
                // e.g. two failures give three lines.
                incompleteDrawingTooltip.tooltipText = drawingIncomplete;
                foreach (var failedRequirement in failedRequirements)
                {
                    incompleteDrawingTooltip.tooltipText += "\n" + failedRequirement.rule.description;
                }
            }
        }

        missingDORRATECDataImage.SetActive(ProductMissingUnityData());
        noProductsImage.SetActive(productQuantity < 1);

        missingMainProductImage.SetActive(mainProduct == null);

        // The incomplete icon follows the tooltip, so it shows exactly when at least one rule
        // failed.
        incompleteDrawingImage.SetActive(!string.IsNullOrEmpty(incompleteDrawingTooltip.tooltipText));
    }

    /// <summary>
    /// Guests get the login popup. Otherwise the shared warning popup asks for confirmation:
    /// Continue runs RemoveThisDrawing, and closing the popup removes both handlers so that later
    /// popups do not delete this drawing.
    /// </summary>
    public void DeleteDrawingButton()
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }

        UIManager.Instance.warningPopUp.gameObject.SetActive(true);
        string confirmation = deleteDrawingConfirm;
        confirmation = confirmation.Replace("{[DrawingTitle]}", drawing.DrawingTitle);
        UIManager.Instance.warningPopUp.Init(deleteDrawingString + "\"" + drawing.DrawingTitle + "\"", confirmation, deleteString, false, null);
        UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubScribeFromWarningWindow;
        UIManager.Instance.warningPopUp.OnWarningWindowContinue += RemoveThisDrawing;
    }

    /// <summary>
    /// Both handlers have to be removed because the popup is shared by all cards.
    /// </summary>
    public void UnsubScribeFromWarningWindow()
    {
        UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubScribeFromWarningWindow;
        UIManager.Instance.warningPopUp.OnWarningWindowContinue -= RemoveThisDrawing;
    }

    /// <summary>
    /// Removes the drawing from the spec's drawing array, from the cart if it is there, from the
    /// parent manager's lists and from the scene, then from the server. The card and its product
    /// panel are destroyed only after the server delete has been awaited.
    /// </summary>
    public async void RemoveThisDrawing()
    {
        List<SpecResult.SpecDrawing> sDrawings = new List<SpecResult.SpecDrawing>(SpecBuilder.Instance.currentSpec.drawings);

        for (int i = 0; i < sDrawings.Count; i++)
        {
            if (sDrawings[i].id == Drawing.DrawingID)
            {
                sDrawings.Remove(sDrawings[i]);
            }
        }

        if (isOnCart)
        {
            UIEcommerceManager.Instance.RemoveItemFromCart(drawing.DrawingID);
        }

        uiSpecDrawingPopulate.specUIDrawingData.Remove(drawing);
        uiSpecDrawingPopulate.uiSpecDrawingControllers.Remove(this);

        // The spec array is replaced by the filtered copy rather than edited in place.
        SpecBuilder.Instance.currentSpec.drawings = sDrawings.ToArray();

        SpecSceneManager.Instance.RemoveAllDrawingsWithIDFromSpecScene(drawing.DrawingID);

        await UIManager.Instance.remoteDataService.DeleteDrawingAsync(SpecSceneManager.Instance.GetSpecId(), Drawing.DrawingID);

        //Destroys old drawing

        UIManager.Instance.uiMySpecManager.uiSpecDrawingControllers.Remove(this);

        // The product panel is a separate object, so it is destroyed on its own before the card.
        Destroy(panelContainerProduct.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Drawing instances updated
    /// </summary>
    public void OnDrawingInstancesUpdated()
    {
        //Count the number of drawing instances
        int count = 0;
        // Counts scene instances whose drawing id matches this card's id, e.g. three placed copies
        // show "x 3".
        for (int i = 0; i < SpecSceneManager.Instance.drawingsInScene.Count; i++)
        {
            if (SpecSceneManager.Instance.drawingsInScene[i].drawing.id == drawing.DrawingID)
            {
                count++;
            }
        }

        drawingInstanceQuantity.text = string.Format("x {0}", count);
    }

    /// <summary>
    /// Routes a click to one of four outcomes. Missing Unity data with no main product only shows a
    /// warning. Missing data with a main product warns and lets Continue pick the drawing up.
    /// Complete data with no main product warns that the drawing is incomplete. Otherwise the
    /// drawing is picked up at once. An empty button label is passed wherever no continue action is
    /// offered.
    /// </summary>
    public void OnClicked()
    {
        if (ProductMissingUnityData())
        {
            if (SpecBuilder.Instance.GetMainProduct(drawing.DrawingID) == null)
            {
                UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                UIManager.Instance.warningPopUp.Init(cautionString, noMainProd, "", true, null);
            }
            else
            {
                UIManager.Instance.warningPopUp.gameObject.SetActive(true);
                UIManager.Instance.warningPopUp.OnWarningWindowContinue += PickUpDrawing;
                // Closing the popup removes both handlers, so a later popup cannot trigger
                // PickUpDrawing.
                UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribePickUpDrawing;
                UIManager.Instance.warningPopUp.Init(cautionString, noAssets, continueString, true, null);
                Debug.LogWarning("This drawing has products without asset bundles!");
            }
        }
        else if (SpecBuilder.Instance.GetMainProduct(drawing.DrawingID) == null)
        {
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.Init(cautionString, incomplete, "", true, null);
            Debug.Log("Drawing lacks a main product and is incomplete");
        }
        else
        {
            PickUpDrawing();
        }
    }

    /// <summary>
    /// Does nothing while DrawingPlacer is already placing something. Otherwise it switches to
    /// RoomEdit3D if needed, builds a new drawing object and hands it to the placer.
    /// </summary>
    public void PickUpDrawing()
    {
        if (DrawingPlacer.Instance.placementMode == DrawingPlacer.PlacementMode.None)
        {
            if (!StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
                StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
            DrawingObject drawObject = SpecBuilder.Instance.BuildDrawing(drawing.DrawingID);
            DrawingPlacer.Instance.PickAndMoveNewDrawing(drawObject.gameObject, false);
        }
    }

    public void UnsubscribePickUpDrawing()
    {
        UIManager.Instance.warningPopUp.OnWarningWindowContinue -= PickUpDrawing;
        UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribePickUpDrawing;
    }

    /// <summary>
    /// Hovering selects this card in the parent manager.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        uiSpecDrawingPopulate.SelectTab(this);
    }

    /// <summary>
    /// Returns true when the spec drawing with this id has at least one product that fails
    /// ProductUtils.hasUnityData, stopping at the first failure. Returns false when no drawing
    /// matches or the drawing has no products.
    /// </summary>
    private bool ProductMissingUnityData()
    {
        bool missingUnityData = false;
        SpecResult.SpecDrawing[] specDrawings = SpecBuilder.Instance.currentSpec.drawings;
        Debug.Log("Drawings length: " + specDrawings.Length);
        for (int i = 0; i < specDrawings.Length; i++)
        {
            if (specDrawings[i].id == Drawing.DrawingID)
            {
                for (int j = 0; j < specDrawings[i].products.Length; j++)
                {
                    if (!ProductUtils.hasUnityData(specDrawings[i].products[j]))
                    {
                        Debug.Log("Missing dorratec data in a product");
                        missingUnityData = true;
                        break;
                    }
                }

                break;
            }
        }

        return missingUnityData;
    }

    /// <summary>
    /// There is no bounds check here; the arrows' interactable state, set in UpdatePage, limits the
    /// paging.
    /// </summary>
    public void NextPage()
    {
        currentPage++;
        UpdatePage();
    }

    public void PreviousPage()
    {
        currentPage--;
        UpdatePage();
    }

    /// <summary>
    /// Shows only the product controllers on the current page. The one-based first index is
    /// currentPage*productsPerPage-(productsPerPage-1): page 2 with 4 per page gives 5, so
    /// zero-based entries 4 to 7 are active. A controller is toggled only when its state differs.
    /// </summary>
    public void UpdatePage()
    {
        SetNumberOfProductsToDisplay();

        if (specProductControllers == null || specProductControllers.Length == 0)
        {
            specProductControllers = panelContainerProduct.GetComponentsInChildren<UISpecProductController>(true);
        }

        int fstInPage = currentPage * productsPerPage - (productsPerPage - 1);

        for (int i = 0; i < specProductControllers.Length; i++)
        {
            bool toDeactivate = i < fstInPage - 1 || i >= fstInPage + productsPerPage - 1;

            if (specProductControllers[i].gameObject.activeSelf == toDeactivate)
            {
                specProductControllers[i].gameObject.SetActive(!toDeactivate);
            }
        }

        // The right arrow is enabled only when products remain beyond this page, e.g. 10 products
        // on page 2 at 4 per page (10 > 8). In that case the label ends at the page's last index;
        // otherwise it ends at the total.
        if (drawing.specProduct.Count > productsPerPage * currentPage)
        {
            Debug.Log("Display right arrow active");
            RightArrow.interactable = true;
            productQuantity.text = valueOfProds;
            productQuantity.text = productQuantity.text.Replace("{amount}", fstInPage.ToString());
            productQuantity.text = productQuantity.text.Replace("{amountX}", (currentPage * productsPerPage).ToString());
            productQuantity.text = productQuantity.text.Replace("{amontY}", drawing.specProduct.Count.ToString());
        }
        else
        {
            Debug.Log("Display right arrow inactive");
            RightArrow.interactable = false;
            productQuantity.text = valueOfProds;
            productQuantity.text = productQuantity.text.Replace("{amount}", fstInPage.ToString());
            productQuantity.text = productQuantity.text.Replace("{amountX}", drawing.specProduct.Count.ToString());
            productQuantity.text = productQuantity.text.Replace("{amontY}", drawing.specProduct.Count.ToString());
        }

        // The left arrow is disabled on the first page.
        LeftArrow.interactable = currentPage == 1 ? false : true;
    }

    /// <summary>
    /// Returns null for the placeholder, so callers can tell when there is no real category image.
    /// </summary>
    public Sprite GetDrawingImage()
    {
        if (categoryImage.sprite == MissingImagePlaceholder)
        {
            return null;
        }
        else
        {
            return categoryImage.sprite;
        }
    }

    /// <summary>
    /// Sets the flash colour and resets the fade progress, then fades back over fadeDuration
    /// seconds.
    /// </summary>
    public void FlashCard()
    {
        flashImg.color = flashColor;
        t = 0;
        IEnumerator coroutine = Fadeback();
        StartCoroutine(coroutine);
    }

    IEnumerator Fadeback()
    {
        // Color.Lerp clamps t to 0..1, so once t reaches 1 the colour equals normalColor and the
        // loop ends; with fadeDuration 0.5 that takes about half a second.
        while (flashImg.color != normalColor)
        {
            flashImg.color = Color.Lerp(flashColor, normalColor, t);
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime / fadeDuration;
        }
    }
}
}
