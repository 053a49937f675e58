/*
 * Supplies the shared RemoteDataService. It registers that service and itself, then OnInit loads
 * the local API configuration and asks the service to load every material name listed in
 * materialsDB. OnInit returns true once both awaits complete; an exception from either is not
 * caught here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORRATEC.NetworkService;
using UnityEngine;

public class ATNetworkModule : ATModule
{
    public RemoteDataService remoteDataService;
    public MaterialManagerSO materialsDB;

    public override void RegisterInstances()
    {
        // Keyed under the field's compile-time type, which is how ATLogin and ATAssetRetriever
        // look it up.
        ATApplication.RegisterInstance(remoteDataService);
        ATApplication.RegisterInstance(this);
    }

    public override async Task<bool> OnInit()
    {
        await DORRATEC.NetworkService.ApiConfig.GetLocalConfig();
        await SetUpMaterialsAsync();
        return true;
    }

    public async Task SetUpMaterialsAsync()
    {
        var materialNames = new List<string>();
        // Collects names in materialsDB order.
        for (int i = 0; i < materialsDB.materialLists.Count; i++)
        {
            materialNames.Add(materialsDB.materialLists[i].materialName);
        }

        await remoteDataService.LoadMaterialsFromAssetBundle(materialNames);
    }

    public string GetConnectedEnvironment()
    {
        var environment = DORRATEC.NetworkService.ApiConfig.GetCurrentEnvironment();
        // A whitespace-only environment is treated as none and yields null.
        if (!string.IsNullOrWhiteSpace(environment))
        {
            return environment;
        }

        return null;
    }
}
