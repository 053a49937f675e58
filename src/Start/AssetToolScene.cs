using System.Collections.Generic;
using DORRATEC.NetworkService;
using UnityEngine;

/// <summary>
/// The asset tool's scene, as the missing scene asset held it: ATApplication with its modules in
/// order, each on its own object under the root (the login panel hides its own object), the shared
/// RemoteDataService, and the material list the server's materials bundle holds. The widgets the
/// modules name come from the scene-load rule.
/// </summary>
public static class AssetToolScene
{
    static readonly string[] MaterialNames = { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" };

    public static void Build()
    {
        var root = new GameObject("AssetTool");
        var application = root.AddComponent<ATApplication>();

        var network = Module<ATNetworkModule>(root, "Network");
        network.remoteDataService = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();
        network.materialsDB = ScriptableObject.CreateInstance<MaterialManagerSO>();
        network.materialsDB.materialLists = new List<SharedMaterial>();
        foreach (var name in MaterialNames)
        {
            network.materialsDB.materialLists.Add(new SharedMaterial { materialName = name });
        }

        application.modules = new List<ATModule>
        {
            network,
            Module<ATLogin>(root, "LoginPanel"),
            Module<ATHeader>(root, "Header"),
            Module<ATAssetRetriever>(root, "AssetRetriever")
        };
    }

    static T Module<T>(GameObject root, string name) where T : ATModule
    {
        var module = new GameObject(name);
        module.transform.SetParent(root.transform);
        return module.AddComponent<T>();
    }
}
