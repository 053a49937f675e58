using System.Collections.Generic;
using DORRATEC.NetworkService;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The asset tool's scene, as the missing scene asset held it: ATApplication with its modules in
/// order, each on its own object under the root (the login panel hides its own object), the shared
/// RemoteDataService, the material list the server's materials bundle holds, and the modules' buttons. The widgets the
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

        var login = Module<ATLogin>(root, "LoginPanel");
        var retriever = Module<ATAssetRetriever>(root, "AssetRetriever");
        application.modules = new List<ATModule>
        {
            network,
            login,
            Module<ATHeader>(root, "Header"),
            retriever
        };

        // The login panel's button; the retriever's download button and its toggles of what the
        // audit logs (Windows, WebGL, up-to-date series), on at first as the log starts.
        MainScene.Button(login.gameObject, login.OnLoginButtonClicked);
        MainScene.Button(retriever.gameObject, retriever.OnDownloadClicked);
        foreach (UnityAction onToggle in new UnityAction[] { retriever.OnWindowsToggle, retriever.OnWebGLToggle, retriever.OnUpdatedToggle })
        {
            var toggle = MainScene.Panel<Toggle>(retriever.transform, onToggle.Method.Name);
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(_ => onToggle());
        }
    }

    static T Module<T>(GameObject root, string name) where T : ATModule
    {
        var module = new GameObject(name);
        module.transform.SetParent(root.transform);
        return module.AddComponent<T>();
    }
}
