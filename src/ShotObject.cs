/*
 * Holds the state of one cinematic shot: its type, the GameObjects and Cinemachine components that
 * CinematicShot creates and links, the playback flags and the black storyboard texture.
 * ChangeLensPOV writes straight to vcam, so it needs LinkCinemachineObject to have run.
 */
using Cinemachine;
using UnityEngine;

[System.Serializable]
public class ShotObject
{
    [Header("ShotType")] 
    [ReadOnly]
    public ShotTypes shotType;

    [Header("Camera Objects/Transforms")] 
    public GameObject parentObject;
    public GameObject virtualCamera;
    public GameObject cinemachineSmoothPath;
    public GameObject cinemachineDollyCart;

    [Header("Cinemachine Objects")]
    public CinemachineVirtualCamera vcam;
    public CinemachineStoryboard storyboard;

    public CinemachineSmoothPath smoothPath;
    public CinemachineDollyCart dollyCart;
    public CinemachineTrackedDolly trackedDolly;
    public CinemachineComposer composer;
    public CinemachineFadeHandler fadeHandler;

    [Header("Shot Options/Setting")]
    public bool fadeOutOnAwake;
    public bool destroyWhenDone;
    public bool isMoving;

    public Texture blackTexture;

    public void ChangeLensPOV(int newFOV)
    {
        vcam.m_Lens.FieldOfView = newFOV;
    }

    /// <summary>
    /// Degrees per frame that Rotate turns the camera, limited to 0.05–0.2 in the inspector.
    /// </summary>
    [Range(0.05f,0.2f)]  
    public float cameraRotSpeed = 0.05f;



}
