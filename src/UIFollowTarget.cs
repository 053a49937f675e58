/*
 * Pins a UI element over a world object: the target's position is projected to screen pixels with
 * mainCam, written to the RectTransform, and the element is rotated about Z by the negated yaw of
 * the stored rotation.
 */
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera mainCam;

    public RectTransform rt;
    public Vector2 pos;
    public Quaternion rotation;

    public Canvas myCanvas;
    
    // Start is called before the first frame update
    void Start()
    {
        SetToTarget();
    }

    public void SetToTarget()
    {
        rt = GetComponent<RectTransform>();
        pos = mainCam.WorldToScreenPoint(target.position);
        rt.position = pos;
        rt.eulerAngles = new Vector3(0, 0, -rotation.eulerAngles.y);
    }

    public void UpdateTarget(Transform newTarget)
    {
        target = newTarget;
        rt = GetComponent<RectTransform>();
        pos = mainCam.WorldToScreenPoint(newTarget.position);
        rt.position = pos;
        // Rotation comes from the new target's parent, and SetToTarget reuses whatever was stored
        // last; for example, a parent yaw of 90 degrees gives a Z angle of -90.
        rotation = newTarget.parent.transform.rotation;
        rt.eulerAngles = new Vector3(0, 0, -rotation.eulerAngles.y);
    }
}
