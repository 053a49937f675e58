/*
 * Routes UI actions to the panel-specific managers it holds as inspector references, and exposes
 * itself through a lazily found singleton. While enabled it subscribes four handlers to
 * StateManager's OnStateEnterCallback. Entering SpecSelection refreshes the spec list and the room
 * templates, and entering RoomEdit3D hides the right panel and the spec product card.
 * PopulateWithSpec copies a SpecResult's drawings and products into UIMySpecManager, removes
 * zero-width spaces from drawing names and patches those names remotely, then has the manager
 * build its tabs. There are two product detail cards, one for spec products and one for offline
 * products, and showing either one hides the other.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;
using DORRATEC.NetworkService;
using SpecResult = TaltaTia.Remote.Types.SpecResult;
using System.Threading;
using TaltaTia.Remote;

namespace DORRATEC
{
    /// <summary>
    /// Scene-wide UI hub. Most members forward to the referenced managers or toggle GameObjects, so
    /// every inspector reference used by a method must be assigned.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        //LOGIN UI PANEL
        public UILoginManager loginManager;
        public UICompletedRegistration completedRegistration;
        public UIResetPassword resetPassword;

        //EditViewsPopup Panel;
        public UIViews editViews;

        public UISpecSelectionManager uiSpecSelectionManager;

        public LoadingScreenController loadingScreenController;
        public UIFade InitFade;

        public GameObject mainUIInterface;

        public UIRoomTemplatesManager uIRoomTemplatesManager;

        public UIMySpecManager uiMySpecManager;

        public UIProductCatalogManager uiProductCatalogManager;

        public UITabWallOptionsManager uITabWallOptionsManager;

        public UITabsMaterialManager uiTabsMaterialManager;

        public UIProductDetailManager uiSpecProductDetailManager;

        public UIProductDetailManager uiOfflineProductDetailManager;

        public GameObject rightPanel;

        public GameObject syncPanel;

        public GameObject roomTemplateSyncPanel;

        public GameObject syncLoadingPanel;

        public GameObject exitButton;

        public List<TextMeshProUGUI> txtVersionList;

        public CancellationTokenSource cts = new CancellationTokenSource();

        public UIUserSettingsManager userSettingsManager;

        public UISettingsManager settingsMenu;

        public TMP_Text shoppingCartCountText;

        public GameObject ecommerceButton;

        [Header("Connection Check")]
        public List<GameObject> connectionOnImages;
        public List<GameObject> connectionOffImages;
        public List<UITooltipController> connectionTooltips;
        public TMP_Text connectionLoadingText;
        public UISaveEffects noConnectionWarning;
        public UIWarningWindow warningPopUp;

        [SerializeField] protected Texture2D debugTex;

        public RemoteDataService remoteDataService;

        private static UIManager instance;

        /// <summary>
        /// Returns the cached instance. If Awake has not run yet, or the cached object was
        /// destroyed, it falls back to FindObjectOfType, which searches the scene. Awake overwrites
        /// the cache unconditionally, so the last UIManager to wake wins.
        /// </summary>
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIManager>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Sets the startup visibility. ShowProductDetailCard(false) reaches no await, so it
        /// finishes synchronously here and hides both product cards.
        /// </summary>
        private void Awake()
        {
            instance = this;
            ShowProductDetailCard(false);
            ShowSyncPanel(false);
            ShowRoomTemplateSyncPanel(false);
            // Activates the parent object of the settings menu, not the settings menu object
            // itself.
            settingsMenu.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each handler here must be removed in OnDisable. Otherwise re-enabling the component
        /// would subscribe it again and it would run twice per state change. StateManager.Instance
        /// is assumed to exist at this point.
        /// </summary>
        private void OnEnable()
        {
            StateManager.Instance.OnStateEnterCallback += PopulateSpecSelectionList;
            StateManager.Instance.OnStateEnterCallback += PopulateRoomTemplatesUI;
            StateManager.Instance.OnStateEnterCallback += HideRightPanel;
            StateManager.Instance.OnStateEnterCallback += HideProductDetailCard;
        }

        private void OnDisable()
        {
            // StateManager.Instance can be null during teardown. In that case there is nothing to
            // unsubscribe from.
            if (StateManager.Instance == null) return;
            StateManager.Instance.OnStateEnterCallback -= PopulateSpecSelectionList;
            StateManager.Instance.OnStateEnterCallback -= PopulateRoomTemplatesUI;
            StateManager.Instance.OnStateEnterCallback -= HideRightPanel;
            StateManager.Instance.OnStateEnterCallback -= HideProductDetailCard;
        }

        public void QuitApplication()
        {
            Application.Quit();
        }

        protected void TEST()
        {
            Debug.Log("<color=#2233FF>LOGIN STATE TEST WORKED!</color>");
        }

        /// <summary>
        /// This updates user information at start up and when activated on new user login.
        /// </summary>
        public void UpdateUserInfo()
        {
            userSettingsManager.Init();
        }

        /// <summary>
        /// Updates the version number to show as the version number in the app
        /// </summary>
        public void UpdatedVersionText()
        {
            // Writes the same ApiConfig.VERSION string into every label. The settings menu then
            // refreshes its own version text.
            foreach (var txtVersion in txtVersionList)
            {
                txtVersion.text = ApiConfig.VERSION;
            }

            settingsMenu.UpdateVersionNumberText();
        }


        public void EnableMainUIInterface(bool enable)
        {
            mainUIInterface.SetActive(enable);
        }

        /// <summary>
        /// Removes every U+200B character from name in place and reports whether any were found.
        /// Returns false and leaves name unchanged when none occur, and an empty string never
        /// enters the loop.
        /// </summary>
        public bool CleanDrawingName(ref string name)
        {
            bool update = false;
            string shortenedName = name;

            // Walks from the end so that Remove(i, 1) only shifts characters that have already
            // been checked. For "A", ZWSP, ZWSP, "B": i=3 keeps B, i=2 and i=1 remove, giving "AB"
            // and true.
            for (int i = shortenedName.Length - 1; i > -1 ; i--)
            {
                // zero width space
                if (Convert.ToInt32(shortenedName[i]) == 8203)
                {
                    update = true;
                    shortenedName = shortenedName.Remove(i, 1);
                }
            }

            name = shortenedName;
            return update;
        }

        /// <summary>
        /// Called on start up when CheckWebLoginStatus method is complete.
        /// </summary>
        /// <param name="specResult"></param>
        public async void PopulateWithSpec(TaltaTia.Remote.Types.SpecResult specResult)
        {
            if (specResult == null)
                return;

            uiMySpecManager.specTitle.text = specResult.name;

            uiMySpecManager.specUIDrawingData.Clear();
            uiMySpecManager.ClearSpecDrawingsPanel();

            int drawingAmount = specResult.drawings.Length;
            for (int i = 0; i < drawingAmount; i++)
            {
                SpecResult.SpecDrawing drawing = specResult.drawings[i];

                //INIT NEW DRAWING
                if (drawing.id != "0")
                {
                    // The name is cleaned through ref, stored back on the array element, and only
                    // then sent in the remote patch. Names without U+200B cause no remote call.
                    if(CleanDrawingName(ref drawing.name))
                    {
                        specResult.drawings[i].name = drawing.name;
                        await remoteDataService.PatchDrawingAsync(SpecSceneManager.Instance.GetSpecId(), drawing.id, drawing.drawingPatchResult());
                    }

                    uiMySpecManager.SetDrawingData(drawing.id, drawing.name, drawing.products.Length.ToString());
                    // SetDrawingData has just appended this drawing, so the last index is where
                    // its products must be attached.
                    int drawingIndex = uiMySpecManager.specUIDrawingData.Count - 1;
                
                    //INIT NEW PRODUCT UNDER RESPECTIVE DRAWING
                    foreach (ProductResult product in drawing.products)
                    {
                        // Cache Icon images and attribute icon images
                        Texture2D productIconTexture = remoteDataService.GetProductImage(product.id.ToString());
                        // Products without a cached image use debugTex. PopulateProductObjectData
                        // reads the texture's width and height, so it needs a non-null texture.
                        if (!productIconTexture)
                        {
                            productIconTexture = debugTex;
                        }

                        uiMySpecManager.SetProductData(drawingIndex ,
                            product.id.ToString(), 
                            productIconTexture, 
                            product.description, 
                            product.productNumber, 
                            product.categoryName
                        );
                    }
                }
            }

            //AFTER ALL PRODUCTS ARE POPULATED
            uiMySpecManager.GenerateAllUIElements();
        }

        /// <summary>
        /// Called from onStateEnterEvent from StateManager class
        /// </summary>
        /// <param name="state"></param>
        public void PopulateRoomTemplatesUI(DORRATECState state)
        {
            // State-callback overload. Only entering SpecSelection repopulates the room templates.
            if (state == DORRATECState.SpecSelection)
            {
                PopulateRoomTemplatesUI();
            }
        }

        public void PopulateRoomTemplatesUI()
        {
            uIRoomTemplatesManager.PopulateContainerWithRoomTemplates();
        }

        public void PopulateSpecSelectionList(DORRATECState state)
        {
            // On entering SpecSelection, the previous search is cleared before the selection panel
            // is shown.
            if (state == DORRATECState.SpecSelection)
            {
                uiSpecSelectionManager.ClearSearch();
                ShowSpecSelectionPanel();
            }
        }

        public void UpdateShoppingCartCount(string count)
        {
            shoppingCartCountText.text = count;
        }

        public void ShowSpecSelectionPanel()
        {
            uiSpecSelectionManager.gameObject.SetActive(true);
        }

        public void LoadProjectOnStartUp(string projectId)
        {
            uiSpecSelectionManager.SelectProject(projectId);
        }

        public void EnableLoadingScreen(bool enable)
        {
            // When enabling, the object is activated before StartLoadingScreenText is called.
            // Disabling only deactivates it.
            if (enable)
            {
                loadingScreenController.gameObject.SetActive(enable);
                loadingScreenController.StartLoadingScreenText();
            }
            else
            {
                loadingScreenController.gameObject.SetActive(enable);
            }
        }

        public void OnCompleteRegistration(string key, string email)
        {
            completedRegistration.gameObject.SetActive(true);
            completedRegistration.CompleteRegistration(key, email);
        }

        public void OnResetPassword(string key)
        {
            resetPassword.gameObject.SetActive(true);
            resetPassword.StartResetPassword(key);
        }

        /// <summary>
        /// Hides the login panel through its CanvasGroup (invisible, not interactable, not blocking
        /// raycasts) instead of deactivating it, so the login manager's GameObject stays active.
        /// The loginManager object needs a CanvasGroup component.
        /// </summary>
        public void ToggleLoginPanel(bool enable)
        {
            if (enable == false)
            {
                // Hiding also turns off the login loading state before returning.
                loginManager.LoginLoading(false);
                loginManager.gameObject.GetComponent<CanvasGroup>().alpha = 0;
                loginManager.gameObject.GetComponent<CanvasGroup>().interactable = false;
                loginManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
                return;
            }
            loginManager.gameObject.GetComponent<CanvasGroup>().alpha = 1;
            loginManager.gameObject.GetComponent<CanvasGroup>().interactable = true;
            loginManager.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public void ToggleLoginError(bool enable)
        {
            // Showing an error first ends the loading state. Hiding the error leaves the loading
            // state as it is.
            if(enable)
            {
                loginManager.LoginLoading(false);
            }

            loginManager.ShowLoginError(enable);
        }

        public void HideRightPanel(DORRATECState state)
        {
            // Only RoomEdit3D hides the right panel. Other states leave it as it is.
            if (state == DORRATECState.RoomEdit3D)
            {
                ShowRightPanel(false);
            }
        }

        public void ShowRightPanel(bool show)
        {
            rightPanel.SetActive(show);
        }

        public async void CheckForSyncUpdates()
        {
            await SpecSceneManager.Instance.CheckTheRemoteSpecDORRATECConfigForUpdates();
        }

        #region Sync Panel

        public void ShowSyncPanel(bool show)
        {
            syncPanel.SetActive(show);
        }

        public void ShowRoomTemplateSyncPanel(bool show)
        {
            roomTemplateSyncPanel.SetActive(show);
        }

        #endregion

        /// <summary>
        /// This also activates the Sync 3D Product and Naming Templates popup for the possiblity for
        /// project and global room name templates at a later time.
        /// </summary>
        public void SaveRoomTemplatesRemotely()
        {
            RoomManager.Instance.SaveRoomTemplatesRemotely();
        }


        #region Connection Status

        /// <summary>
        /// connectionOffImages is indexed by position within connectionOnImages' count, so it must
        /// have at least that many entries. Each call with false also triggers
        /// noConnectionWarning's effect.
        /// </summary>
        public void ToggleConnectionImages(bool isConnected)
        {
            for (int i = 0; i < connectionOnImages.Count; i++)
            {
                connectionOnImages[i].SetActive(isConnected);
                connectionOffImages[i].SetActive(!isConnected);
            }

            if (!isConnected)
            {
                noConnectionWarning.SaveEffect();
            }
        }


        public void UpdateConnectionStatusText(string text)
        {
            // The same text goes to every tooltip and to the loading label.
            foreach (var tooltip in connectionTooltips)
            {
                tooltip.tooltipText = text;
            }

            connectionLoadingText.text = text;
        }


        #endregion

        protected void HideProductDetailCard(DORRATECState state)
        {
            // State-callback filter. Only entering RoomEdit3D hides the spec product card.
            if (state == DORRATECState.RoomEdit3D)
            {
                ShowProductDetailCard(false);
            }
        }

        /// <summary>
        /// Always hides the offline card first. Details are refilled only when show is true,
        /// productId is set and the spec contains that product; otherwise the card is shown or
        /// hidden with whatever it last displayed. With show true, ShowCard runs only after the
        /// series request completes.
        /// </summary>
        public async void ShowProductDetailCard(bool show, string drawingId = null, string productId = null)
        {
            

            uiOfflineProductDetailManager.ShowCard(false);

            UIProductDetailManager.ProductDetails productDetails = new UIProductDetailManager.ProductDetails();

            if (show && productId != null)
            {
                ProductResult productResult = RemoteDataService.Instance.GetProductResultFromSpec(productId);

                if (productResult != null)
                {
                    Texture2D productImage = RemoteDataService.Instance.GetProductImage(productId);
                    if (!productImage)
                    {
                        productImage = debugTex;
                    }

                    // The sprite covers the whole texture, with its pivot at the centre and 100
                    // pixels per unit.
                    Rect spriteRect = new Rect(0, 0, productImage.width, productImage.height);
                    productDetails.img = Sprite.Create(productImage, spriteRect, new Vector2(0.5f, 0.5f), 100);

                    // Brand, file ids and draft series id come from the product's series, fetched
                    // by its series id.
                    SeriesResult result = await remoteDataService.GetSeriesAsync(productResult.series.ToString());
                    if (result.file != null && result.file.media != null)
                    {
                        // The cutsheet and Revit file ids are chosen for the current I2 language.
                        // If no file exists for that language, the field keeps its default.
                        if (result.file.media.GetManufacturerCutsheetFile(LocalizationManager.CurrentLanguage) != null)
                            productDetails.pdfId = result.file.media.GetManufacturerCutsheetFile(LocalizationManager.CurrentLanguage).fileId;

                        if (result.file.media.GetRevitFile(LocalizationManager.CurrentLanguage) != null)
                            productDetails.revitId = result.file.media.GetRevitFile(LocalizationManager.CurrentLanguage).fileId;
                    }

                    // A product counts as a draft if it is flagged as one, or if SpecBuilder holds
                    // a draft entry for its id.
                    productDetails.draft = productResult.draft || SpecBuilder.Instance.GetDraftInSpec(productId) != null;

                    productDetails.prodTitle = productResult.description;
                    productDetails.prodNo = productResult.productNumber;
                    productDetails.manName = result.brand;
                    productDetails.price = productResult.price;
                    productDetails.productData = productResult.ProductAttributesData();
                    productDetails.hasDORRATECData = ProductUtils.hasUnityData(productResult);

                    if (productDetails.draft)
                    {
                        // Flagged drafts take the fetched series id. Otherwise the series comes
                        // from SpecBuilder's draft entry, which the condition at 438 guarantees
                        // exists.
                        if (productResult.draft)
                        {
                            productDetails.seriesDraftId = result.id.ToString();
                        }
                        else
                        {
                            productDetails.seriesDraftId = SpecBuilder.Instance.GetDraftInSpec(productId).series.ToString();
                        }
                    }

                    uiSpecProductDetailManager.DisplayProductDetail(productDetails);
                }
            }
            

            uiSpecProductDetailManager.ShowCard(show);

        }

        /// <summary>
        /// Offline counterpart of ShowProductDetailCard. It hides the spec card and fills only the
        /// image, title, number and brand from the given metadata, with no price, files or draft
        /// data. A null sprite falls back to one built from debugTex.
        /// </summary>
        public void ShowOfflineProductDetailCard(bool show, ProductResult offlineProductMetaData = null, Sprite offlineProductImage = null)
        {
            uiSpecProductDetailManager.ShowCard(false);

            if (show == true && offlineProductMetaData != null)
            {
                UIProductDetailManager.ProductDetails productDetails = new UIProductDetailManager.ProductDetails();
                productDetails.img = offlineProductImage;
                if (productDetails.img == null)
                {
                    Texture2D productImage = debugTex;
                    Rect spriteRect = new Rect(0, 0, productImage.width, productImage.height);
                    productDetails.img = Sprite.Create(productImage, spriteRect, new Vector2(0.5f, 0.5f), 100);
                }
                
                productDetails.prodTitle = offlineProductMetaData.name;
                productDetails.prodNo = offlineProductMetaData.productNumber;
                productDetails.manName = offlineProductMetaData.brand;
                uiOfflineProductDetailManager.DisplayProductDetail(productDetails);
            }

            uiOfflineProductDetailManager.ShowCard(show);
        }

        public bool GetCategoryImages = true;
    }
}
