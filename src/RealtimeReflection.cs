/*
 * Each frame places the reflection probe at the main camera's position mirrored below y = 0, so a
 * camera at height 2 puts the probe at -2, and re-renders it.
 */
using UnityEngine;

public class RealtimeReflection : MonoBehaviour
{

    private ReflectionProbe probe;
    private void Awake() {
        probe = GetComponent<ReflectionProbe>();
    }

    private void Update() {
        probe.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y * -1, Camera.main.transform.position.z);
        probe.RenderProbe();
    }


}
