/*
 * Caches prefabs by file id, materials by name, and links from product id to file id, so a
 * product's prefab is found in two lookups. Adding never overwrites a key. Only UpdateDraft
 * repoints a product that is already linked. Both link-only methods refuse a file id that has no
 * cached prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetCache : MonoBehaviour
{
    /// <summary>
    /// Keyed by file id; several products can point at the same entry through
    /// productPrefabMemoryCache.
    /// </summary>
    public Dictionary<string, GameObject> prefabMemoryCache = new Dictionary<string, GameObject>();
    public Dictionary<string, string> productPrefabMemoryCache = new Dictionary<string, string>();
    public Dictionary<string, Material> materialMemoryCache = new Dictionary<string, Material>();

    /// <summary>
    /// A file id already present keeps its first prefab, and a product already linked keeps its old
    /// file id, so re-adding product P with a new file F2 leaves P on F1.
    /// </summary>
    public void AddAssetPrefabToMemoryCache(string productId, string fileId, GameObject prefab)
    {
        if(!prefabMemoryCache.ContainsKey(fileId))
        {
            prefabMemoryCache.Add(fileId, prefab);
        }

        if(!productPrefabMemoryCache.ContainsKey(productId))
        {
            productPrefabMemoryCache.Add(productId, fileId);
        }
    }

    public bool AddProductPrefabLinkToExistingAsset(string productId, string fileId)
    {
        if (prefabMemoryCache.ContainsKey(fileId))
        {
            if (!productPrefabMemoryCache.ContainsKey(productId))
            {
                productPrefabMemoryCache.Add(productId, fileId);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns null both when the product has no link and when its linked file id has no prefab
    /// entry.
    /// </summary>
    public GameObject GetAssetPrefabFromMemoryCache(string productId)
    {
        if(productPrefabMemoryCache.ContainsKey(productId))
        {
            string fileId = productPrefabMemoryCache[productId];

            if(prefabMemoryCache.ContainsKey(fileId))
            {
                return prefabMemoryCache[fileId];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public void AddAssetMaterialToMemoryCache(string matName, Material mat)
    {
        if (!materialMemoryCache.ContainsKey(matName))
        {
            materialMemoryCache.Add(matName, mat);
        }
    }

    public Material GetAssetMaterialFromMemoryCache(string matName)
    {
        if(materialMemoryCache.ContainsKey(matName))
        {
            return materialMemoryCache[matName];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Unlike AddProductPrefabLinkToExistingAsset, this replaces an existing link. It still returns
    /// false and changes nothing when the file id is not cached.
    /// </summary>
    public bool UpdateDraft(string productId, string fileId)
    {
        if(prefabMemoryCache.ContainsKey(fileId))
        {
            if(!productPrefabMemoryCache.ContainsKey(productId))
            {
                productPrefabMemoryCache.Add(productId, fileId);
            }
            else
            {
                productPrefabMemoryCache[productId] = fileId;
            }

            return true;
        }
        else
        {
            return false;
        }
    }
}
