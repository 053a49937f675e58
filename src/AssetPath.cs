/// <summary>
/// Holds the fixed folder and file locations for the asset pipeline and the product-data scriptable
/// objects, plus string checks that classify an asset path by extension or by the folder it lies
/// in. The checks are plain substring or suffix tests on the path string, so they touch no files
/// and never confirm that anything exists.
/// </summary>
public class AssetPath
{
    /// <summary>
    /// Pipeline folders written with forward slashes and a trailing slash; the folder checks below
    /// match entries as exact substrings, so a path must use the same separators and casing to
    /// match.
    /// </summary>
    public const string LOCAL_OBJECTS_DIRECTORY = "Assets/DORRATECAssetPipeline/LocalObjects/";
    public const string LOCAL_PREFABS_DIRECTORY = "Assets/DORRATECAssetPipeline/LocalPrefabs/";
    public const string REJECTED_PREFABS_DIRECTORY = "Assets/DORRATECAssetPipeline/RejectedPrefabs/";
    public const string UNVERIFIED_ASSETS_DIRECTORY = "Assets/DORRATECAssetPipeline/UnverifiedAssets/";
    /// <summary>
    /// These entries use backslash separators, so a substring test against them matches only path
    /// strings written with backslashes.
    /// </summary>
    public const string PREFAB_LIST_FILE = "Assets\\DORRATECAssetPipeline\\prefabs.txt";
    public const string MATERIALS_LIBRARY_DIRECTORY = "Assets\\DORRATECAssetPipeline\\Resources\\Materials";
    public const string MATERIALS_TEXTURES_DIRECTORY = "Assets\\DORRATECAssetPipeline\\Resources\\Materials\\Textures";
    public const string REMOTE_OBJECTS_DIRECTORY = "Assets\\DORRATECAssetPipeline\\RemoteObjects\\";
    public const string REMOTE_PREFABS_DIRECTORY = "Assets\\DORRATECAssetPipeline\\RemotePrefabs\\";
    public const string REMOTE_BUNDLES_DIRECTORY = "Assets\\DORRATECAssetPipeline\\RemoteBundles\\";
    public const string MISSING_MATERIALS_FROM_LIBRARY_LOG_PATH = "Assets/DORRATECAssetPipeline/missing_materials_from_library.txt";
    public const string PRODUCTS_NOT_FOUND_ON_SPECTOOL = "Assets/DORRATECAssetPipeline/products_not_found_on_SpecTool.txt";
    public const string SUPPORTED_REMOTE_PRODUCTS_LOG_PATH = "Assets/DORRATECAssetPipeline/supported_remote_products.txt";
    public const string SUPPORTED_PRODUCTS_SINGLE_PLATFORM_ASSETBUNDLE_LOG_PATH = "Assets/DORRATECAssetPipeline/supported_products_single_platform_assetbundle.txt";
    public const string SUPPORTED_PRODUCTS_MULTI_PLATFORM_ASSETBUNDLE_LOG_PATH = "Assets/DORRATECAssetPipeline/supported_products_multi_platform_assetbundles.txt";
    public const string PRODUCTS_MOUNTING_OFFSETS_SOURCE_FILE_PATH = "Assets/DORRATECAssetPipeline/MountingOffsetsSourceFiles/ProductsMountingOffsets.json";

    /// <summary>
    /// Folders holding the category, mount and connection scriptable-object assets; the DB_NAME
    /// entries further down are bare file names, not full paths.
    /// </summary>
    public const string PRODUCT_CATEGORIES_FOLDER = "Assets/TaltaTia/ScriptableObjects/ProductCategories/";
    public const string PRODUCT_SUBCATEGORIES_FOLDER = "Assets/TaltaTia/ScriptableObjects/ProductSubcategories/";
    public const string PRODUCT_SUBSUBCATEGORIES_FOLDER = "Assets/TaltaTia/ScriptableObjects/ProductSubsubcategories/";
    public const string PRODUCT_CATEGORY_RULES_FOLDER= "Assets/TaltaTia/ScriptableObjects/ProductCategoryRules/";
    public const string MOUNT_DEFINITIONS_FOLDER = "Assets/TaltaTia/ScriptableObjects/MountDefinitions/";
    public const string CONNECTION_TYPES_FOLDER = "Assets/TaltaTia/ScriptableObjects/ConnectionTypes/";
    public const string CONNECTION_RULES_FOLDER = "Assets/TaltaTia/ScriptableObjects/ConnectionRules/";
    public const string DEFAULT_MOUNT_OFFSETS_FOLDER = "Assets/TaltaTia/ScriptableObjects/ProductCategoryDefaultMountOffsets/";
    public const string PRODUCT_DATABASES_FOLDER = "Assets/TaltaTia/ScriptableObjects/Databases/";
    public const string PRODUCT_CATEGORIES_DB_NAME = "ProductCategoriesDB.asset";
    public const string PRODUCT_SUBCATEGORIES_DB_NAME = "ProductSubcategoriesDB.asset";
    public const string PRODUCT_SUBSUBCATEGORIES_DB_NAME = "ProductSubsubcategoriesDB.asset";
    public const string PRODUCT_CATEGORY_RULES_DB_NAME = "ProductCategoryRulesDB.asset";
    public const string CONNECTION_TYPES_DB_NAME = "ConnectionTypesDB.asset";
    public const string MOUNT_DEFINITIONS_DB_NAME = "MountDefinitionsDB.asset";
    public const string CONNECTION_RULES_DB_NAME = "ConnectionRulesDB.asset";
    public const string DEFAULT_MOUNT_OFFSETS_DB_NAME = "ProductCategoryDefaultMountOffsetsDB.asset";

    public static bool AssetIsFbxFile(string assetPath)
    {
        // Lowercasing first makes the test ignore case: "Chair.FBX" and "chair.fbx" both return
        // true, while "chair.fbx.meta" returns false.
        return assetPath.ToLower().EndsWith(".fbx");
    }
    public static bool AssetIsInMaterialsTexturesFolder(string assetPath)
    {
        // Case-sensitive substring test, so the folder may appear anywhere in the path, including
        // inside a longer folder name.
        return assetPath.Contains(MATERIALS_TEXTURES_DIRECTORY);
    }
    public static bool AssetIsInLocalObjectsFolder(string assetPath)
    {
        return assetPath.Contains(LOCAL_OBJECTS_DIRECTORY);
    }
    public static bool AssetIsInRemoteObjectsFolder(string assetPath)
    {
        return assetPath.Contains(REMOTE_OBJECTS_DIRECTORY);
    }
    public static bool AssetIsInObjectsFolder(string assetPath)
    {
        // True when either objects folder appears in the path, combining the two checks above.
        return assetPath.Contains(LOCAL_OBJECTS_DIRECTORY) || assetPath.Contains(REMOTE_OBJECTS_DIRECTORY);
    }
}
