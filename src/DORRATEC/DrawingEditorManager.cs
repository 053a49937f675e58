/*
 * Runs the drawing editor as a scene singleton: it loads one drawing object under DrawingRoot,
 * applies product additions and removals to that drawing's spec data, rebuilds its 3D model, and
 * either saves it remotely or discards the edits. SetDrawing must run first on each switch: it
 * snapshots the whole spec into originalSpec and resets needToRemoveDrawingFromSpec, which
 * ExitWithoutSaving and ExitDrawingEditor later depend on. currentDrawing is the shared state
 * every method reads; the product edit methods replace its products array, push it into
 * SpecBuilder's current spec, then recompute the add icons and the next category to search. Saving
 * calls UpdateRemoteDrawing before UpdateLocalSpecWithCurrentDrawing, so an unsaved placeholder
 * with id "0" gets its server id before the local spec is updated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

namespace DORRATEC
{
    public class DrawingEditorManager : MonoBehaviour
    {
        [Header("Player Input")]
        [Space(10)]
        public DrawingEditorCamera drawingEditorCamera;
        public CameraManager cameraManager;

        [Header("UI")]
        [Space(10)]
        public UITabsManager LeftTabsManager;
        public UIDrawingEditor drawingEditorUI;
        public UIProductEditorControllerManager productEditorsUI;

        [Header("Drawing Information")]
        [Space(10)]
        public Transform DrawingRoot;
        public SpecResult originalSpec;
        /// <summary>
        /// Starts with an empty drawing so CurrentDrawing.drawing and useAda have something to read
        /// before the first SetDrawing.
        /// </summary>
        private DrawingObject currentDrawing = new DrawingObject() { drawing = new SpecResult.SpecDrawing() };
        private DrawingObject originalDrawing;
        public DrawingObject CurrentDrawing => currentDrawing;
        public bool useAda => CurrentDrawing.drawing.useAccessibilityStandard;
        /// <summary>
        /// Recorded in SetDrawing before SetDrawingAnchor reparents the drawing and zeroes its
        /// transform.
        /// </summary>
        private Vector3 drawingLastPosition;
        private Vector3 drawingLastRotation;

        /// <summary>
        /// True while the current drawing is the placeholder added by CreateTempDrawing.
        /// ExitDrawingEditor removes that spec entry when this is set, and SaveDrawingChanges
        /// clears it once the drawing exists remotely.
        /// </summary>
        private bool needToRemoveDrawingFromSpec;
        private bool drawingCameFromScene;

        private static DrawingEditorManager instance;
        /// <summary>
        /// Looks the manager up lazily with FindObjectOfType on first access. If no instance is in
        /// the scene it returns null and searches again on the next call.
        /// </summary>
        public static DrawingEditorManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GameObject.FindObjectOfType<DrawingEditorManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Fire-and-forget overload: it builds the scene object for the spec drawing's id and
        /// forwards it. Callers such as CreateTempDrawing continue as soon as the inner call
        /// reaches its first pending await.
        /// </summary>
        public async void SetDrawing(SpecResult.SpecDrawing drawing)
        {
            await SetDrawing(SpecBuilder.Instance.BuildDrawing(drawing.id));
        }

        /// <summary>
        /// Swaps the editor to another drawing. It snapshots the spec, destroys the old model,
        /// takes over the new object, centres it under DrawingRoot, enters the DrawingEditor state,
        /// and then rebuilds the product editor UI and add icons from the drawing's products.
        /// </summary>
        public async Task SetDrawing(DrawingObject drawing)
        {
            // A copy of the spec taken on entry. ExitWithoutSaving restores it, so edits made in
            // the editor, which change the spec's own drawing, can be discarded.
            originalSpec = Newtonsoft.Json.JsonConvert.DeserializeObject<SpecResult>(Newtonsoft.Json.JsonConvert.SerializeObject(SpecBuilder.Instance.currentSpec));
            
            // remove existing model in editor
            if (currentDrawing != null)
            {
                // Unity's Destroy removes the object at the end of the frame, not at this call.
                Destroy(currentDrawing.gameObject);
            }

            // Read before SetDrawingAnchor below moves the object, so these values are the
            // drawing's placement before it entered the editor.
            drawingLastPosition = drawing.transform.localPosition;
            drawingLastRotation = drawing.transform.localEulerAngles;

            currentDrawing = drawing;
            originalDrawing = drawing;

            SetDrawingAnchor();

            // ExitWithoutSaving and OnApplicationQuit act only while this state is current.
            StateManager.Instance.EnterStateTrigger(DORRATECState.DrawingEditor);

            productEditorsUI.Init();
            // Cleared on every drawing switch, before the first await. CreateTempDrawing sets it
            // again after this call returns for unsaved placeholders.
            needToRemoveDrawingFromSpec = false;
            await productEditorsUI.UpdateAddIcons(currentDrawing.drawing);
            drawingEditorUI.Init(currentDrawing.drawing);
            Debug.Log("<color=#4289C3>Set Drawing with ID of</color> " + currentDrawing.drawing.id);
        }

        /// <summary>
        /// Prepares the editor UI for the drawing that is already loaded. It clears old add icons,
        /// closes open windows, and switches the catalog to drawing-editor navigation. It then
        /// opens the product catalog tab, locks every other left tab, and recreates the add icons.
        /// </summary>
        public async void EnterDrawingEditor()
        {
            Debug.Log("Enter drawing editor");
            productEditorsUI.RemoveAllAddIcons();

            // hover out all interactors
            EventManager.ClickEvent(UIDisplayManager.CloseAllWindows, null, false);
            
            drawingEditorUI.Init(currentDrawing.drawing);

            // Display OR create catalog
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.SetDrawingEditorNavigation();
            UIManager.Instance.ShowRightPanel(false);
            // Every tab except ProductCatalog is made non-interactable here, and ExitDrawingEditor
            // turns all of them back on.
            for (int i = 0; i < LeftTabsManager.tabs.Count; i++)
            {
                if (LeftTabsManager.tabs[i].tabInfo.tabId == UITabController.TabInfo.TabId.ProductCatalog)
                {
                    LeftTabsManager.tabs[i].TabClicked();
                }
                else
                {
                    LeftTabsManager.tabs[i].GetComponent<Button>().interactable = false;
                }
            }

            productEditorsUI.Init();
            await productEditorsUI.UpdateAddIcons(currentDrawing.drawing);
        }

        /// <summary>
        /// Leaves the editor. It ends any search, drops an unsaved placeholder from the spec, and
        /// restores room navigation, the tabs and the main camera. It then destroys the edited
        /// model and loads a fresh blank drawing, so the editor always holds some drawing.
        /// </summary>
        public void ExitDrawingEditor()
        {
            UIManager.Instance.uiProductCatalogManager.ProductSearch.ForceEndSearch();

            // Check for new drawing that was never saved and remove it
            if (needToRemoveDrawingFromSpec)
            {
                // Must run while currentDrawing is still the placeholder, because
                // RemoveDrawingFromLocalSpec matches on currentDrawing's id.
                RemoveDrawingFromLocalSpec();
            }

            // Let catalog navigate to cart again
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.SetRoomEditorNavigation();
            productEditorsUI.RemoveAllAddIcons();

            // Interactable tabs
            for (int i = 0; i < LeftTabsManager.tabs.Count; i++)
            {
                LeftTabsManager.tabs[i].GetComponent<Button>().interactable = true;
            }

            // Close the catalog
            UIManager.Instance.uiProductCatalogManager.productSearchResultDisplay.CloseWindow();

            // Switch back to camera
            cameraManager.gameObject.SetActive(true);
            drawingEditorCamera.gameObject.SetActive(false);

            // remove old model
            SpecBuilder.Instance.drawingObjectsInSpec.Remove(currentDrawing);
            Destroy(currentDrawing.gameObject);

            // create blank drawing
            CreateTempDrawing();
        }

        /// <summary>
        /// Guests only get the login prompt and nothing is saved. Otherwise it renames the drawing,
        /// creates or patches it remotely, merges it into the local spec, and refreshes My Spec,
        /// the scene and the cart. It then returns to the RoomEdit3D state with the My Spec tab
        /// selected.
        /// </summary>
        public async void SaveDrawingChanges(string newName)
        {
            if (DorratecApplication.IsGuest)
            {
                UIGuestLogin.Instance.InitPopUp();
                return;
            }
            currentDrawing.drawing.name = newName;

            // Captured before UpdateRemoteDrawing replaces id "0" with the server's id, so the
            // local merge can still find the placeholder entry.
            bool idWasZero = currentDrawing.drawing.id == "0";

            // update remote spec                
            await UpdateRemoteDrawing();

            // update local spec
            await UpdateLocalSpecWithCurrentDrawing(idWasZero);

            // Update my spec
            UIManager.Instance.PopulateWithSpec(SpecBuilder.Instance.currentSpec);

            // update scene
            SpecSceneManager.Instance.UpdateDrawingInstancesInScene(currentDrawing);

            SpecSceneManager.Instance.UpdateDrawingsInstances(false);
            
            UIManager.Instance.remoteDataService.UpdateProductsInSpec(SpecBuilder.Instance.currentSpec);
            
            // This second patch runs after UpdateLocalSpecWithCurrentDrawing has replaced draft
            // products with their fetched parent products. The patch inside UpdateRemoteDrawing
            // sent the products as they were before that replacement.
            await UIManager.Instance.remoteDataService.PatchDrawingAsync(SpecSceneManager.Instance.GetSpecId(), currentDrawing.drawing.id, currentDrawing.drawing.drawingPatchResult());
            
            needToRemoveDrawingFromSpec = false;

            // Check if we got an active drawing controller after changing it
            var specDrawingController = UIManager.Instance.uiMySpecManager.CheckIfDrawingExistsInPopulatedControllers(currentDrawing.drawing.id);
            // A card already shown in My Spec for this id gets its cart entry refreshed if it is
            // in the cart, and is then highlighted and flashed.
            if (specDrawingController != null)
            {
                if (specDrawingController.isOnCart || UIEcommerceManager.Instance.CheckIfDrawingIsInCart(specDrawingController))
                {
                    UIEcommerceManager.Instance.UpdateCartItem(specDrawingController, specDrawingController.categoryImage.sprite, specDrawingController.categoryImage.color);
                }

                specDrawingController.OnPointerEnter(null);
                specDrawingController.FlashCard();
                Debug.Log("Selected drawing " + specDrawingController.drawingTitle.text);
            }

            for (int i = 0; i < LeftTabsManager.tabs.Count; i++)
            {
                if (LeftTabsManager.tabs[i].tabInfo.tabId == UITabController.TabInfo.TabId.MySpec)
                {
                    LeftTabsManager.tabs[i].TabClicked();
                }
            }

            // Exit drawing editor but dont save changes to drawing becuse they were just saved to the remote profile
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }

        /// <summary>
        /// Does nothing outside the DrawingEditor state. Otherwise it puts back the spec copy taken
        /// by the last SetDrawing, discarding every local spec change since then.
        /// </summary>
        public void ExitWithoutSaving()
        {
            if (!StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor))
                return;

            SpecBuilder.Instance.currentSpec = originalSpec;
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }

        /// <summary>
        /// Unity calls this on quit. The spec is restored first, so ExitDrawingEditor then works on
        /// the restored spec.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (!StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor))
                return;

            ExitWithoutSaving();
            ExitDrawingEditor();
        }

        /// <summary>
        /// Adds a blank placeholder drawing with id "0" to the spec and loads it. The first
        /// existing id "0" entry is replaced, or the placeholder is appended; ids ["12","0","0"]
        /// become ["12",temp,"0"], and ["12"] becomes ["12",temp]. It returns true on every path.
        /// </summary>
        public bool CreateTempDrawing()
        {
            SpecResult.SpecDrawing tempDrawing = new SpecResult.SpecDrawing();
            // Read before SetDrawing replaces currentDrawing, so the blank drawing keeps the
            // previous drawing's accessibility setting.
            tempDrawing.useAccessibilityStandard = useAda;
            // An empty array, not null, because the product methods copy this array into a List,
            // which throws on null.
            tempDrawing.products = new ProductResult[0];
            tempDrawing.id = "0";
            List<SpecResult.SpecDrawing> originalDrawings = new List<SpecResult.SpecDrawing>(SpecBuilder.Instance.currentSpec.drawings);

            // create new_drawing_0 if one doesn't already exist
            bool replacedExistingDrawing = false;
            for (int i = 0; i < originalDrawings.Count; i++)
            {
                if (!replacedExistingDrawing && originalDrawings[i].id == "0")
                {
                    originalDrawings[i] = tempDrawing;
                    replacedExistingDrawing = true;
                }
            }

            if (!replacedExistingDrawing)
            {
                originalDrawings.Add(tempDrawing);
            }

            SpecBuilder.Instance.currentSpec.drawings = originalDrawings.ToArray();
            SetDrawing(tempDrawing);

            // Marks the placeholder so ExitDrawingEditor removes it from the spec if the user
            // leaves without saving.
            needToRemoveDrawingFromSpec = true;

            return true;
        }

        /// <summary>
        /// Appends the product to the drawing data even when it has no model. In that case it logs
        /// and records an analytics event, and the scene is not rebuilt. Afterwards it finds the
        /// first category still needing a product: 0 means the drawing is complete, and any other
        /// id starts a validation search for that category.
        /// </summary>
        public async void AddProductToCurrentDrawing(ProductResult product, GameObject model = null)
        {
            if (model == null)
            {
                Debug.Log("<color=orange>Warning! Product <color=#FFFF00>" + product.productNumber + "</color>has no unity data and cannot be displayed in DORRATEC</color>");
                var data = new Dictionary<string, object> { { "Product ID ", product.productNumber } };
                AnalyticsManager.instance.recordEvent("No DORRATEC Data", data);
            }
            
            productEditorsUI.RemoveAllAddIcons();

            // Add product to local drawing object
            List<ProductResult> originalProducts = new List<ProductResult>(currentDrawing.drawing.products);
            originalProducts.Add(product);
            // Arrays have a fixed size, so the products are copied into a list, extended and
            // written back as a new array.
            currentDrawing.drawing.products = originalProducts.ToArray();
            Debug.Log($"Added product {product.productNumber}, to drawing with {originalProducts.Count} products");

            // Update local spec
            UpdateLocalSpecWithCurrentDrawing();
            
            // Update display
            productEditorsUI.AddProduct(product);

            // update scene only if this is a new product
            if (model != null)
            {
                RebuildCurrentDrawing();
            }

            await productEditorsUI.UpdateAddIcons(currentDrawing.drawing);

            // Validate next category
            long nextCategoryId = productEditorsUI.GetFirstAddCategory();
            if (nextCategoryId == 0)
            {
                UIManager.Instance.uiProductCatalogManager.ProductSearch.SearchExceptionDrawingComplete(currentDrawing.drawing.id);
            }
            else
            {
                var nextCategoryName = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(nextCategoryId);
                Debug.Log($"Adding a search for category #{nextCategoryId} - {nextCategoryName}");
                ValidateDrawing(productEditorsUI.GetCategoryFilters(nextCategoryId), nextCategoryName, nextCategoryId);
            }
        }

        /// <summary>
        /// Removes the product from the drawing data, its editor row and the scene model, then
        /// picks the next category the same way AddProductToCurrentDrawing does.
        /// </summary>
        public async void RemoveProductFromDrawing(UIProductEditorController productEditorController, ProductResult product, bool willPatch = true)
        {
            // Remove product from local drawing object
            List<ProductResult> originalProducts = new List<ProductResult>(currentDrawing.drawing.products);
            // List.Remove takes out only the first matching entry, so a product listed twice keeps
            // one copy.
            originalProducts.Remove(product);
            currentDrawing.drawing.products = originalProducts.ToArray();

            // Update local spec
            UpdateLocalSpecWithCurrentDrawing();

            productEditorsUI.RemoveProduct(productEditorController);
            productEditorsUI.RemoveAllAddIcons();

            // Unlike adding, removal always rebuilds the scene model.
            RebuildCurrentDrawing();

            await productEditorsUI.UpdateAddIcons(currentDrawing.drawing);

            // Validate next category
            long nextCategoryId = productEditorsUI.GetFirstAddCategory();
            if (nextCategoryId == 0)
            {
                UIManager.Instance.uiProductCatalogManager.ProductSearch.SearchExceptionDrawingComplete(currentDrawing.drawing.id);
            }
            else
            {
                var nextCategoryName = UIManager.Instance.uiProductCatalogManager.CategoryBrowseManager.GetCategoryName(nextCategoryId);
                ValidateDrawing(productEditorsUI.GetCategoryFilters(nextCategoryId), nextCategoryName, nextCategoryId);
            }
        }

        /// <summary>
        /// Removes the first spec drawing whose id equals currentDrawing's id. The break keeps
        /// later duplicates, so ids ["0","5","0"] with current id "0" become ["5","0"].
        /// </summary>
        private void RemoveDrawingFromLocalSpec()
        {
            List<SpecResult.SpecDrawing> drawingList = new List<SpecResult.SpecDrawing>(SpecBuilder.Instance.currentSpec.drawings);
            for (int i = 0; i < drawingList.Count; i++)
            {
                if (drawingList[i].id == currentDrawing.drawing.id)
                {
                    drawingList.Remove(drawingList[i]);
                    break;
                }
            }
            SpecBuilder.Instance.currentSpec.drawings = drawingList.ToArray();
        }

        /// <summary>
        /// Replaces the scene object for the current drawing with a freshly built one for the same
        /// drawing id and instance id. The new object is built before the old one is removed from
        /// drawingObjectsInSpec and destroyed, and it is then centred under DrawingRoot.
        /// </summary>
        private void RebuildCurrentDrawing()
        {
            //Check for Asset bundles
            if (AssetBundleService.drawingsMissingAssetBundles.Any(x => x.id == currentDrawing.drawing.id))
            {
                Debug.LogWarning("This drawing has products without asset bundles!");
            };

            DrawingObject newObject = SpecBuilder.Instance.BuildDrawing(currentDrawing.drawing.id, currentDrawing.drawingObjectInstanceId);

            SpecBuilder.Instance.drawingObjectsInSpec.Remove(currentDrawing);
            Destroy(currentDrawing.gameObject);
            currentDrawing = newObject;
            SetDrawingAnchor();
        }

        /// <summary>
        /// Returns a Task: callers that do not await it continue before draft products are
        /// resolved, so the spec replacement below can run after the caller's next steps.
        /// </summary>
        private async Task UpdateLocalSpecWithCurrentDrawing(bool idWasZero = false)
        {
            var spec = SpecBuilder.Instance.currentSpec;

            bool newDrawing = true;
            List<SpecResult.SpecDrawing> originalDrawings = new List<SpecResult.SpecDrawing>();
            
            // Each draft product is swapped for the product fetched by its draftParentId. The
            // draft is kept in draftProducts under the fetched product's id, and only the first
            // draft per id is stored. Drafts with Unity data also get their asset bundle linked to
            // the fetched product.
            for (int i = 0; i < currentDrawing.drawing.products.Length; i++)
            {
                if (currentDrawing.drawing.products[i].draft)
                {
                    ProductResult draftProduct = currentDrawing.drawing.products[i];
                    // One awaited request per draft, run in sequence, so this loop takes as many
                    // round trips as there are drafts.
                    ProductResult newProduct = await UIManager.Instance.remoteDataService.GetProductAsync(draftProduct.draftParentId.ToString());

                    currentDrawing.drawing.products[i] = newProduct;
                    if (!SpecBuilder.Instance.draftProducts.ContainsKey(newProduct.id.ToString()))
                    {
                        SpecBuilder.Instance.draftProducts.Add(newProduct.id.ToString(), draftProduct);
                    }

                    // patch with front door product ID
                    if (ProductUtils.hasUnityData(draftProduct))
                    {
                        UIManager.Instance.remoteDataService.SetDraftAssetToProduct(draftProduct.file.unity.windows.assetBundle, newProduct.id.ToString());
                    }
                }
            }

            // replace drawing in spec
            originalDrawings = new List<SpecResult.SpecDrawing>();
            for (int i = 0; i < spec.drawings.Length; i++)
            {
                originalDrawings.Add(spec.drawings[i]);

                // replace drawing with updated drawing
                // check drawing id, check if drawing was new and newly replaced to 0
                if ((spec.drawings[i].id == currentDrawing.drawing.id) || (spec.drawings[i].id == "0" && idWasZero))
                {
                    spec.drawings[i] = currentDrawing.drawing;
                    newDrawing = false;
                }
            }

            if (newDrawing)
            {
                originalDrawings.Add(currentDrawing.drawing);
                // originalDrawings holds the untouched entries here, because this branch runs only
                // when nothing was replaced.
                spec.drawings = originalDrawings.ToArray();
            }

            SpecBuilder.Instance.SetCurrentSpec(spec);
        }

        /// <summary>
        /// A drawing with id "0" is first created remotely for the current spec. The returned id is
        /// written to the drawing and to every spec entry still carrying "0", and then the drawing
        /// is patched. SaveDrawingChanges does not use the returned id.
        /// </summary>
        private async Task<string> UpdateRemoteDrawing()
        {
            // if new drawing, use drawing/create to get id
            // check local manager if this is new
            if (currentDrawing.drawing.id == "0")
            {
                SpecResult.SpecDrawing drawing_0 = await UIManager.Instance.remoteDataService.CreateNewDrawingAsync(SpecSceneManager.Instance.GetSpecId());
                currentDrawing.drawing.id = drawing_0.id;

                for (int i = 0; i < SpecBuilder.Instance.currentSpec.drawings.Length; i++)
                {
                    if (SpecBuilder.Instance.currentSpec.drawings[i].id == "0")
                    {
                        SpecBuilder.Instance.currentSpec.drawings[i].id = drawing_0.id;
                    }
                }
            }

            // update remote spec with modified drawing
            await UIManager.Instance.remoteDataService.PatchDrawingAsync(SpecSceneManager.Instance.GetSpecId(), currentDrawing.drawing.id, currentDrawing.drawing.drawingPatchResult());

            return currentDrawing.drawing.id;
        }
        
        /// <summary>
        /// Passes the current drawing and the next category's filters to the product search, which
        /// looks for products that fit that category.
        /// </summary>
        public void ValidateDrawing(DORRATEC.NetworkService.SearchFilters filters, string category, long categoryId)
        {
            UIManager.Instance.uiProductCatalogManager.ProductSearch.ValidateDrawingSearch(currentDrawing, filters, category, categoryId);
        }

        public async Task<bool> ToggleDrawingADA(bool enable, bool setUpForExitDrawingEditor)
        {
            // Sets the flag to the toggle's state. The result is the new state read back through
            // useAda.
            CurrentDrawing.drawing.useAccessibilityStandard = enable;

            return useAda;
        }

        /// <summary>
        /// Puts the drawing under DrawingRoot with its main product's centre at the root's pivot,
        /// so RotateDrawing turns it about that centre. The root's rotation and the drawing's world
        /// transform are reset first.
        /// </summary>
        private void SetDrawingAnchor()
        {
            DrawingRoot.localEulerAngles = Vector3.zero;
            CurrentDrawing.transform.position = Vector3.zero;
            CurrentDrawing.transform.eulerAngles = Vector3.zero;

            //Find center of main product
            Bounds compositeBounds = new Bounds();
            compositeBounds.center = Vector3.zero;
            if (CurrentDrawing.mainProduct != null)
            {
                for (int j = 0; j < CurrentDrawing.mainProduct.colliders.Length; j++)
                {
                    Bounds colliderBound = CurrentDrawing.mainProduct.colliders[j].bounds;
                    // Makes each collider's bounds relative to the main product's position, which
                    // was just moved along with the drawing.
                    colliderBound.center -= CurrentDrawing.mainProduct.transform.position;
                    compositeBounds.Encapsulate(colliderBound);
                }
            }

            CurrentDrawing.transform.SetParent(DrawingRoot);
            // Shifting by minus the centre places the main product's centre on the root. With a
            // centre of (0,1,0), the drawing sits at local (0,-1,0); with no main product it sits
            // at the origin.
            CurrentDrawing.transform.localPosition = Vector3.zero - compositeBounds.center;
            CurrentDrawing.transform.localEulerAngles = Vector3.zero;
        }

        public void RotateDrawing(Vector3 rotationValue)
        {
            // Transform.Rotate takes Euler degrees in the root's local space by default, and the
            // drawing turns with its parent.
            DrawingRoot.Rotate(rotationValue);
        }
    }
}
