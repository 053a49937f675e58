/*
 * Decides whether one product may attach to another: first by seeking a free, active connection
 * point on the host whose type accepts the child's category, then by a host and child category
 * pair in the rules database.
 */
using UnityEngine;


namespace DORRATEC {
    public class ProductConnectionsRulesEngine : MonoBehaviour {
        public ConnectionRulesDB connectionRulesDB;


        /// <summary>
        /// Returns true with connection set to the matched point, or true with connection null when
        /// only a database rule allows the pair; false leaves connection null.
        /// </summary>
        public bool CanConnectProducts(ProductObject childProduct, ProductObject hostProduct, out ConnectionObject connection) {
            connection = GetAvailableConnectionObject(childProduct, hostProduct);
            bool result = connection != null;

            if (!result) {
                // Argument order changes here: host first, child second, matching this helper's
                // parameters.
                result = CheckIfProductsCanConnectWithoutConnectionInfo(hostProduct, childProduct);
            }

            return result;
        }

        private ConnectionObject GetAvailableConnectionObject(ProductObject childProduct, ProductObject hostProduct) {
            // Points are checked in list order, so the first eligible one is returned; points
            // marked in use or inactive in the hierarchy are passed over.
            foreach (var connectionPoint in hostProduct.assetMetadata.connections) {
                if (!connectionPoint.connectionInUse && connectionPoint.gameObject.activeInHierarchy) {
                    if (IsConnectionCompatible(connectionPoint.connectionTypeSO, childProduct)) {
                        return connectionPoint;
                    }
                }
            }

            return null;
        }

        private bool IsConnectionCompatible(ConnectionTypeSO connection, ProductObject childProduct) {
            // An empty ChildProductCategories list never matches.
            for (int i = 0; i < connection.ChildProductCategories.Count; i++) {
                if (connection.ChildProductCategories[i].Equals(childProduct.GetProductCategory())) {
                    return true;
                }
            }

            return false;
        }

        private bool CheckIfProductsCanConnectWithoutConnectionInfo(ProductObject hostProduct, ProductObject childProduct) {
            foreach (var connectionRule in connectionRulesDB.connectionRules) {
                // Categories here come from assetMetadata.productCategory, not GetProductCategory
                // as in the connection-point check.
                if (connectionRule.hostProductCategory.Equals(hostProduct.assetMetadata.productCategory)) {
                    if (connectionRule.childProductCategory.Equals(childProduct.assetMetadata.productCategory)) {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
