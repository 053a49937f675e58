/*
 * Holds a placed product's remote product and series data, its metadata, child colliders and
 * mounting heights, and manages how it attaches to a parent product. Mounting heights are parsed
 * from the product's mounting-offset strings into at most one OffsetHeight per name and sorted by
 * value. When fewer than two exist, the category default is added as Standard, and Standard is
 * then picked if no current height is set. Connect attaches the object to a connection slot, or
 * directly to the parent at the lowest height, and Disconnect moves it back under the host
 * drawing. Smart asset configuration matches attribute key/value pairs to series configurations,
 * then hides unselected models, applies materials and replaces the product's mounting offsets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Remote = TaltaTia.Remote;

namespace DORRATEC
{
    /// <summary>
    /// Container for a Spec Kit product object and its metadata.
    /// </summary>
    public class ProductObject : MonoBehaviour
    {
        /// <summary>
        /// UpdateProductSpecificMountHeights reads mounting offsets from this, and
        /// ConfigureSmartAssetMountingOffsets overwrites them.
        /// </summary>
        public Remote.Types.ProductResult product;
        /// <summary>
        /// Assigned by UpdateSeriesData; it keeps its previous value when a name search finds
        /// nothing.
        /// </summary>
        public Remote.Types.SeriesResult series;
        public AssetMetadata assetMetadata;
        /// <summary>
        /// A non-null value means connected: Connect refuses while it is set, IsConnected tests it
        /// and Disconnect clears it.
        /// </summary>
        public ProductObject connectedToParentObject;
        /// <summary>
        /// Stays null when the product is attached directly to the parent instead of through a
        /// slot.
        /// </summary>
        public ConnectionObject connectionObjectUsed;
        public bool connectedDirectlyToParent = false;

        /// <summary>
        /// Disconnect reparents a connected product to this transform, so it must be assigned
        /// before that call.
        /// </summary>
        public DrawingObject hostDrawingObject;

        /// <summary>
        /// Filled by GeneratePrimitiveCollider as the union of child renderer bounds, taken while
        /// the object sits at the origin.
        /// </summary>
        private Bounds bounds;
        /// <summary>
        /// Refreshed on Awake and after each default smart configuration is applied.
        /// </summary>
        public Collider[] colliders;

        /// <summary>
        /// A heightName of NotApplicable means no height is chosen yet. UpdateMountHeights reads
        /// heightName without a null check, so this must be assigned before that call.
        /// </summary>
        public OffsetHeight currentOffsetHeight;

        /// <summary>
        /// Holds at most one entry per HeightName, because AddOrUpdateOffsetHeight overwrites an
        /// entry of the same name instead of adding another.
        /// </summary>
        public List<OffsetHeight> availableOffsetHeights = new List<OffsetHeight>();

        public bool IsMountIndependent;
        public bool IsPlaceableObject;

        /// <summary>
        /// An empty array, so TestSmartAssetConfiguration skips the first pass of
        /// SetSmartAssetConfiguration and applies only the default configurations.
        /// </summary>
        Remote.Types.ProductAttributeData[] attributes = { };

        private void Awake()
        {
            assetMetadata = GetComponent<AssetMetadata>();
            UpdateActiveColliders();
        }

        /// <summary>
        /// Called after clicking Initialize Product Object
        /// </summary>
        public void GeneratePrimitiveCollider()
        {
            // The object is moved to the origin with zero rotation so that the renderers' world
            // bounds line up with local space. Scale is not reset, so it stays in the result.
            // Position and rotation are restored afterwards.
            assetMetadata = GetComponent<AssetMetadata>();
            Vector3 ang = gameObject.transform.eulerAngles;
            Vector3 pos = gameObject.transform.position;
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.eulerAngles = Vector3.zero;
            MeshRenderer[] meshRenderArrChild = GetComponentsInChildren<MeshRenderer>();
            // The box is grown from the pivot, so it always contains it. For example, a single
            // mesh spanning y 1 to 2 on a fresh component gives a box centred at y 1 with height
            // 2.
            bounds.center = Vector3.zero;
            foreach (MeshRenderer mr in meshRenderArrChild)
            {
                Bounds b = mr.bounds;
                b.center -= transform.position;
                bounds.Encapsulate(b);
            }

            BoxCollider boxCollider = gameObject._GetOrAddComponent<BoxCollider>();
            boxCollider.center = bounds.center;
            boxCollider.size = bounds.size;

            gameObject.transform.position = pos;
            gameObject.transform.eulerAngles = ang;

            Debug.Log("Product object " + gameObject.name + " initialized!");
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive GameObjects by default, so colliders on FBX parts
        /// hidden by smart configuration drop out here.
        /// </summary>
        private void UpdateActiveColliders()
        {
            colliders = GetComponentsInChildren<Collider>();
        }

        /// <summary>
        /// Updates the list of available mounting heights, this includes available heights from DORRATEC and appoved regional heights.
        /// </summary>
        /// <param name="categoriesDB"></param>
        public void UpdateMountHeights(ProductCategoriesDB categoriesDB)
        {
            // Cleared first so that heights from an earlier call, or from offsets replaced since,
            // don't linger.
            availableOffsetHeights.Clear();

            //handle product specific heights
            UpdateProductSpecificMountHeights(categoriesDB);

            // With two or more heights the category default is not added. With one height the
            // default is added as Standard only when no Standard entry exists, and the list is
            // sorted again.
            if (availableOffsetHeights.Count > 1)
            {
                //sort by height
                availableOffsetHeights.Sort(delegate (OffsetHeight a, OffsetHeight b)
                {
                    // Ascending order puts the lowest height at index 0, which Connect uses when
                    // attaching directly to a parent.
                    return a.heightValue.CompareTo(b.heightValue);
                });
            }
            else
            {
                //empty or single element list, lets see whats up
                ProductCategory catForProduct = categoriesDB.productCategories.Find(x => (x.Category == assetMetadata.productCategory.Category));
                // When no category matches, nothing is added and the metadata keeps its category.
                // When one matches, the metadata takes the database instance. For example, a lone
                // Handicap "34" with a category default of "48" becomes Handicap 34 followed by
                // Standard 48.
                if (catForProduct != null)
                {
                    assetMetadata.productCategory = catForProduct;
                    if (!string.IsNullOrEmpty(catForProduct.defaultOffset) && !availableOffsetHeights.Exists(x => x.heightName == OffsetHeight.HeightName.Standard))
                    {
                        TryAddOffsetHeight(catForProduct.defaultOffset, OffsetHeight.HeightName.Standard);
                        availableOffsetHeights.Sort((a, b) => a.heightValue.CompareTo(b.heightValue));
                    }
                }
            }

            // If the list has no Standard entry, SetCurrentOffsetHeight returns false and the
            // current height stays NotApplicable.
            if (currentOffsetHeight.heightName == OffsetHeight.HeightName.NotApplicable)
            {
                Debug.Log("current height is undefined, setting it to the standard height");
                SetCurrentOffsetHeight(OffsetHeight.HeightName.Standard);
            }
        }

        /// <summary>
        /// Applies the same Standard fallback without rebuilding the list, so it only succeeds if
        /// UpdateMountHeights has already run.
        /// </summary>
        public void SetDefaultMountHeight()
        {
            if (currentOffsetHeight.heightName == OffsetHeight.HeightName.NotApplicable)
            {
                SetCurrentOffsetHeight(OffsetHeight.HeightName.Standard);
            }
        }

        /// <summary>
        /// If the product, its file, its unity data or its offsets are missing, nothing is added
        /// and the list stays as it was.
        /// </summary>
        private void UpdateProductSpecificMountHeights(ProductCategoriesDB categoriesDB)
        {

            //any custom offsets specified for this item?
            if (product?.file?.unity?.mountingOffsets != null)
            {
                //add known types
                Remote.Types.ProductResult.FileUnityMountingOffsets offsets = product.file.unity.mountingOffsets;
                // A Standard entry added here stops the category default from being added later in
                // UpdateMountHeights.
                TryAddOffsetHeight(offsets.mountHeight, OffsetHeight.HeightName.Standard);
                TryAddOffsetHeight(offsets.handicapHeight, OffsetHeight.HeightName.Handicap);
                TryAddOffsetHeight(offsets.childHeight, OffsetHeight.HeightName.Child);
                TryAddOffsetHeight(offsets.mountTop, OffsetHeight.HeightName.MountTop);
                TryAddOffsetHeight(offsets.mountUnder, OffsetHeight.HeightName.MountUnder);
                TryAddOffsetHeight(offsets.mountCountertop, OffsetHeight.HeightName.MountCountertop);

                //adding regional offsets
                TryAddOffsetHeight(offsets.OBCHeight, OffsetHeight.HeightName.OBCHeight);
                TryAddOffsetHeight(offsets.ADAHeight, OffsetHeight.HeightName.ADAHeight);
                TryAddOffsetHeight(offsets.NBCHeight, OffsetHeight.HeightName.NBCHeight);
            }
        }

        /// <summary>
        /// Null, empty and unparsable strings are skipped with no error. Parsing follows the
        /// current culture's number format. The original string is kept as the label, so "36" gives
        /// value 36 and label "36".
        /// </summary>
        private void TryAddOffsetHeight(string heightValueStr, OffsetHeight.HeightName heightName)
        {
            float offsetHeight = 0.0f;

            if (!string.IsNullOrEmpty(heightValueStr))
            {
                if (float.TryParse(heightValueStr, out offsetHeight))
                {
                    AddOrUpdateOffsetHeight(offsetHeight, heightName, heightValueStr);
                    Debug.Log(string.Format("added the height {0}", offsetHeight));
                }
            }
        }

        /// <summary>
        /// An existing entry with the same name is updated in place, so anything holding a
        /// reference to it, such as currentOffsetHeight, sees the new value.
        /// </summary>
        private void AddOrUpdateOffsetHeight(float heightValue, OffsetHeight.HeightName heightName, string heightValueStr)
        {
            bool offsetHeightExists = false;
            foreach (var offsetHeight in availableOffsetHeights)
            {
                if (offsetHeight.heightName == heightName)
                {
                    offsetHeightExists = true;
                    offsetHeight.heightValue = heightValue;
                    offsetHeight.heightLabel = heightValueStr;
                }
            }

            if (!offsetHeightExists)
            {
                OffsetHeight offsetHt = new OffsetHeight(heightValue, heightName, heightValueStr);
                availableOffsetHeights.Add(offsetHt);
            }
        }

        /// <summary>
        /// Reads AssetMetadata from the component again instead of the cached field. It returns
        /// null and logs an error when that component is missing.
        /// </summary>
        public ProductCategory GetProductCategory()
        {
            ProductCategory pc = null;
            AssetMetadata metadata = GetComponent<AssetMetadata>();

            if (metadata != null)
            {
                pc = metadata.productCategory;
            }
            else
            {
                Debug.LogError(string.Format("Could not determine product category for {0}", this));
            }

            return pc;
        }

        /// <summary>
        /// Returns false and changes nothing when the product is already connected. Otherwise it
        /// always returns true.
        /// </summary>
        public bool Connect(ProductObject parentProduct, ConnectionObject connection)
        {
            if (connectedToParentObject != null)
            {
                Debug.LogWarning("Connection of product " + gameObject.name +
                    " to parent " + parentProduct.gameObject.name +
                    " failed. Product " + gameObject.name +
                    " is already connected to " + connectedToParentObject.gameObject.name);
                return false;
            }

            connectionObjectUsed = connection;
            if (connection != null)
            {
                // Snaps the product to the slot's origin and rotation and marks the slot as in
                // use, so it is taken until Disconnect releases it.
                gameObject.transform.SetParent(connection.gameObject.transform);
                connection.connectionInUse = true;
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;
                connectedDirectlyToParent = false;
            }
            else
            {
                // Uses the first, and after sorting the lowest, available height.
                // UpdateMountHeights should therefore run first, or the product lands at the
                // parent's origin.
                gameObject.transform.SetParent(parentProduct.gameObject.transform);

                if (availableOffsetHeights.Count > 0)
                {
                    currentOffsetHeight = availableOffsetHeights[0];
                    // Heights are in inches and are converted to metres for the local Y.
                    transform.localPosition = new Vector3(0, Utils.InchToMetre(availableOffsetHeights[0].heightValue), 0);
                }
                else
                {
                    transform.localPosition = Vector3.zero;
                }

                connectedDirectlyToParent = true;
            }

            connectedToParentObject = parentProduct;

            return true;
        }

        /// <summary>
        /// Does nothing when the product is not connected. It releases the slot so another product
        /// can use it.
        /// </summary>
        public void Disconnect()
        {
            if (connectedToParentObject != null)
            {
                if (connectionObjectUsed != null)
                {
                    connectionObjectUsed.connectionInUse = false;
                }
                connectedToParentObject = null;
                transform.parent = hostDrawingObject.transform;
            }
        }

        public bool IsConnected()
        {
            return connectedToParentObject != null;
        }

        /// <summary>
        /// Returns -1 to tell a null list apart from an empty one.
        /// </summary>
        public int GetOffsetHeightsCount()
        {
            if (availableOffsetHeights != null)
            {
                return availableOffsetHeights.Count;
            }

            return -1;
        }

        /// <summary>
        /// Get all available heights as a list of floats
        /// </summary>
        public List<float> GetAvailableOffsetHeightValues()
        {
            // Returns a new list, so changing it does not affect availableOffsetHeights. Values
            // keep the list's order.
            List<float> availableOffsetHeightVals = new List<float>(availableOffsetHeights.Count);
            for (int i = 0; i < availableOffsetHeights.Count; i++)
            {
                availableOffsetHeightVals.Add(availableOffsetHeights[i].heightValue);
            }
            return availableOffsetHeightVals;
        }

        public OffsetHeight GetCurrentOffsetHeight()
        {
            return currentOffsetHeight;
        }

        /// <summary>
        /// Returns 0 both when no height is set and when the height is NotApplicable.
        /// </summary>
        public float GetCurrentOffsetHeightValue()
        {
            if (currentOffsetHeight != null && currentOffsetHeight.heightName != OffsetHeight.HeightName.NotApplicable)
            {
                return currentOffsetHeight.heightValue;
            }

            return 0;
        }

        /// <summary>
        /// Uses the first entry with the given name. On false, the current height is left
        /// unchanged.
        /// </summary>
        public bool SetCurrentOffsetHeight(OffsetHeight.HeightName offsetHeightName)
        {
            foreach (OffsetHeight offsetHeight in availableOffsetHeights)
            {
                if (offsetHeight.heightName == offsetHeightName)
                {
                    currentOffsetHeight = offsetHeight;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Callers responsibility to make sure it is part of the range.
        /// </summary>
        /// <param name="offsetHeight"></param>
        public void SetCurrentOffsetHeight(OffsetHeight offsetHeight)
        {
            // No check is made that the height belongs to availableOffsetHeights.
            currentOffsetHeight = offsetHeight;
        }

        public void TestSmartAssetConfiguration()
        {
            // Runs the configuration with the empty attributes array.
            SetSmartAssetConfiguration(attributes);
        }

        /// <summary>
        /// makes an API call to get the product after upload
        /// </summary>
        public async void UpdateSeriesData()
        {
            // Always targets the uat environment. Because this wrapper is async void, a caller
            // cannot await it or catch its exceptions.
            await UpdateSeriesData(ENVIRONMENT.uat);
        }

        /// <summary>
        /// makes an API call to get the product after upload
        /// </summary>
        /// <param name="env">Environment of an object to make the API call to</param>
        /// <returns></returns>
        public async Task UpdateSeriesData(ENVIRONMENT env)
        {
            // Sets credentials on the shared session, gets a login token, and then looks up the
            // series. It uses the ID parsed from the object name when there is one, and otherwise
            // searches by the parsed product number.
            string APP_ID = NetworkService.ApiConfig.APP_ID;

            Debug.Log(string.Format("Searching with app ID: {0} on {1}", APP_ID, env));

            //Add username and password for testing
            DORRATECRemoteSession.Session.SetUsername(AssetPipelineConfig.username);
            // Credentials must be set before GetToken, which uses them for the login request.
            DORRATECRemoteSession.Session.SetPassword(AssetPipelineConfig.password);

            //Set token from login
            string token = DORRATECRemoteSession.Session.GetToken(AssetPipelineConfig.AUTH_LOGIN_URI(env), false);

            Remote.ProductRequest request = new Remote.ProductRequest(NetworkService.RequestQueries.HEADER_APP_ID, APP_ID);
            request.SetToken(token);

            //Based on given id search
            //Get given product name from DORRATEC
            string seriesId = AssetPipelineConfig.ParseProductId(this.gameObject.name);
            if (!string.IsNullOrEmpty(seriesId))
            {
                var seriesData = await request.GetSeriesAsync(AssetPipelineConfig.SERIES_URI(env, seriesId));
                series = seriesData;
                // testStatus is compared case-insensitively. A pending status is only logged, and
                // the series data is still assigned.
                if (seriesData.testStatus.ToLower() == NetworkService.RequestQueries.TEST_STATUS_PENDING.ToLower())
                {
                    Debug.Log("Series " + seriesId + " is in pending! Reccomended: Check for draft");
                }
            }
            //Based on series name search
            //Parse out Name and find series ID
            else
            {
                string seriesName = AssetPipelineConfig.ParseProductNumber(this.gameObject.name);

                Remote.Types.SeriesResult[] seriesResults = await request.SearchSeriesAsync(AssetPipelineConfig.SERIES_SEARCH_URI(env), NetworkService.RequestQueries.SeriesSearchBySeriesName(seriesName));

                // Only the first search result is used. Any further matches are ignored.
                if (seriesResults.Length > 0)
                {
                    series = seriesResults[0];
                    if (series.testStatus.ToLower() == NetworkService.RequestQueries.TEST_STATUS_PENDING.ToLower())
                    {
                        Debug.Log("Series " + seriesName + " is in pending! Reccomended: Check for draft");
                    }
                }
                else
                {
                    Debug.LogError("No series found for '" + seriesName + "'!");
                }
            }
        }

        /// <summary>
        /// Runs in two passes. The first applies incoming attributes whose key has no default
        /// (non-option) configuration. The second goes through each default configuration, checks
        /// whether any incoming attribute value equals its name, and applies the entry with the
        /// matching isOption flag. For example, a default "Chrome" with no incoming "Chrome" value
        /// resolves to the default entry itself.
        /// </summary>
        public void SetSmartAssetConfiguration (Remote.Types.ProductAttributeData[] productAttribute)
        {
            // Returns before any change when no smart assets exist. The log reads product.name, so
            // product must be set.
            if (assetMetadata.smartAssets == null)
            {
                Debug.Log("This product (" + product.name + ") does not contain smart configuration");
                return;
            }

            // Lists the default configurations, marked by isOption false. The first pass skips
            // their keys and the second pass handles them.
            var defaultLists = assetMetadata.smartAssets.configurations.FindAll(x => x.isOption == false);

            for (int i = 0; i < productAttribute.Length; i++)
            { 
                string productAttributeKey = productAttribute[i].attributeKey;
                string productAttributeValue = productAttribute[i].value;

                //Find all config with same attributeKey (e.g. finish, number of a controller, etc.)
                List<SeriesConfiguration> selectedConfigsInAttribute = assetMetadata.smartAssets.configurations.FindAll(x => x.attributeKey == productAttributeKey);

                //Prevent a default attribute not set up as an option (read/write)
                if(selectedConfigsInAttribute.Count == 0)
                {
                    // Incoming attributes with no configuration for their key are ignored.
                    continue;
                }
                //Find the proper name of a config with same attributeKey
                SeriesConfiguration selectedConfigInAttribute = selectedConfigsInAttribute.Find(x => x.attributesName == productAttributeValue);


                //Exclude an attribute which has been changed to new attributeKey
                if (selectedConfigInAttribute != null)
                {
                    // Keys that have a default configuration are left to the second pass, so they
                    // are not applied twice.
                    if (defaultLists.Find(x => x.attributeKey == productAttributeKey) != null)
                    {
                        continue;
                    }

                    //Configure smart asset for model
                    if (selectedConfigsInAttribute.Find(x => x.FBX != null && x.FBX.Count > 0) != null)
                    {
                        ConfigureSmartAssetModels(selectedConfigsInAttribute, selectedConfigInAttribute);
                    }

                    //Configure smart asset for Material
                    if (selectedConfigInAttribute.selectedMaterial.Length > 0)
                    {
                        ConfigureSmartAssetMaterials(selectedConfigInAttribute);
                    }

                    //Configure smart asset for mountin offset
                    if (selectedConfigInAttribute.hasMountingOffset)
                    {
                        ConfigureSmartAssetMountingOffsets(selectedConfigInAttribute);
                    }
                }
            }

            //This step is applied for ProductAttributeData can have only default attribute names not a changed name
            //Configuration Options datas have unselected default arributes so that those situations need to be asset
            var selectedArributes = new List<Remote.Types.ProductAttributeData>(productAttribute);
            for (int i = 0; i < defaultLists.Count; i++)
            {
                string productAttributeKey = defaultLists[i].attributeKey;
                string productAttributeValue = defaultLists[i].attributesName;

                List<SeriesConfiguration> selectedConfigsInAttribute = assetMetadata.smartAssets.configurations.FindAll(x => x.attributesName == productAttributeValue);
                //Prevent a default attribute not set up as an option (read/write)
                if(selectedConfigsInAttribute.Count == 0)
                {
                    continue;
                }

                //Exclude an attribute not in productAttribute datas
                bool hasAttribute = selectedArributes.Find(x => x.value == productAttributeValue) != null;

                //hasAttribute true means it was selected. otherwise what is set as default in configuration list was chosen.
                SeriesConfiguration selectedConfigInAttribute = selectedConfigsInAttribute.Find(x => x.isOption == hasAttribute);
                //Exclude an attribute not set as default
                if (selectedConfigInAttribute != null)
                {
                    //Configure smart asset for model
                    ConfigureSmartAssetModels(selectedConfigsInAttribute, selectedConfigInAttribute);

                    //Configure smart asset for Material
                    if (selectedConfigInAttribute.selectedMaterial.Length > 0)
                    {
                        ConfigureSmartAssetMaterials(selectedConfigInAttribute);
                    }

                    //Configure smart asset for mountin offset
                    if (selectedConfigInAttribute.hasMountingOffset)
                    {
                        ConfigureSmartAssetMountingOffsets(selectedConfigInAttribute);
                    }

                    // Colliders are refreshed only in this pass, once after each default
                    // configuration is applied.
                    UpdateActiveColliders();
                }
            }
        }

        /// <summary>
        /// Removes the selected entry from the given list, which is a fresh FindAll result, so the
        /// stored configurations are not changed. It then deactivates FBX objects of the other
        /// entries unless the selected entry shares them. For example, with A{x,y} and B{y,z} and A
        /// selected, only z is hidden. Selected objects are never activated here.
        /// </summary>
        private void ConfigureSmartAssetModels(List<SeriesConfiguration> allConfigsInAttribute, SeriesConfiguration selectedConfigInAttribute)
        {
            //Set inactive for all configured fbx.
            allConfigsInAttribute.Remove(selectedConfigInAttribute);
            for (int i = 0; i < allConfigsInAttribute.Count; i++)
            {
                for (int j = 0; j < allConfigsInAttribute[i].FBX.Count; j++)
                {
                    if (!selectedConfigInAttribute.FBX.Contains(allConfigsInAttribute[i].FBX[j]))
                    {
                        allConfigsInAttribute[i].FBX[j].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the material by name in the shared materials database, logs an error and stops
        /// if it is not found. Only active FBX objects are changed, and each needs a Renderer on
        /// its own GameObject.
        /// </summary>
        private void ConfigureSmartAssetMaterials(SeriesConfiguration selectedConfigInAttribute)
        {
            //Find the material with the material name
            string materialName = selectedConfigInAttribute.selectedMaterial;
            var searchedShardMaterial = SpecBuilder.Instance.materialsDB.materialLists.Find(x => x.materialName == materialName);

            if (searchedShardMaterial == null)
            {
                Debug.LogError("<color=orange>Material <color=#00ADF1>" + materialName + "</color> does not exist in the material database</color>");
                return;
            }
            
            Material configMaterial = searchedShardMaterial.material;

            //Set material to all fbx in selected config only the selected fbx
            for (int i = 0; i < selectedConfigInAttribute.FBX.Count; i++)
            {
                if (selectedConfigInAttribute.FBX[i].activeSelf)
                {
                    // Assigning Renderer.material gives each renderer its own instance of the
                    // material instead of sharing the asset.
                    selectedConfigInAttribute.FBX[i].GetComponent<Renderer>().material = configMaterial;

                    Debug.Log("Set material  " + materialName);
                }
            }
        }

        /// <summary>
        /// Replaces the product's mounting offsets wholesale. product.file must exist, while
        /// missing unity data is created. The new heights take effect only when UpdateMountHeights
        /// runs again.
        /// </summary>
        private void ConfigureSmartAssetMountingOffsets(SeriesConfiguration selectedConfigInAttribute)
        {
            var defaultMountingOffset = selectedConfigInAttribute.selectedOffset;

            if (product.file.unity == null)
            {
                product.file.unity = new Remote.Types.ProductResult.ProductResultFileUnity();
            }

            product.file.unity.mountingOffsets = defaultMountingOffset;
        }
    }
}
