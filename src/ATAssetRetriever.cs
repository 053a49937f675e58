/*
 * Collects series from three input fields (ids, name searches, category ids) and checks each one's
 * downloadable asset bundles against the series attribute data. OnDownloadClicked resolves the
 * registered RemoteDataService, builds the list through GetSeries, then passes it to
 * DownloadSeriesBundles. That step loads, instantiates, validates and destroys one model per
 * enabled platform. The checks end in a single console summary. The three toggles decide which
 * platforms are checked and whether up-to-date series are reported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC.NetworkService;

public class ATAssetRetriever : ATModule
{
    /// <summary>
    /// Selects which platform branch of series.file.unity HasUnityData inspects.
    /// </summary>
    private enum PLATFORM
    {
        windows,
        webgl
    }

    [SerializeField] private TMP_InputField inpf_fileDestination;
    [SerializeField] private TMP_InputField inpf_seriesIds;
    [SerializeField] private TMP_InputField inpf_seriesNames;
    [SerializeField] private TMP_InputField inpf_categoryIds;

    /// <summary>
    /// Used with RemoveEmptyEntries, so "12, 34" gives ["12", "34"]. A name with spaces such as
    /// "Oak Desk" is searched as "Oak" and "Desk" separately.
    /// </summary>
    char[] separators = new char[] { ',', ' ' };

    /// <summary>
    /// All three start enabled; the toggle handlers flip them instead of reading the UI value.
    /// </summary>
    bool logWindows = true;
    bool logWebGL = true;
    bool logUpdated = true;

    public async void OnDownloadClicked()
    {
        // If the service was never registered, the lookup logs an error and nothing else happens.
        if (ATApplication.TryGetInstance(out RemoteDataService remoteDataService))
        {
            var seriesResults = await GetSeries(remoteDataService);
            // Empty when all three fields are blank or nothing matched.
            if (seriesResults.Count > 0)
            {
                await DownloadSeriesBundles(seriesResults, remoteDataService);
            }
            else
            {
                Debug.LogError("No Series found! Please input a series id or name");
            }
        }
    }

    public void OnWindowsToggle() => logWindows = !logWindows;

    public void OnWebGLToggle() => logWebGL = !logWebGL;

    public void OnUpdatedToggle() => logUpdated = !logUpdated;

    #region Data Picking
    /// <summary>
    /// Returns true for an existing directory and creates a missing one. Null or empty input, or
    /// any exception from CreateDirectory, returns false after logging.
    /// </summary>
    bool ValidateDestination(string path)
    {
        //Path
        if (!string.IsNullOrEmpty(path))
        {
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch
                {
                    Debug.LogError("INVALID PATH FORMAT");
                    return false;
                }
            }
        }
        else
        {
            Debug.LogError("NO PATH WAS GIVEN");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fields are read in the order ids, names, categories, and their results are appended without
    /// removing duplicates. A series matched both by id and by name is therefore processed twice.
    /// </summary>
    async Task<List<TaltaTia.Remote.Types.SeriesResult>> GetSeries(RemoteDataService remoteDataService)
    {
        var series = new List<TaltaTia.Remote.Types.SeriesResult>();

        if (!string.IsNullOrEmpty(inpf_seriesIds.text))
        {
            var inputSeries = parseSeries(inpf_seriesIds.text);
            foreach (string id in inputSeries)
            {
                // A null result is logged and skipped; the other ids continue.
                var result = await remoteDataService.GetSeriesAsync(id);
                if (result != null)
                {
                    series.Add(result);
                }
                else
                {
                    Debug.LogError($"<color=orange>Series <color=#CCAAFF>{id}</color> could not be found!</color>");
                }
            }
        }
        if (!string.IsNullOrEmpty(inpf_seriesNames.text))
        {
            var inputSeries = parseSeries(inpf_seriesNames.text);
            foreach (string input in inputSeries)
            {
                // Every match of each search term is added.
                var results = await remoteDataService.SearchSeriesAsync(RequestQueries.SeriesSearchBySeriesName(input));
                foreach (var r in results)
                {
                    series.Add(r);
                }
            }
        }
        if (!string.IsNullOrEmpty(inpf_categoryIds.text))
        {
            var inputSeries = parseSeries(inpf_categoryIds.text);
            foreach (string id in inputSeries)
            {
                var results = await remoteDataService.SearchAllSeriesInCategory(id);
                var insertedAmount = results.Length;

                Debug.Log($"{insertedAmount} series found in category {id}");
                foreach (var r in results)
                {
                    series.Add(r);
                }
            }
        }
        return series;
    }

    async Task DownloadSeriesBundles(List<TaltaTia.Remote.Types.SeriesResult> seriesResults, RemoteDataService remoteDataService)
    {
        // The header counts are added after the loop; log collects one line per finding.
        string logPrefix = $"<b>Series Download Log</b>\n";
        string log = "";
        // Counts logged series where at least one enabled platform had no data.
        int seriesWithDataOnOnly1Platform = 0;
        int seriesLogged = 0;
        int seriesSkipped = 0;

        foreach (var series in seriesResults)
        {
            var seriesMissingData = false;

            // A series with no data on either platform is skipped before it counts as logged,
            // whatever the toggles say.
            if (!HasUnityData(series, PLATFORM.windows) && !HasUnityData(series, PLATFORM.webgl)) 
            {
                seriesSkipped++;
                continue;
            }

            seriesLogged++;

            if (logWindows)
            {
                if (HasUnityData(series, PLATFORM.windows))
                {
                    var url = series.file.unity.windows.assetBundle;
                    var version = series.file.unity.windows.assetBundleVersion;
                    // Each platform's bundle is instantiated into the scene and destroyed after
                    // the check.
                    var model = UnityEngine.Object.Instantiate(await remoteDataService.DownloadProductAssetAsync($"{series.id}_windows", series.id.ToString(), url, version));
                    // Places the model at the origin.
                    model.transform.position = Vector3.zero;

                    // An empty result adds nothing; that happens only when logUpdated is off and
                    // the model matches.
                    var smartAssetData = ValidateSmartAssetData(series, model);
                    if (!string.IsNullOrEmpty(smartAssetData))
                    {
                        log += $"\n{smartAssetData} (Windows)";
                    }
                    // Unity defers Destroy to the end of the frame, so each model is removed only
                    // after the check.
                    UnityEngine.Object.Destroy(model);
                }
                else
                {
                    log += $"\nSeries {IdAndName(series.id, series.name)} is missing windows data";
                    seriesMissingData = true;
                }
            }

            if (logWebGL)
            {
                if (HasUnityData(series, PLATFORM.webgl))
                {
                    var url = series.file.unity.webgl.assetBundle;
                    var version = series.file.unity.webgl.assetBundleVersion;
                    var model = UnityEngine.Object.Instantiate(await remoteDataService.DownloadProductAssetAsync($"{series.id}_webgl", series.id.ToString(), url, version));
                    model.transform.position = Vector3.zero;

                    var smartAssetData = ValidateSmartAssetData(series, model);
                    if (!string.IsNullOrEmpty(smartAssetData))
                    {
                        log += $"\n{smartAssetData} (WebGL)";
                    }
                    UnityEngine.Object.Destroy(model);
                }
                else
                {
                    log += $"\nSeries {IdAndName(series.id, series.name)} is missing webgl data";
                    seriesMissingData = true;
                }
            }

            if (seriesMissingData)
            {
                seriesWithDataOnOnly1Platform++;
            }
        }

        // Example: 10 results with 2 skipped and 3 missing a platform gives "8/10 logged", "3/8
        // are missing data on one platform" and "2 skipped".
        logPrefix += $"\n{seriesLogged}/{seriesResults.Count} logged";
        logPrefix += $"\n{seriesWithDataOnOnly1Platform}/{seriesLogged} are missing data on one platform";
        logPrefix += $"\n{seriesSkipped} skipped because they lack data\n";
        Debug.Log(logPrefix + log);
    }

    /// <summary>
    /// Groups the model's SmartAssets configurations by attribute key. Each key must exist in the
    /// series attribute data, and every value in that data must appear among the key's
    /// configuration names. The first mismatch returns at once, so at most one problem per model is
    /// reported.
    /// </summary>
    string ValidateSmartAssetData(TaltaTia.Remote.Types.SeriesResult series, GameObject model)
    {
        var smartAssetConfigs = series.SeriesAttributesData();
        var smartAssetConfigsList = new List<TaltaTia.Remote.Types.SeriesAttributeData>(smartAssetConfigs);
        var modelSmartAsset = model.GetComponent<SmartAssets>();
        if (modelSmartAsset != null)
        {
            // The two lists run in parallel: configurationNames[i] holds the names for
            // attributeKeys[i]. For (color, Red), (color, Blue), (finish, Matte) they become
            // [color, finish] and [[Red, Blue], [Matte]].
            var attributeKeys = new List<string>();
            var configurationNames = new List<List<string>>();
            foreach (var configuration in modelSmartAsset.configurations)
            {
                if (attributeKeys.Contains(configuration.attributeKey))
                {
                    configurationNames[attributeKeys.IndexOf(configuration.attributeKey)].Add(configuration.attributesName);
                }
                else
                {
                    attributeKeys.Add(configuration.attributeKey);
                    configurationNames.Add(new List<string> { configuration.attributesName });
                }
            }

            for (int i = 0; i < attributeKeys.Count; i++)
            {
                // Only keys present on the model are checked; data attributes with no
                // configuration on the model are never examined.
                var attributeData = smartAssetConfigsList.Find(x => x.key == attributeKeys[i]);
                if (attributeData != null)
                {
                    foreach (var value in attributeData.values)
                    {
                        // The check runs one way only: extra configuration names on the model are
                        // accepted.
                        if (!configurationNames[i].Contains(value.value))
                        {
                            return $"<color=orange>Series {IdAndName(series.id, series.name)} lacks the value <b><color=red>{value.value}</color></b> in <b><color=red>{attributeKeys[i]}</color></b></color>";
                        }
                    }
                }
                else
                {
                    return $"<color=orange>Series {IdAndName(series.id, series.name)} has configurations for the attribute <b><color=red>{attributeKeys[i]}</color> that doesn't exist in data</b></color>";
                }
            }

            if (logUpdated)
            {
                // The count is of configuration entries, not distinct attribute keys.
                return $"<color=#3ed377>Series {IdAndName(series.id, series.name)} is up to date with {modelSmartAsset.configurations.Count} configurations</color>";
            }
            else
            {
                return null;
            }
        }
        else
        {
            return $"Series {IdAndName(series.id, series.name)} doesn't have a smart asset script";
        }
    }

    /// <summary>
    /// Parses all input IDs from the filter
    /// </summary>
    string[] parseSeries(string series)
    {
        // Space is also a separator, so the tokens it returns contain no spaces.
        string[] parse = series.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        foreach (string p in parse) { p.Trim(new char[] { ' ' }); }
        return parse;
    }

    /// <summary>
    /// True only when file, unity and the platform entry exist and both the bundle URL and the
    /// version are non-empty.
    /// </summary>
    bool HasUnityData(TaltaTia.Remote.Types.SeriesResult series, PLATFORM platform)
    {
        var exists = series.file != null && series.file.unity != null;
        if (platform == PLATFORM.webgl && exists)
        {
            exists = series.file.unity.webgl != null 
                     && !string.IsNullOrEmpty(series.file.unity.webgl.assetBundle)
                     && !string.IsNullOrEmpty(series.file.unity.webgl.assetBundleVersion);
        }
        if (platform == PLATFORM.windows && exists)
        {
            exists = series.file.unity.windows != null
                     && !string.IsNullOrEmpty(series.file.unity.windows.assetBundle)
                     && !string.IsNullOrEmpty(series.file.unity.windows.assetBundleVersion);
        }

        return exists;
    }

    /// <summary>
    /// Adds a component of the same runtime type and copies the public fields through reflection.
    /// Reference-typed fields end up pointing at the same objects, and properties and non-public
    /// fields are not copied.
    /// </summary>
    Component CopyComponent(Component original, GameObject destination)
    {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy;
    }

    string IdAndName(long id, string name) => IdAndName(id.ToString(), name);

    /// <summary>
    /// Rich-text tags colour the id and the name in the Unity console.
    /// </summary>
    string IdAndName(string id, string name) => $"<color=#CCAAFF>{id}</color>:<color=yellow>{name}</color>";
    #endregion
}
