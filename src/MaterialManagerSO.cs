/*
 * Keeps a list of named materials, each with a cutout variant and alternate names, and checks on
 * load for entries whose material reference is empty. For each such entry it looks for a matching
 * .mat file in the project's Resources/Materials folder and logs which of the two cases applies.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class SharedMaterial
{
    public string materialName;
    public Material material;
    public Material cutoutMaterial;
    public List<string> sharedMaterialNames;
}

[CreateAssetMenu(fileName = "MaterialManagerSO", menuName = "DORRATEC/Materials/Material Manager", order = 2)]
public class MaterialManagerSO : ScriptableObject
{
    [SerializeField] public List<SharedMaterial> materialLists;

    public void UpdateLostMaterialReferences()
    {
        // Relative path with Windows separators, so it resolves from the project root; if the
        // folder is missing (as in a built player), nothing is reported.
        if (!Directory.Exists("Assets\\DORRATECAssetPipeline\\Resources\\Materials"))
            return;
        List<string> materialPaths = new List<string>(Directory.GetFiles("Assets\\DORRATECAssetPipeline\\Resources\\Materials", "*.mat"));

        // Only entries with a null material are checked; entries that already have one are
        // skipped.
        for (int i = 0; i < materialLists.Count; ++i)
        {
            if (materialLists[i].material == null)
            {
                // Matches by exact file name, so an entry named Oak matches .../Oak.mat but not
                // oak.mat. Find returns null when nothing matches, and IsNullOrEmpty treats that
                // as missing.
                if (string.IsNullOrEmpty(materialPaths.Find(x => Path.GetFileName(x) == materialLists[i].materialName + ".mat")))
                {
                    Debug.LogWarning("<color=orange>Missing a material called <color=#3367C9>" + materialLists[i].materialName + "</color></color>");
                }
                else
                {
                    Debug.LogWarning("<color=#11C145>Material <color=#3367C9>" + materialLists[i].materialName + "</color> was not set because we are outside of the editor</color>");
                }                
            }
        }
    }

    /// <summary>
    /// Unity calls Awake on a ScriptableObject when the asset is loaded or created, so the check
    /// runs at that point.
    /// </summary>
    void Awake()
    {
        UpdateLostMaterialReferences();
    }
}
