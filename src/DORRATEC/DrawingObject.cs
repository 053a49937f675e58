using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC {
    public class DrawingObject : MonoBehaviour {

        //The drawing info that represents this object commonly retrieved from the endpoint
        public TaltaTia.Remote.Types.SpecResult.SpecDrawing drawing;

        //Boolean flag to identify if we are using an offline drawing instead of one retrieved from the endpoint
        public bool IsOfflineDrawing = false;

        //A list of products that are part of this particular Drawing
        public List<ProductObject> products = new List<ProductObject>();

        //The name Offline drawing name if this Drawing is offline
        public string offlineProductName = String.Empty;

        //A reference to the main product of the drawing
        public ProductObject mainProduct;

        //An instance identifier of those drawings that can duplicate
        public string drawingObjectInstanceId;

        /// <summary>
        /// Adds a product object to an existing drawing
        /// </summary>
        /// <param name="product">The product entity that represents the model</param>
        /// <param name="productGO">The Game Object that we wants to add to the products list indexed by this Drawing</param>
        /// <param name="forceAddAsMainProduct">Determines if it has to be added as main product to the Drawing</param>
        /// <returns>The product object attached to the Game Object</returns>
        public ProductObject AddProductObject(TaltaTia.Remote.Types.ProductResult product, GameObject productGO, bool forceAddAsMainProduct = false) {
            // Reuses the ProductObject if one is already on the GameObject, so adding it twice
            // does not attach a second component.
            ProductObject productObj = productGO._GetOrAddComponent<ProductObject>();
            //Assign product information
            productObj.product = product;
            
            // Only smart assets are configured from product attributes, so a null product is
            // allowed only when the object has no SmartAssets.
            if (productObj.GetComponent<SmartAssets>() != null) {
                productObj.SetSmartAssetConfiguration(product.GetAttributeData());
            }

            //Assign this drawing as the host of the product
            productObj.hostDrawingObject = this;
            // Duplicates are not checked, so adding the same object twice lists it twice.
            products.Add(productObj);
            if (forceAddAsMainProduct) {
                mainProduct = productObj;
            }
            return productObj;
        }

        /// <summary>
        /// Attaches the child products within this drawing to their corresponding hosts using the available rules engine
        /// </summary>
        /// <param name="connectionsRulesEngine">The rules engine used to resolve the connections</param>
        public void Assemble(ProductConnectionsRulesEngine connectionsRulesEngine) {
            // Tries every ordered pair of distinct products. A pair can be connected twice, once
            // in each direction, if rules allow both. Cost grows with the square of the product
            // count.
            foreach (var productObject in products) {
                foreach (var productChildObject in products) {
                    if(productObject.gameObject != productChildObject.gameObject) {
                        ConnectionObject availableConnectionObject = null;
                        // The outer product is passed as the child and the inner one as the host,
                        // matching CanConnectProducts' parameter order.
                        if (connectionsRulesEngine.CanConnectProducts(productObject, productChildObject, out availableConnectionObject)) {
                            if(availableConnectionObject!=null)
                                productObject.Connect(productChildObject, availableConnectionObject);
                            else
                                productObject.Connect(productChildObject, null);

                        }
                    }
                }
            }
        }

    }
}
