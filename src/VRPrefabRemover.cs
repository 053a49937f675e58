using UnityEngine;

public class VRPrefabRemover : MonoBehaviour
{
    void Awake()
    {
#if !UNITY_ANDROID
        var VRPrefab = GameObject.Find("VRPrefab(Clone)");
        if (VRPrefab != null)
            Destroy(VRPrefab);
#endif
    }
}
