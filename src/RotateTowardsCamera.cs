using UnityEngine;

/// <summary>
/// Billboard that only turns on the vertical axis and scales with distance so it stays the same
/// size on screen.
/// </summary>
public class RotateTowardsCamera : MonoBehaviour
{
    public float objectScale = 1;
    public Camera cam;

    private Vector3 initialScale;

    private void Start()
    {
        initialScale = transform.localScale;
        if (cam == null)
            cam = Camera.main;
    }

    private void Update()
    {
        // Rotate towards the camera
        transform.LookAt(cam.transform);

        // Lock the X and Z axis rotation
        Vector3 angles = transform.rotation.eulerAngles;
        angles.x = 0;
        angles.z = 0;
        transform.rotation = Quaternion.Euler(angles);

        // Scale object to keep a constant scale
        Plane plane = new Plane(cam.transform.forward, cam.transform.position);
        // Distance is measured along the camera's forward direction, not straight-line, which
        // matches perspective size.
        float distance = plane.GetDistanceToPoint(transform.position);
        // Example: at 4 units away with objectScale 0.5, scale becomes initialScale × 2.
        transform.localScale = initialScale * distance * objectScale;
    }

}
