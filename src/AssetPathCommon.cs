/*
 * Central place for the folder names and path builders used by the asset pipeline. Static getters
 * join Application.persistentDataPath or Application.streamingAssetsPath with fixed folder names,
 * so callers get full paths without assembling them. The Ensure helpers then create or clear those
 * folders before files are written into them. Nothing is cached: each getter rebuilds its path on
 * every call.
 */
using System.IO;
using UnityEngine;

public class AssetPathCommon : MonoBehaviour
{
    public const string PLATFORM_WINDOWS_FOLDER = "windows";
    public const string PLATFORM_MACOS_FOLDER = "macos";
    public const string PLATFORM_WEBGL_FOLDER = "webgl";
    
    /// <summary>
    /// Relative to the project root and written with Windows separators, unlike the persistent-data
    /// getters below, which yield absolute paths.
    /// </summary>
    public const string LOCAL_BUNDLES_DIRECTORY = "Assets\\DORRATECAssetPipeline\\LocalBundles";
    const string LOCAL_BUNDLES_FOLDER = "LocalBundles";
    const string SPEC_CACHE_FOLDER = "CachedSpecs";
    const string MASTERS_SPEC_CACHE_FOLDER = "CachedMastersSpecs";
    const string PROJECT_CACHE_FOLDER = "CachedProjects";
    const string BUNDLE_CACHE_FOLDER = "CachedBundles";
    const string CACHE_FOLDER = "Cache"; // Save in persistent data
    const string PRODUCT_IMAGES_CACHE_FOLDER = "ProductImagesCache";
    const string PRODUCT_CATEGORY_IMAGES_CACHE_FOLDER = "ProductCategoryImagesCache";
    const string PRODUCT_ASSETBUNDLES_CACHE_FOLDER = "ProductAssetbundlesCache";
    const string SPEC_CACHE_PATH = "Assets\\CachedSpecs";
    const string MASTERS_SPEC_CACHE_PATH = "Assets\\CachedMastersSpecs";
    const string PROJECT_CACHE_PATH = "Assets/CachedProjects";
    const string BUNDLE_CACHE_PATH = "Assets\\CachedBundles";

    public const string MATERIAL_ASSET_BUNDLES_NAME_WINDOWS = "materials_standalone";
    public const string MATERIAL_ASSET_BUNDLES_NAME_WEBGL = "materials_webgl";

    /// <summary>
    /// Yields the streaming assets path joined with "materials/windows". Path.Combine keeps the
    /// forward slash inside the second part as it is.
    /// </summary>
    public static string MATERIAL_ASSET_BUNDLES_FOLDER_WINDOWS
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath,"materials/" + PLATFORM_WINDOWS_FOLDER);
        }
    }
    public static string MATERIAL_ASSET_BUNDLES_FOLDER_WEBGL
    {
        get
        {
            return Path.Combine(Application.streamingAssetsPath,"materials/" + PLATFORM_WEBGL_FOLDER);
        }
    }
    /// <summary>
    /// Always returns the windows folder name, whatever platform is running.
    /// </summary>
    public static string CURRENT_PLATFORM_FOLDER
    {
        get
        {
            return PLATFORM_WINDOWS_FOLDER;
        }
    }

    public static string GetLocalBundlesPath()
    {
        return Path.Combine(Application.persistentDataPath,LOCAL_BUNDLES_FOLDER);
    }
    public static string GetSpecCachePath()
    {
        return Path.Combine(Application.persistentDataPath,SPEC_CACHE_FOLDER);
    }
    public static string GetMastersSpecCachePath()
    {
        return Path.Combine(Application.persistentDataPath,MASTERS_SPEC_CACHE_FOLDER);
    }
    /// <summary>
    /// Joins the persistent data path with a relative path that still contains the Assets folder,
    /// unlike the sibling helpers, which use bare folder names.
    /// </summary>
    public static string GetProjectCachePath()
    {
        return Path.Combine(Application.persistentDataPath,PROJECT_CACHE_PATH);
    }
    public static string GetBundleCachePath()
    {
        return Path.Combine(Application.persistentDataPath,BUNDLE_CACHE_FOLDER);
    }
    /// <summary>
    /// Nests two levels under persistent data: first Cache, then ProductImagesCache.
    /// </summary>
    public static string GetProductImageCachePath()
    {
        return Path.Combine(Application.persistentDataPath,CACHE_FOLDER,PRODUCT_IMAGES_CACHE_FOLDER);
    }

    public static string GetCategoryImagesCachePath()
    {
        return Path.Combine(Application.persistentDataPath,CACHE_FOLDER,PRODUCT_ASSETBUNDLES_CACHE_FOLDER);
      
    }
    public static string GetImagesCachePath()
    {
        return Path.Combine(Application.persistentDataPath,CACHE_FOLDER,PRODUCT_ASSETBUNDLES_CACHE_FOLDER);
    }
    public static string GetProductAssetbundlesCachePath()
    {
        
        return Path.Combine(Application.persistentDataPath,CACHE_FOLDER,PRODUCT_ASSETBUNDLES_CACHE_FOLDER);
    }
    /// <summary>
    /// Creates the directory, along with any missing parent folders, only when it is absent. An
    /// existing folder and its contents are left untouched.
    /// </summary>
    public static void EnsureDirectoryExists(string directory)
    {
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }
    /// <summary>
    /// Leaves the folder present and free of top-level files. Subfolders and the files inside them
    /// are not deleted. A missing folder is created, along with its parents.
    /// </summary>
    public static void EnsureEmptyDirectoryExists(string directory)
    {
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        else
        {
            // Delete all files
            string[] files = Directory.GetFiles(directory);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }
    }
}
