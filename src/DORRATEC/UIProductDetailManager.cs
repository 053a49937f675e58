/*
 * Shows the product detail panel: title, icon, number, manufacturer, price, feature rows, draft
 * status and download buttons. DisplayProductDetail resets the panel, restarts the fade of the
 * overlay images and fills every field, placing feature rows into two columns one after the other.
 * The layout groups stay off while rows are added and come back on a frame later. The stored price
 * text, file ids, draft series id and feature list are then read by the copy, download and publish
 * handlers.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DORRATEC.NetworkService;
using System;
using static TaltaTia.Remote.Types.ProductResult;
using TaltaTia.Remote.Types;
using System.Linq;
using System.Runtime.InteropServices;


namespace DORRATEC
{
    public class UIProductDetailManager : MonoBehaviour
    {

        #region data formatting and containers
        /// <summary>
        /// Titles longer than 75 characters are cut by the shared truncate helper before display.
        /// </summary>
        private const int productTitleMaxChars = 75;
        public TMP_InputField productTitle;
        public Image imgIcon;
        public TMP_InputField productNumber;
        public TMP_InputField manufacturerName;
        public TMP_InputField priceForProduct;
        public CanvasGroup noDORRATECDataIcon;
        public GameObject draftTag;
        public HorizontalLayoutGroup HLGroup;

        /// <summary>
        /// Data carried into DisplayProductDetail; hasDORRATECData starts true, so the missing-data
        /// icon stays hidden unless a caller clears it.
        /// </summary>
        public class ProductDetails
        {
            public string prodTitle;
            public Sprite img;
            public string prodNo;
            public string manName;
            public ProductResult.Price price;
            /// <summary>
            /// Each pair is a header and its text, and becomes one row in the columns.
            /// </summary>
            public List<(string, string)> productData;
            public string revitId;
            public string pdfId;
            public bool draft;
            public string seriesDraftId;
            public bool hasDORRATECData = true;
        }

        [Space(10)]
        public Transform containerColumn1;
        public Transform containerColumn2;
        [Space(10)]
        public GameObject ui_prefab_ProductData;

        /// <summary>
        /// Row counter that picks the column; DisplayProductDetail resets it to 1 so the first row
        /// always goes in column one.
        /// </summary>
        int count = 1;
        List<GameObject> productDataUIItems = new List<GameObject>();
        #endregion

        #region Copy to Clipboard
        /// <summary>
        /// A copy of the last shown rows, kept so the copy button does not depend on the
        /// instantiated UI.
        /// </summary>
        private List<(string, string)> currentProductData;
        #endregion


        #region revit

        private string revitFileId;
        public GameObject downloadRevitFileButton;

        #endregion

        #region spec sheet
        private string specSheetFileId;
        public GameObject downloadSpecSheetButton;

        #endregion

        #region Clipboard, pricing and draft
        [DllImport("__Internal", EntryPoint = "CopyPasteWriter")]
        public static extern void CopyPasteWriter(string text);


        //Pricing
        string priceString;

        LocalizedString priceLocalizedString               = "List Price:";
        //Features
        LocalizedString featuresString                     = "Features";

        //Draft
        private string draftSeriesId;
        private string productId;
        public GameObject publishDraftButton;
        private string publishDraftWarningTitle(string draftSeriesId)
        {
            return "Before continuing please ensure that all products from " + draftSeriesId + " have been reviewed and tested";
        }
        private string publisDraftWarningContent(string draftSeriesId)
        {
            return "Are you sure that you want to publish series " + draftSeriesId + " to production?";
        }
        private string publishDraftWarningButtonName = "Publish";

        #endregion

        #region FadeEffect

        [Space(10)]
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Length of the fade in seconds; t grows by deltaTime divided by this value each frame.
        /// </summary>
        [SerializeField, Range(0.01f, 4)] float FadeDuration = 0.4f;
        /// <summary>
        /// Wait before the first fade step, in seconds.
        /// </summary>
        [SerializeField, Range(0, 10)] float FadeDelay = 0.2f;

        /// <summary>
        /// Images faded to transparent after the panel opens; DisplayProductDetail sets them back
        /// to opaque white every time.
        /// </summary>
        public List<Image> fadeImg = new List<Image>();

        /// <summary>
        /// Fade progress used as the lerp factor; it reaches 1 once FadeDuration seconds have
        /// passed.
        /// </summary>
        private float t;
        private bool isCoroutineRunning;
        IEnumerator co;
        #endregion

        void OnEnable()
        {
            LocalizationManager.OnLanguageChange += UpdatePriceText;
        }

        void OnDisable()
        {
            LocalizationManager.OnLanguageChange -= UpdatePriceText;
        }

        public void ShowCard(bool isActive)
        {
            // The object is only turned on here; hiding works through the canvas group alone, so
            // the object stays active when hidden.
            if (!gameObject.activeSelf & isActive)
            {
                gameObject.SetActive(true);
            }

            if (isActive)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = 0f;
            }

            // Blocking raycasts and being interactable follow visibility, so a hidden card does
            // not catch clicks.
            canvasGroup.blocksRaycasts = isActive;
            canvasGroup.interactable = isActive;

            //Pricing under Status
            UpdatePriceText();
        }

        public async void DisplayProductDetail(ProductDetails productDetails)
        {
            //This helps us stop any sort of erros that comes with glitching our our coroutine if we open this panel before it completes
            if (co == null)
            {
                // One enumerator is created and reused, so stopping it with StopCoroutine stops
                // the same instance that was started.
                co = FadeUI();
            }

            if (isCoroutineRunning)
            {
                // Stopping a fade that is still running lets it start over from t = 0 for the new
                // product.
                StopCoroutine(co);
            }

            //Turn this gameobject on
            if (!this.gameObject.activeSelf)
                this.gameObject.SetActive(true);

            // reset opacity for all alpha elements in the UI
            for (int i = 0; i < fadeImg.Count; i++)
            {
                fadeImg[i].color = Color.white;
            }

            t = 0;
            StartCoroutine(co);

            //data passed in, start enterin
            ClearProductData();
            count = 1;
            // Layout groups are turned off while rows are added and turned back on after the frame
            // ends, so they are laid out once with all the rows in place.
            if (HLGroup != null) HLGroup.enabled = false;
            containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = false;
            containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = false;

            productTitle.text   = Utils.TruncateString(productDetails.prodTitle, productTitleMaxChars);
            imgIcon.sprite      = productDetails.img;
            productNumber.text  = productDetails.prodNo;
            manufacturerName.text = productDetails.manName;
            priceForProduct.text = "";
            // The price field is cleared first and SetupPricing then writes the prefix and price.
            SetupPricing(productDetails.price);
            SetRevitFileId(productDetails.revitId);
            SetSpecSheetFileId(productDetails.pdfId);
            if (draftTag != null)
            {
                draftTag.gameObject.SetActive(productDetails.draft);
            }
            draftSeriesId = productDetails.seriesDraftId;
            // The publish button is shown only for drafts; the series id stored above is what
            // OnPublishDraft sends.
            publishDraftButton.SetActive(productDetails.draft);


            currentProductData = null;
            if ( productDetails.productData != null )
            {
                // The list is copied, so later changes to the caller's list do not alter what the
                // copy button writes.
                currentProductData = new List<(string, string)>(productDetails.productData);
                foreach (var (header, text) in productDetails.productData)
                {
                    PopulateContainers(header, text);
                }
            }
            if (noDORRATECDataIcon != null) SetDORRATECDataIcon(!productDetails.hasDORRATECData);
            
            //Make sure everything is formatted before showing
            await new WaitForEndOfFrame();
            if (HLGroup != null) HLGroup.enabled = true;
            containerColumn1.GetComponent<VerticalLayoutGroup>().enabled = true;
            containerColumn2.GetComponent<VerticalLayoutGroup>().enabled = true;
        }

        void SetupPricing(Price price)
        {
            priceString = "";
            
            // Each currency applies only to its own country id and only when every level of the
            // price object is present; in every other case the string stays empty and becomes " -
            // ".
            if(RequestQueries.Location.country.id == 6251999 && price != null && price.@default != null && price.@default.CAD != null && price.@default.CAD.list != null)
            {
                priceString = price.@default.CAD.list + " CAD";
            }

            if (RequestQueries.Location.country.id == 6252001 && price != null && price.@default != null && price.@default.USD != null && price.@default.USD.list != null)
            {
                priceString = price.@default.USD.list + " USD";
            }

            if (priceString == "")
            {
                priceString = " - ";
            }

            // The localized prefix is turned into text for the current language at this point, so
            // UpdatePriceText rebuilds the line after a language change.
            priceForProduct.text = priceLocalizedString + priceString;
        }

        void UpdatePriceText()
        {
            // Reuses the stored price, so only the localized prefix changes when the language
            // changes.
            priceForProduct.text = priceLocalizedString + priceString;
        }

        void SetDORRATECDataIcon(bool isActive)
        {

            if (isActive)
            {
                noDORRATECDataIcon.alpha = 1f;
            }
            else
            {
                noDORRATECDataIcon.alpha = 0f;
            }

            noDORRATECDataIcon.blocksRaycasts = isActive;
            noDORRATECDataIcon.interactable = isActive;
        }

        #region Product data helpers

        public void PopulateContainers(string productDataHeader, string productDataTexts)
        {
            Transform instancedContainer;

            // Odd counts go to column one and even counts to column two, so rows 1, 3 and 5 end up
            // on the left and rows 2 and 4 on the right.
            if (count%2 == 0)
            {
                instancedContainer = containerColumn2;
            }
            else
            {
                instancedContainer = containerColumn1;
            }

            GameObject data = Instantiate(ui_prefab_ProductData, instancedContainer);

            UIProductDataController dc = data.GetComponent<UIProductDataController>();
            dc.headerText.text = productDataHeader;
            dc.dataText.text = productDataTexts;

            // Tracked so ClearProductData can destroy the rows before the next product is shown.
            productDataUIItems.Add(data);

            count++;
        }

        void SetRevitFileId(string id)
        {
            revitFileId = id;
            // An empty id leaves the button as ClearProductData left it, which is hidden.
            if (string.IsNullOrEmpty(id))
                return;
            downloadRevitFileButton?.SetActive(true);
        }

        void SetSpecSheetFileId(string id)
        {
            specSheetFileId = id;
            if (string.IsNullOrEmpty(id))
                return;
            downloadSpecSheetButton?.SetActive(true);
        }

        void ClearProductData()
        {
            // Destroys the rows from the previous product and hides both download buttons, so only
            // buttons with a non-empty id are shown again.
            foreach (GameObject data in productDataUIItems)
            {
                Destroy(data);
            }
            productDataUIItems.Clear();
            revitFileId = "";

            if (downloadRevitFileButton)
            {
                downloadRevitFileButton.SetActive(false);
            }
            if (downloadSpecSheetButton)
            {
                downloadSpecSheetButton?.SetActive(false);
            }
        }
        #endregion


        #region Copy Data
        public void OnCopyButtonPressed()
        {

            string strToCopy = "";

            strToCopy += productTitle.text + "\n";
            strToCopy += productNumber.text + "\n";
            strToCopy += manufacturerName.text + "\n";
            // The price line already holds the localized prefix, so it goes into the copy as it is
            // on screen.
            strToCopy += priceForProduct.text + "\n\n";

            strToCopy += featuresString + "\n\n";

            if (currentProductData != null)
            {
                foreach (var (header, text) in currentProductData)
                {
                    strToCopy += header + "\n" + text + "\n\n";
                }
            }

            // A temporary TextEditor is the Unity way to put text on the system clipboard: set the
            // text, select it all, copy.
            TextEditor textEditor = new TextEditor();
            textEditor.text = strToCopy;
            textEditor.SelectAll();
            textEditor.Copy();
        }
        #endregion

        #region publish draft
        public void OnPublishDraftButtonPressed()
        {
            Debug.Log("Series: " + draftSeriesId + " to be published");
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            UIManager.Instance.warningPopUp.Init(publishDraftWarningTitle(draftSeriesId), publisDraftWarningContent(draftSeriesId), publishDraftWarningButtonName, true);
            // The closed handler removes both subscriptions, so the handlers do not pile up when
            // the button is pressed again.
            UIManager.Instance.warningPopUp.OnWarningWindowClosed += UnsubscribePublishDraftFromWarnings;
            UIManager.Instance.warningPopUp.OnWarningWindowContinue += OnPublishDraft;
        }

        public void UnsubscribePublishDraftFromWarnings()
        {
            UIManager.Instance.warningPopUp.OnWarningWindowClosed -= UnsubscribePublishDraftFromWarnings;
            UIManager.Instance.warningPopUp.OnWarningWindowContinue -= OnPublishDraft;
        }

        public async void OnPublishDraft()
        {
            // Local draft entries are removed only after the remote publish call has finished.
            await UIManager.Instance.remoteDataService.PublishSeriesDraft(draftSeriesId);

            var draftProductToBeRemoved = new List<string>();

            // Keys are gathered first and removed afterwards, so the collection is not changed
            // while it is being enumerated.
            foreach (var keyVal in SpecBuilder.Instance.draftProducts)
            {
                // Series values are matched to the stored id as strings.
                if (keyVal.Value.series.ToString() == draftSeriesId)
                {
                    draftProductToBeRemoved.Add(keyVal.Key);
                }
            }

            for (int i = 0; i < draftProductToBeRemoved.Count; i++)
            {
                SpecBuilder.Instance.draftProducts.Remove(draftProductToBeRemoved[i]);
            }
            draftSeriesId = "";

            draftTag.gameObject.SetActive(false);
            // After publishing, the detail card, the search result window and the current search
            // are all closed.
            UIManager.Instance.uiSpecProductDetailManager.ShowCard(false);
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();
            UIManager.Instance.uiProductCatalogManager.ProductSearch.ForceEndSearch();
        }

        #endregion
        #region Download files
        public void OnDownloadRevitFileButtonPressed()
        {
            // The file is named after the product number on screen, with the .rfa extension for
            // the Revit file.
            UIManager.Instance.remoteDataService.DownloadRevitFileAsync(revitFileId, productNumber.text + ".rfa");
        }
        public void OnDownloadSpecSheetButtonPressed()
        {
            // Same naming as the Revit download, with a .pdf extension.
            UIManager.Instance.remoteDataService.DownloadSpecSheetAsync(specSheetFileId, productNumber.text + ".pdf");
        }
        #endregion

        #region UI Fade Effect
        public IEnumerator FadeUI()
        {
            while (t != FadeDuration)
            {
                // The delay runs only on the first pass; after it the flag marks the fade as
                // running.
                if (!isCoroutineRunning)
                {
                    yield return new WaitForSeconds(FadeDelay);

                    isCoroutineRunning = true;
                }

                if (fadeImg.Count > 0)
                {
                    for (int i = 0; i < fadeImg.Count; i++)
                    {
                        // Each step moves the alpha from its current value toward 0 by t, so the
                        // fade speeds up; with FadeDuration 0.4 and 20 ms frames, t grows by 0.05
                        // per frame.
                        fadeImg[i].color = new Color(1f, 1f, 1f, Mathf.Lerp(fadeImg[i].color.a, 0f, t));
                    }

                    // The first image stands for the whole set; when it reaches zero alpha, the
                    // flag is cleared and the coroutine stops.
                    if (fadeImg[0].color.a == 0)
                    {
                        isCoroutineRunning = false;
                        StopCoroutine(co);
                    }
                }

                yield return new WaitForEndOfFrame();

                t += Time.deltaTime / FadeDuration;
            }
        }
        #endregion


        #region Test Data Entry
        /// <summary>
        /// These context menu entries add sample rows from the component's inspector menu.
        /// </summary>
        [ContextMenu("PopulateData1")]
        public void testCreateData()
        {
            PopulateContainers("Nominal Dimension", "Width : 356 mm(1/4) \nLength : 419 mm(1/2) \nHeight : 718 mm(28-1/4)");
        }

        [ContextMenu("PopulateData2")]
        public void testCreateData2()
        {
            PopulateContainers("Material", "vitreous china with EverClean antimicrobial surface which inhibits the growth of stain and odor");
        }
        #endregion

        #region Populate product detail
        [ContextMenu("PopulateProductDetail")]
        public void testCreateProductData()
        {
            var productData = new List<(string, string)>();

            productData.Add(("Nominal Dimension", "Width : 356 mm(1/4) \nLength : 419 mm(1/2) \nHeight : 718 mm(28-1/4)"));
            productData.Add(("Material", "vitreous china with EverClean antimicrobial surface which inhibits the growth of stain and odor"));
        }
        #endregion
    }
}
