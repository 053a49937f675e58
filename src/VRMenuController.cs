/*
 * Keeps a menu at the VR camera, turned by its heading only, with the first child canvas set at a
 * distance.
 */
using UnityEngine;

public class VRMenuController : MonoBehaviour
{
    public Transform vrCamera;
    public float distance;

    GameObject canvasObj;
    RectTransform canvasRectTransform;

    void Awake()
    {
        canvasObj = transform.GetChild(0).gameObject;
        canvasRectTransform = canvasObj.GetComponent<RectTransform>();
        canvasRectTransform.position = Vector3.forward * distance;
    }

    void Update()
    {
        transform.position = vrCamera.position;
        // Only the yaw is copied, so the menu stays upright when the head tilts.
        transform.eulerAngles = Vector3.up * vrCamera.eulerAngles.y;
    }

}
