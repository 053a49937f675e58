/*
 * While RotateCamera is set, spins its object about the Y axis by the parent CinematicShot's
 * cameraRotSpeed degrees each frame, so the turn rate follows the frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    [SerializeField]
    CinematicShot shot;

    public bool RotateCamera = false;

    void OnEnable()
    {
    }

    void Awake()
    {
        shot = GetComponentInParent<CinematicShot>();
    }

    public void RotateCam()
    {
        RotateCamera = true;
    }

    public void StopRotateCam()
    {
        RotateCamera = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (RotateCamera)
        {
            transform.Rotate(new Vector3(0, shot.shotProp.cameraRotSpeed, 0));
        }
    }
}
