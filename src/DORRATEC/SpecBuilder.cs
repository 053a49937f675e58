/*
 * Builds scene objects for the drawings of a remote spec and tracks them as one set.
 * SetCurrentSpec must run first, because BuildDrawing and GetMainProduct return null while no spec
 * is set. BuildDrawing creates a tagged root object for the drawing and instantiates each product
 * prefab that remoteDataService returns under it. It applies materials and mount heights, lets
 * DrawingObject.Assemble connect the products through the connections rules engine, then picks a
 * main product with fallbacks. Offline drawings take a single prefab from UIOfflineProductManager
 * instead. ClearSpec destroys every drawing registered through AddDrawingToSpec and drops the
 * spec.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using DORRATEC.NetworkService;

namespace DORRATEC
{
    public class SpecBuilder : MonoBehaviour
    {
        public ProductConnectionsRulesEngine productConnectionsRulesEngine;
        public WorldPlacementRulesEngine worldPlacementRulesEngine;

        public ProductCategoriesDB productCategoriesDB;
        public ConnectionTypesDB connectionTypesDB;
        public MaterialManagerSO materialsDB;

        public List<DrawingObject> drawingObjectsInSpec = new List<DrawingObject>();
        /// <summary>
        /// Keyed by product id as a string; GetMainProduct looks drafts up here so a draft's prefab
        /// and Unity asset can replace the spec product's.
        /// </summary>
        public Dictionary<string, TaltaTia.Remote.Types.ProductResult> draftProducts = new Dictionary<string, TaltaTia.Remote.Types.ProductResult>();

        /// <summary>
        /// Passed to ProductObject.UpdateMountHeights when online drawings are built;
        /// productCategoriesDB is the database read by UpdateProductCategoryProperties.
        /// </summary>
        public ProductCategoriesDB categoryDB;
        public RemoteDataService remoteDataService;

        private static SpecBuilder instance;
        public TaltaTia.Remote.Types.SpecResult currentSpec;

        /// <summary>
        /// Next suffix for drawing instance ids, so repeated builds of the same drawing id get
        /// distinct names; BuildDrawing advances it after each build.
        /// </summary>
        [SerializeField]
        private int currentDrawingInstanceId = 0;

        public static SpecBuilder Instance
        {
            get
            {
                // Falls back to a scene search when the getter runs before any Awake has set the
                // field; Awake then overwrites it with its own component.
                if (instance == null)
                {
                    instance = FindObjectOfType<SpecBuilder>();
                }

                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
            // Both rules engines are read from this same GameObject, so they must sit beside this
            // component or the fields end up null.
            productConnectionsRulesEngine = GetComponent<ProductConnectionsRulesEngine>();
            worldPlacementRulesEngine = GetComponent<WorldPlacementRulesEngine>();
        }

        public async Task SetUpMaterialsAsync()
        {
            // Names are gathered in the order of materialsDB.materialLists, and the task completes
            // only when the remote service has loaded them all.
            List<string> materialNames = new List<string>();
            for (int i = 0; i < materialsDB.materialLists.Count; i++)
            {
                materialNames.Add(materialsDB.materialLists[i].materialName);
            }
            await remoteDataService.LoadMaterialsFromAssetBundle(materialNames);
        }

        public ProductObject GetMainProduct(string drawingId)
        {
            if (currentSpec == null)
                return null;

            foreach (TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing in currentSpec.drawings)
            {
                // Created per spec drawing, so products from different drawings are never compared
                // with each other.
                List<ProductObject> productsCached = new List<ProductObject>();

                if (drawing.id.Equals(drawingId))
                {
                    foreach (TaltaTia.Remote.Types.ProductResult product in drawing.products)
                    {
                        TaltaTia.Remote.Types.ProductResult draft = GetDraftInSpec(product.id.ToString());

                        GameObject prefab;

                        // remote load prefab
                        if (draft != null)
                        {
                            // A draft registered under the spec product's id replaces that
                            // product's prefab.
                            prefab = remoteDataService.GetProductPrefab(draft.id.ToString());
                        }
                        else
                        {
                            prefab = remoteDataService.GetProductPrefab(product.id.ToString());
                        }

                        if (prefab != null)
                        {
                            ProductObject productObject = prefab.GetComponent<ProductObject>();

                            // This writes to the ProductObject on the prefab returned by the
                            // service, not on a scene instance.
                            productObject.product = product;

                            // if product is draft, switch unity asset for product to draft asset instance
                            if (draft != null)
                            {
                                // Only the Unity file reference comes from the draft; every other
                                // field stays from the spec product.
                                productObject.product.file.unity = draft.file.unity;
                            }

                            productsCached.Add(productObject);
                        }
                    }

                    // Find a product that uses alone in a drawing, i.e. main products of all connections can not be found in productsCached list
                    foreach (ProductObject productObject in productsCached)
                    {
                        if (productObject.assetMetadata.productCategory.canBeMainProduct)
                        {
                            // The first product that may be main and that no other product in the
                            // drawing could take as a child is returned. Example: if a frame's
                            // connection lists the handle's category as a child, the handle is
                            // skipped and the frame, which nothing accepts, is returned.
                            if (!ProductCanConnectToExistingConnections(productsCached, productObject))
                            {
                                return productObject;
                            }
                        }
                    }
                }
            }
            // Reached when no spec drawing has this id, when no prefab loaded, or when every
            // candidate could be attached to another product.
            return null;
        }

        private bool ProductCanConnectToExistingConnections(List<ProductObject> productsToCompare, ProductObject productBeingChecked)
        {
            foreach (ProductObject productObject in productsToCompare)
            {
                if (productObject == productBeingChecked)
                {
                    continue;
                }
                else
                {
                    // Checks connections on the other products only, so a product's own
                    // connections never count toward itself.
                    foreach (ConnectionObject connectionObject in productObject.assetMetadata.connections)
                    {
                        // True as soon as any connection type anywhere lists the checked product's
                        // category among its child categories.
                        if (connectionObject.connectionTypeSO.ChildProductCategories.Contains(productBeingChecked.assetMetadata.productCategory))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public DrawingObject BuildDrawing(string drawingId, string drawingInstanceId = null)
        {
            if (currentSpec == null)
            {
                return null;
            }

            bool drawingFound = false;
            DrawingObject drawingObject = null;

            // Every spec drawing with this id is built; when ids repeat, the last one built is
            // returned.
            foreach (TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing in currentSpec.drawings)
            {
                if (drawing.id.Equals(drawingId))
                {
                    drawingFound = true;
                    // An explicit instance id wins; otherwise the shared counter supplies one.
                    // Example: with the counter at 3 the root is named "Drawing_[name]_id_3".
                    string instanceId = string.IsNullOrEmpty(drawingInstanceId) ? currentDrawingInstanceId.ToString() : drawingInstanceId;

                    var createdDrawing = new GameObject("Drawing_[" + drawing.name + "]_" + drawing.id +"_"+ instanceId);
                    createdDrawing.tag = "Drawing";
                    // Registers the drawing in drawingObjectsInSpec so ClearSpec can later destroy
                    // it.
                    drawingObject = AddDrawingToSpec(drawing, createdDrawing);
                    drawingObject.drawingObjectInstanceId = instanceId;

                    foreach (TaltaTia.Remote.Types.ProductResult product in drawing.products)
                    {
                        GameObject productPrefabInstance = null;

                        GameObject prefab = remoteDataService.GetProductPrefab(product.id.ToString());
                        // Products whose prefab is not loaded are skipped without a warning, so a
                        // drawing can be built with fewer products than the spec lists.
                        if (prefab != null)
                        {
                            productPrefabInstance = InstantiateProductPrefab(prefab, product, Vector3.zero, Quaternion.identity, createdDrawing.transform);
                        }

                        if (productPrefabInstance != null)
                        {
                            ProductObject productObject = drawingObject.AddProductObject(product, productPrefabInstance);
                            // Materials and mount heights are applied to the scene instance only
                            // after it has been added to the DrawingObject.
                            remoteDataService.ApplyMaterialsToPrefab(productPrefabInstance);
                            productObject.UpdateMountHeights(categoryDB);

                            if (DorratecApplication.Instance.EnableDetailedDebugLogs)
                                Debug.Log($"Product added: {productObject.GetProductCategory()} {productObject.product.productNumber}");
                        }
                    }

                    // Assembly must run after all products are added, since connections are
                    // matched among the products of the drawing.
                    drawingObject.Assemble(productConnectionsRulesEngine);

                    // fallback, if main product is not set by rules engine
                    if (drawingObject.mainProduct == null)
                    {
                        foreach (ProductObject productObject in drawingObject.products)
                        {
                            if (productObject.connectedToParentObject != null)
                            {
                                Debug.Log(productObject.gameObject.name + "'s connectedToParentProduct is " + productObject.connectedToParentObject.gameObject.name);
                            }
                            // No break follows, so when several parentless products may be main,
                            // the last one in the products list wins.
                            if (productObject.connectedToParentObject == null && productObject.assetMetadata.productCategory.canBeMainProduct)
                            {
                                drawingObject.mainProduct = productObject;
                            }
                        }
                    }

					// Add default glow component
					drawingObject.gameObject._GetOrAddComponent<GlowObjectCmd>();

                    // Check for main product of each drawing
                    if (drawingObject.mainProduct != null)
                    {
                        if (DorratecApplication.Instance.EnableDetailedDebugLogs)
                            Debug.Log($"Main product of {drawingObject} is {drawingObject.mainProduct}");
                    }
                    else
                    {
                        Debug.LogWarning($"Main product of {drawingObject} is null, setting unofficial product as a main product");
                        // Last resort that ignores canBeMainProduct: the last parentless product
                        // becomes main, and mainProduct stays null only if every product has a
                        // parent.
                        foreach (ProductObject productObject in drawingObject.products)
                        {
                            if (productObject.connectedToParentObject == null)
                            {
                                drawingObject.mainProduct = productObject;
                            }
                        }
                    }
                }
            }

            // Nothing was created in this case, so the counter stays unchanged.
            if (!drawingFound)
            {
                Debug.LogWarning("Drawing " + drawingId + " was not found in the spec");
                return null;
            }

            if (string.IsNullOrEmpty(drawingInstanceId))
            {
                // Increment the drawing id, so we can create unique ids for drawings that have the same drawing id
                currentDrawingInstanceId++;
            }
            else
            {
                // A supplied id pushes the counter past itself. Example: id "7" with the counter
                // at 4 sets it to 8, while id "2" leaves it at 4. A non-numeric id makes int.Parse
                // throw a FormatException after the drawing has already been built.
                int instanceId = int.Parse(drawingInstanceId) + 1;
                if(instanceId > currentDrawingInstanceId)
                {
                    currentDrawingInstanceId = instanceId;
                }
            }

            Debug.Log("Built Drawing! " + drawingObject.gameObject.name, drawingObject.gameObject);
            return drawingObject;
        }

        /// <summary>
        /// Callers passing only two arguments reach the first overload, because C# prefers the
        /// overload that needs no default values.
        /// </summary>
        public DrawingObject BuildDrawing(string drawingId, string drawingInstanceId, bool isOfflineDrawing=false, string offlineProductName=null)
        {
            if (!isOfflineDrawing)
            {
                return BuildDrawing(drawingId, drawingInstanceId);
            }
            else
            {
                return BuildOfflineDrawing(offlineProductName, drawingInstanceId);
            }
        }

        public DrawingObject BuildOfflineDrawing(string offlineProductName, string drawingInstanceId = null)
        {
            GameObject offlineProductInScene = null;

            // The offline product name is both the lookup key and the source of the drawing's name
            // and id.
            GameObject prefab = UIOfflineProductManager.Instance.GetOfflineProductPrefab(offlineProductName);

            if (prefab == null)
            {
                Debug.LogWarning("Could not find prefab for offline product " + offlineProductName);
                return null;
            }

            var createdDrawing = new GameObject("OfflineDrawing_" + offlineProductName);
            createdDrawing.tag = "Drawing";
            // AddDrawingToSpec is not used here, so this drawing is not in drawingObjectsInSpec
            // and ClearSpec does not destroy it.
            DrawingObject drawingObject = createdDrawing.AddComponent<DrawingObject>();
            drawingObject.IsOfflineDrawing = true;
            drawingObject.offlineProductName = offlineProductName;
            // A synthetic SpecDrawing is built so code that reads drawingObject.drawing still
            // finds an id and a name.
            drawingObject.drawing = new TaltaTia.Remote.Types.SpecResult.SpecDrawing();
            drawingObject.drawing.id = "OfflineDrawing_" + offlineProductName;
            drawingObject.drawing.name = offlineProductName;
            // Without a supplied id the Unity object instance id is used, so the shared counter is
            // neither read nor advanced for offline drawings.
            drawingObject.drawingObjectInstanceId = string.IsNullOrEmpty(drawingInstanceId) ? createdDrawing.GetInstanceID().ToString() : drawingInstanceId;
            if (prefab != null)
            {
                // A null product is passed, so the instance is named "Category_[]_prefabName".
                offlineProductInScene = InstantiateProductPrefab(prefab, null, Vector3.zero, Quaternion.identity, createdDrawing.transform);
                offlineProductInScene.tag = "Product";
            }
            else
            {
                Debug.LogError("Offline product "+ offlineProductName +" could not be found in cache");
            }
            

            if (offlineProductInScene != null)
            {
                // Offline products get the default mount height, because no category database
                // lookup is made for them.
                drawingObject.AddProductObject(null, offlineProductInScene, true).SetDefaultMountHeight();
            }

            drawingObject.Assemble(productConnectionsRulesEngine);

            // fallback, if main product is not set by rules engine
            if (drawingObject.mainProduct == null)
            {
                foreach (ProductObject productObject in drawingObject.products)
                {
                    // As for online drawings, the last parentless product that may be main wins;
                    // no further fallback follows.
                    if (productObject.connectedToParentObject == null && productObject.assetMetadata.productCategory.canBeMainProduct)
                    {
                        drawingObject.mainProduct = productObject;
                    }
                }
            }

            drawingObject.gameObject._GetOrAddComponent<GlowObjectCmd>();

            return drawingObject;
        }

        private void UpdateProductScriptableObjectsProperties(ProductObject po)
        {
            UpdateProductCategoryProperties(po);
            UpdateProductConnectionTypesProperties(po);
        }

        private void UpdateProductConnectionTypesProperties(ProductObject po)
        {
        }

        /// <summary>
        /// Copies canBeMainProduct from every database entry whose Category string matches; with
        /// duplicates the last one wins, and with no match the value stays as it was.
        /// </summary>
        private void UpdateProductCategoryProperties(ProductObject po)
        {
            foreach (ProductCategory pc in productCategoriesDB.productCategories)
            {
                if (pc.Category.Equals(po.assetMetadata.productCategory.Category))
                {
                    po.assetMetadata.productCategory.canBeMainProduct = pc.canBeMainProduct;
                }
            }
        }

        /// <summary>
        /// Returns null only when no prefab is given. With a parent, the instance sits at the
        /// parent's origin and the position and rotation arguments are ignored; they are applied
        /// only when there is no parent.
        /// </summary>
        private GameObject InstantiateProductPrefab(GameObject productPrefab, TaltaTia.Remote.Types.ProductResult product, Vector3 position, Quaternion rotation, Transform parentDrawing)
        {
            GameObject productInScene = null;

            if (productPrefab != null)
            {
                productInScene = Instantiate(productPrefab);

                if (parentDrawing != null)
                {
                    productInScene.transform.parent = parentDrawing;
                    productInScene.transform.localPosition = Vector3.zero;
                }

                if (productInScene != null)
                {
                    AssetMetadata assetMetadata = productInScene.GetComponent<AssetMetadata>();

                    if (assetMetadata != null)
                    {
                        // The name keeps "Unknown" when the metadata has no category. Example:
                        // category "Door", product "A", prefab "P" gives "Door_[A]_P".
                        string _productCategoryName = "Unknown";

                        if (assetMetadata.productCategory != null)
                        {
                            _productCategoryName = assetMetadata.productCategory.Category;
                        }

                        productInScene.name = (_productCategoryName + "_[" + product?.name + "]_" + productPrefab.name);
                    }

                    if (parentDrawing == null)
                    {
                        productInScene.transform.SetPositionAndRotation(position, rotation);
                    }
                }
            }

            return productInScene;
        }

        private DrawingObject AddDrawingToSpec(TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing, GameObject drawingGO)
        {
            DrawingObject drawingObject = drawingGO.AddComponent<DrawingObject>();
            drawingObject.drawing = drawing;
            drawingObjectsInSpec.Add(drawingObject);

            return drawingObject;
        }

        public void SetCurrentSpec(TaltaTia.Remote.Types.SpecResult spec)
        {
            currentSpec = spec;
        }

        public void ClearSpec()
        {
            // Destroy only marks the objects for removal at the end of the frame; the list is
            // emptied right away. draftProducts is left as it is.
            foreach (DrawingObject drawingObject in drawingObjectsInSpec)
            {
                Destroy(drawingObject.gameObject);
            }

            drawingObjectsInSpec.Clear();
            currentSpec = null;
        }

        /// <summary>
        /// Runs Assemble again over every registered drawing with the same rules engine that
        /// BuildDrawing uses.
        /// </summary>
        private void AssembleDrawings()
        {
            foreach (DrawingObject drawingObject in drawingObjectsInSpec)
            {
                drawingObject.Assemble(productConnectionsRulesEngine);
            }
        }

        public TaltaTia.Remote.Types.SpecResult.SpecDrawing GetDrawingInSpec(string id)
        {
            TaltaTia.Remote.Types.SpecResult.SpecDrawing drawingResult = null;
            // Requires currentSpec to be set; with no spec set, reading drawings throws a
            // NullReferenceException. When ids repeat, the last match is returned.
            for (int i = 0; i < currentSpec.drawings.Length; i++)
            {
                if (currentSpec.drawings[i].id == id)
                {
                    drawingResult = currentSpec.drawings[i];
                }
            }
            return drawingResult;
        }

        public TaltaTia.Remote.Types.ProductResult GetDraftInSpec(string productId)
        {
            // Returns null when no draft is registered, which GetMainProduct treats as the product
            // not being a draft.
            if (draftProducts.ContainsKey(productId))
            {
                return draftProducts[productId];
            }
            else
            {
                return null;
            }
        }
    }
}
