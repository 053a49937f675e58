/*
 * Holds the spec's drawing data (filled through SetDrawingData and SetProductData) and turns it
 * into drawing tabs that each contain product entries. GenerateAllUIElements reconciles the data
 * with what already exists. A drawing whose DrawingID already has a tab updates that tab, creating
 * entries for new product ids and destroying entries whose ids are gone; any other drawing gets a
 * new tab and container. It reruns on I2 language changes while the component is enabled.
 * uiSpecDrawingControllers is the tab list used for selection, lookup, cart status and clearing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Object = UnityEngine.Object;
using System.Linq;
using I2.Loc;
using System;
using DORRATEC.NetworkService;

namespace DORRATEC
{
    public class UIMySpecManager : MonoBehaviour
    {
        #region Fields

        private static UIMySpecManager instance;

        /// <summary>
        /// Lazily found through FindObjectOfType. This class never assigns the instance itself.
        /// </summary>
        public static UIMySpecManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIMySpecManager>();
                }

                return instance;
            }
        }
        
        public TextMeshProUGUI specTitle;

        /// <summary>
        /// Indexed by SetProductData's drawingElement, so positions must match the order in which
        /// SetDrawingData added the drawings.
        /// </summary>
        public List<SpecDrawing> specUIDrawingData;

        [Header("Drawing Controller")]
        [Space(10)]
        public Color active;
        public Color inactive;

        [Space(10)]
        public Transform contentSpecDrawing;
        public GameObject prefabUISpecDrawing;

        [Header("Product Container")]
        [Space(10)]
        public GameObject prefabUIContainerSpecProduct;
        
        [Header("Product Controller")]
        [Space(10)]
        public GameObject prefabUISpecProduct;
        public GameObject prefabUIProductDivider;
        
        [Space(10)]
        public UISpecDrawingAdd addDrawingBtn;

        /// <summary>
        /// Product names longer than this are shortened through Utils.TruncateString.
        /// </summary>
        private const int productNameMaxChars = 16;

        public List<UISpecDrawingController> uiSpecDrawingControllers = new List<UISpecDrawingController>();

        #endregion

        #region Unity Methods

        void OnEnable()
        {
            LocalizationManager.OnLanguageChange += GenerateAllUIElements;
        }

        void OnDisable()
        {
            LocalizationManager.OnLanguageChange -= GenerateAllUIElements;
        }

        #endregion

        #region Initialization
        /// <summary>
        /// Generates tabs for Drawings and each section containing Products.
        /// </summary>
        public void GenerateAllUIElements()
        {
            //Assign drawing and each drawing product content data
            for (int i = 0; i < specUIDrawingData.Count; i++)
            {
                // A null product list is replaced with an empty one so that the loops below can
                // iterate it.
                if (specUIDrawingData[i].specProduct == null)
                {
                    specUIDrawingData[i].specProduct = new List<SpecDrawing.SpecProduct>();
                }

                UISpecDrawingController findUI = CheckIfDrawingExistsInPopulatedControllers(specUIDrawingData[i]);

                //Drawing tab already existing
                if (findUI != null)
                {
                    PopulateDrawingObjectData(findUI, specUIDrawingData[i]);

                    //Find out if products get added or removed
                    var controllersInScene = new List<UISpecProductController>(findUI.panelContainerProduct.GetComponentsInChildren<UISpecProductController>());

                    foreach (var specProduct in specUIDrawingData[i].specProduct)
                    {
                        var alreadyExists = false;

                        for (int n = 0; n < controllersInScene.Count; n++)
                        {
                            var controller = controllersInScene[n];

                            // After a match, the remaining iterations only call UpdatePage.
                            if (alreadyExists)
                            {
                                findUI.UpdatePage();
                                continue;
                            }

                            if (controller.productId == specProduct.ProductID)
                            {
                                alreadyExists = true;
                                controllersInScene.Remove(controller);
                            }
                        }

                        if (!alreadyExists)
                        {
                            //Object is new, added to spec
                            PopulateProductObject(specProduct.ImageIcon, specProduct.ProductID, specProduct.ProductName, specProduct.ProductNumber, specProduct.ProductCategory, findUI.panelContainerProduct.GetComponentInChildren<UISpecProductsContainer>().transform, specUIDrawingData[i].DrawingID);
                        }
                    }

                    //Remove removed controllers
                    foreach (var controller in controllersInScene)
                    {
                        //Object is gone, removed from specific spec
                        Destroy(controller.gameObject);
                    }

                    findUI.UpdatePage();
                }
                //New Drawing tab is need
                else
                {
                    //Creates tab UI for product details
                    findUI = Instantiate(prefabUISpecDrawing, contentSpecDrawing).GetComponent<UISpecDrawingController>();
                    Transform contentProduct = Instantiate(prefabUIContainerSpecProduct, findUI.panelContainerProduct).transform;
                    PopulateDrawingObjectData(findUI, specUIDrawingData[i]);


                    // Creates and populates Drawing Product UI.
                    var productControllers = new List<UISpecProductController>();
                    foreach (SpecDrawing.SpecProduct prodProdMatchedToIndex in specUIDrawingData[i].specProduct)
                    {
                        productControllers.Add(PopulateProductObject(
                           prodProdMatchedToIndex.ImageIcon,
                             prodProdMatchedToIndex.ProductID,
                             prodProdMatchedToIndex.ProductName,
                             prodProdMatchedToIndex.ProductNumber,
                             prodProdMatchedToIndex.ProductCategory,
                             contentProduct,
                             specUIDrawingData[i].DrawingID
                        ));
                    }

                    findUI.UpdatePage();
                }
            }
            
            // Moves the add-drawing button after all tabs, including any just created.
            addDrawingBtn.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Turns off each product tab after it has been created.
        /// </summary>
        /// <returns></returns>
        private IEnumerator DeactivatePanelProducts()
        {
            for (int i = 0; i < uiSpecDrawingControllers.Count; i++)
            {
                yield return new WaitForEndOfFrame();
                if (i > 0)
                    uiSpecDrawingControllers[i].panelContainerProduct.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Generate UI

        /// <summary>
        /// Binds the drawing data, passes its id to the product container, refreshes the tab image,
        /// and appends the controller to uiSpecDrawingControllers.
        /// </summary>
        private void PopulateDrawingObjectData(UISpecDrawingController uiDrawController, SpecDrawing drawing)
        {
            uiDrawController.Drawing = drawing;
            uiDrawController.panelContainerProduct.GetComponentInChildren<UISpecProductsContainer>().drawingID = drawing.DrawingID;
            uiDrawController.SetImage();
            uiSpecDrawingControllers.Add(uiDrawController);
        }

        /// <summary>
        /// Clears all content under the Drawing and Content Product tabs.
        /// </summary>
        public void ClearSpecDrawingsPanel()
        {
            // Destroys every tab's GameObject (deferred until the end of the frame) and empties
            // the list.
            int amount = uiSpecDrawingControllers.Count;
            if (amount < 1)
                return;

            for (int i = 0; i < amount; i++)
            {
                Destroy(uiSpecDrawingControllers[i].gameObject);
            }

            uiSpecDrawingControllers.Clear();
        }

        /// <summary>
        /// Show only the selected Drawing tab with its respective Products
        /// </summary>
        /// <param name="specController"></param>
        public void SelectTab(UISpecDrawingController specController)
        {
            // Exactly the given tab is selected. Passing null deselects every tab and marks the
            // add-drawing button as the selected tab.
            foreach (var tab in uiSpecDrawingControllers)
            {
                tab.SetSelected(tab == specController);
            }

            addDrawingBtn.SetThisTab(specController == null);
        }

        /// <summary>
        /// Amount of product per Drawing and panelContainerProduct
        /// </summary>
        /// <param name="parentTransform"></param>
        /// <returns></returns>
        private int GetProductAmount(Transform parentTransform)
        {
            int amount = 0;
            // Counts direct children only, not deeper descendants.
            foreach (Transform child in parentTransform)
            {
                amount++;
            }

            return amount;
        }

        /// <summary>
        /// Generates Product UI container inside Drawing under sections
        /// </summary>
        /// <param name="imageIcon"></param>
        /// <param name="prodNo"></param>
        /// <param name="prodName"></param>
        /// <param name="contentProductLocation"></param>
        public UISpecProductController PopulateProductObject(Texture2D imageIconTexture, string prodId, string prodName, string prodNumber, string prodCategory, Transform contentProductLocation, string drawingId)
        {
            // Instantiates the product prefab under the given container, fills it, and returns it
            // so the caller can keep it.
            UISpecProductController prodController = Instantiate(prefabUISpecProduct, contentProductLocation).GetComponent<UISpecProductController>();
            PopulateProductObjectData(prodController, imageIconTexture, prodId, prodName, prodNumber, prodCategory, drawingId);
            return prodController;
        }

        private void PopulateProductObjectData(UISpecProductController uiProdController, Texture2D imageIconTexture, string prodId, string prodName, string prodNumber, string prodCategory, string drawingId)
        {
            // imageIconTexture must be non-null because its size is read here. UIManager
            // substitutes debugTex for missing images.
            Rect spriteRect = new Rect(0, 0, imageIconTexture.width, imageIconTexture.height);
            Sprite imgIconSprite = Sprite.Create(imageIconTexture, spriteRect, new Vector2(0.5f, 0.5f), 100);
            uiProdController.imageIcon.sprite = imgIconSprite;
            uiProdController.productName.text = Utils.TruncateString(prodName, productNameMaxChars);
            uiProdController.productNumber.text = prodNumber;
            uiProdController.productCategory.text = prodCategory;
            uiProdController.productId = prodId;
            uiProdController.drawingId = drawingId;
        }

        /// <summary>
        /// This checks if the drawing you are looking at already exists in the Spec Container Panel.  If it exists already, this does not readd this specific
        /// drawing.
        /// </summary>
        /// <param name="drawing"></param>
        /// <returns></returns>
        private UISpecDrawingController CheckIfDrawingExistsInPopulatedControllers(SpecDrawing drawing)
        {
            // Returns the first tab whose bound drawing has the same DrawingID, or null if there
            // is none.
            for (int i = 0; i < uiSpecDrawingControllers.Count; i++)
            {
                if (uiSpecDrawingControllers[i].Drawing.DrawingID == drawing.DrawingID)
                {
                    return uiSpecDrawingControllers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// String overload of the same first-match lookup.
        /// </summary>
        public UISpecDrawingController CheckIfDrawingExistsInPopulatedControllers(string drawingId)
        {
            for (int i = 0; i < uiSpecDrawingControllers.Count; i++)
            {
                if (uiSpecDrawingControllers[i].Drawing.DrawingID == drawingId)
                {
                    return uiSpecDrawingControllers[i];
                }
            }

            return null;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Used for creating data for Drawing a Section on the UITabs with its respective id and naming.
        /// This is called UISpecManager
        /// </summary>
        /// <param name="drawID"></param>
        /// <param name="drawTitle"></param>
        public void SetDrawingData(string drawID, string drawTitle, string drawProdQty)
        {
            // Appends a new entry, so its index is Count-1 right after this call.
            SpecDrawing specData = new SpecDrawing();

            specData.SetDrawing(drawID, drawTitle, drawProdQty);
            specUIDrawingData.Add(specData);
        }

        /// <summary>
        /// Used for setting the data for the product data that will be put under drawings and sections with its unique id.
        /// Called from UISpecManager
        /// </summary>
        /// <param name="drawingElement"></param>
        /// <param name="prodID"></param>
        /// <param name="imgIcon"></param>
        /// <param name="prodName"></param>
        /// <param name="prodNo"></param>
        public void SetProductData(int drawingElement, string prodID, Texture2D imgIcon, string prodName, string prodNo, string prodCategory)
        {
            SpecDrawing.SpecProduct prodData = new SpecDrawing.SpecProduct();

            prodData.SetProduct(prodID, imgIcon, prodName, prodNo, prodCategory);

            // A null entry is skipped silently, while an out-of-range index throws from the List
            // indexer.
            if (specUIDrawingData[drawingElement] != null)
            {
                if (specUIDrawingData[drawingElement].specProduct == null)
                {
                    specUIDrawingData[drawingElement].specProduct = new List<SpecDrawing.SpecProduct>();
                }
                specUIDrawingData[drawingElement].specProduct.Add(prodData);
            }
        }

        #endregion

        public void UpdateCartStatusForDrawing(string drawingId, bool status)
        {
            // drawingId must belong to an existing tab. Otherwise Find returns null and the next
            // line throws.
            UISpecDrawingController controller = uiSpecDrawingControllers.Find(x => string.Equals(x.Drawing.DrawingID, drawingId));

            controller.UpdateCartStatus(status);
        }
    }
}
