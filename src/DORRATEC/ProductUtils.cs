using UnityEngine;
using Remote = TaltaTia.Remote;

namespace DORRATEC
{
    public static class ProductUtils
    {
        /// <summary>
        /// Check whether the given gameobject is a floor object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a floor object</returns>
        public static bool IsFloorObject(GameObject go)
        {
            return go.CompareTag("Floor");
        }

        /// <summary>
        /// Check whether the given gameobject is a ceiling object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a ceiling object</returns>
        public static bool IsCeilingObject(GameObject go)
        {
            return go.CompareTag("Ceiling");
        }

        /// <summary>
        /// Check whether the given gameobject is a wall object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a wall object</returns>
        public static bool IsWallObject(GameObject go)
        {
            return go.CompareTag("Wall");
        }

        /// <summary>
        /// Check whether the given gameobject is a product object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a product object</returns>
        public static bool IsProductObject(GameObject go)
        {
            return go.CompareTag("Product");
        }

        /// <summary>
        /// Check whether the given gameobject is a drawing object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a drawing object</returns>
        public static bool IsDrawingObject(GameObject go)
        {
            return go.CompareTag("Drawing");
        }

        /// <summary>
        /// Check whether the given gameobject is a wall or floor or ceiling object
        /// </summary>
        /// <param name="go">The gameobject we want to check</param>
        /// <returns>Whether the given gameobject is a wall or floor or ceiling object</returns>
        public static bool IsRoomWallElement(GameObject go)
        {
            return (go.CompareTag("Wall") || go.CompareTag("Floor") || go.CompareTag("Ceiling"));
        }

        /// <summary>
        /// True only when a Windows asset bundle name and version are both present. product itself
        /// must not be null.
        /// </summary>
        public static bool hasUnityData(Remote.Types.ProductResult product)
        {
            bool hasUnity = (product.file != null && product.file.unity != null);

            if (hasUnity)
            {
                hasUnity = (product.file.unity.windows != null && !string.IsNullOrEmpty(product.file.unity.windows.assetBundle) && !string.IsNullOrEmpty(product.file.unity.windows.assetBundleVersion));
            }

            return hasUnity;
        }

        public static bool hasUnityData(Remote.Types.SeriesResult series)
        {
            bool hasUnity = (series.file != null && series.file.unity != null);

            if (hasUnity)
            {
                hasUnity = (series.file.unity.windows != null && !string.IsNullOrEmpty(series.file.unity.windows.assetBundle) && !string.IsNullOrEmpty(series.file.unity.windows.assetBundleVersion));
            }

            return hasUnity;
        }

        /// <summary>
        /// Picks the first entry that is non-null, not "discontinued" and has a non-zero id.
        /// Otherwise falls back to the first element, which may itself be null. Returns null for a
        /// null or empty array.
        /// </summary>
        public static Remote.Types.ProductResult GetBestDefaultProductInArray(Remote.Types.ProductResult[] products)
        {
            Remote.Types.ProductResult defaultUnityProduct = null;

            if (products != null && products.Length != 0)
            {
                System.Collections.Generic.List<Remote.Types.ProductResult> unitySeriesProducts = new System.Collections.Generic.List<Remote.Types.ProductResult>(products);

                // Comparison is exact and case-sensitive, so "Discontinued" would count as
                // available.
                defaultUnityProduct = unitySeriesProducts.Find(x => (x != null) && (x.status != "discontinued") && (x.id != 0));

                if (defaultUnityProduct == null)
                {
                    defaultUnityProduct = unitySeriesProducts[0];
                }
            }

            return defaultUnityProduct;
        }
    }
}
