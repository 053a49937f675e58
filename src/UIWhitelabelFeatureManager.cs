/*
 * Turns on the feature GameObjects listed for whichever app id equals ApiConfig.APP_ID and leaves
 * every other GameObject as it is. The singleton instance is found lazily with FindObjectOfType.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

[System.Serializable]
public class WhitelabelFeatures
{
    public string appId;
    public List<GameObject> features;
}

public class UIWhitelabelFeatureManager : MonoBehaviour
{
    public List<WhitelabelFeatures> whitelabelFeatures;

    #region Singleton

    static UIWhitelabelFeatureManager instance;

    public static UIWhitelabelFeatureManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The first access scans the scene. If nothing is found, the field stays null and
                // later accesses scan again.
                instance = FindObjectOfType<UIWhitelabelFeatureManager>();
            }

            return instance;
        }
    }

    #endregion

    public void CheckForWhitelabelFeatures()
    {
        foreach (var i in whitelabelFeatures)
        {
            // Ordinal, case-sensitive comparison. Every matching entry is applied, so duplicate
            // app ids all activate their features.
            if (string.Equals(i.appId, DORRATEC.NetworkService.ApiConfig.APP_ID))
            {
                foreach (var x in i.features)
                {
                    x.gameObject.SetActive(true);
                }
            }
        }
    }
}
