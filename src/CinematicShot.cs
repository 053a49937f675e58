/*
 * Builds Cinemachine virtual-camera rigs as children of its own GameObject, one rig per shot type,
 * and stores every created object and component in the shared ShotObject so other code can drive
 * the shot. CreateCineMahineObjects records the parent, the black texture and the shot type, then
 * calls the builder for that type. Each builder creates a virtual camera with a fade handler and a
 * storyboard, then calls LinkCinemachineObject, which reads components that must already exist.
 * For dolly shots that also means the path and cart objects. The DollyCart type has no builder.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class CinematicShot : MonoBehaviour
{
    public ShotObject shotProp = new ShotObject();

    /// <summary>
    /// fadeHandler is assigned by LinkCinemachineObject, so this depends on a shot having been
    /// built before the object is enabled again with fadeOutOnAwake set.
    /// </summary>
    void OnEnable()
    {
        if (shotProp.fadeOutOnAwake)
        {
            shotProp.fadeHandler.FadeOutCamera(true);
        }
    }


    /// <summary>
    /// The three fields are stored before the switch because the builders and LinkCinemachineObject
    /// read them from shotProp.
    /// </summary>
    public void CreateCineMahineObjects(ShotTypes shotType, Texture blackTexture)
    {
        shotProp.parentObject = transform.gameObject;
        shotProp.blackTexture = blackTexture;
        shotProp.shotType = shotType;

        switch (shotType)
        {
            case ShotTypes.ProductZoom:
                ProductZoom();
                break;
            case ShotTypes.DollyCart:
                break;
            case ShotTypes.TrackedDollyCart:
                TrackedDollyCart();
                break;
            case ShotTypes.CenterRoomRotation:
                CenterOfRoomRotation();
                break;
            case ShotTypes.MainCameraFade:
                MainCameraFade();
                break;
            case ShotTypes.ExitPresentationView:
                ExitPresentationMode();
                break;
        }
    }

    /// <summary>
    /// AddDollyAndCart must come before LinkCinemachineObject(true), which reads the path and cart
    /// objects it creates; FindEmptySpaces only logs the raycast results.
    /// </summary>
    void TrackedDollyCart()
    {
        name = "Tracked Dolly Cart";
        shotProp.virtualCamera = CreateVirtualCamera();
        AddDollyAndCart();
        shotProp.isMoving = true;
        LinkCinemachineObject(true);

        FindEmptySpaces();
    }

    /// <summary>
    /// Moves the main camera to the manager's cameraStartPosition pose, calls StartAlphaOne and
    /// disables the parent.
    /// </summary>
    void ExitPresentationMode()
    {
        name = "Exit Camera";
        shotProp.virtualCamera = CreateVirtualCamera();

        LinkCinemachineObject();
        var posObject = CinematicCameraManager.Instance.cameraStartPosition;
        var camTrans = Camera.main.gameObject.transform;


        camTrans.position = posObject.position;
        camTrans.transform.rotation = posObject.rotation;

        shotProp.destroyWhenDone = true;

        shotProp.fadeHandler.StartAlphaOne();
        shotProp.parentObject.SetActive(false);
    }


    void ProductZoom()
    {
        name = "Product Zoom Camera";
        shotProp.virtualCamera = CreateVirtualCamera();

        AddDollyAndCart();
        shotProp.isMoving = true;

        LinkCinemachineObject(true);
    }

    void CenterOfRoomRotation()
    {
        name = "Center of Room Rotation";

        shotProp.virtualCamera = CreateVirtualCamera();
        LinkCinemachineObject();

        shotProp.ChangeLensPOV(100);
        shotProp.parentObject.SetActive(false);
        // Uses the floor centre from MeshCreator, or the world origin when no MeshCreator instance
        // exists.
        shotProp.vcam.transform.position = FindCenterOfRoom();
        // LookAt is cleared again at the end of this method, so this random target does not stay
        // set once building finishes.
        shotProp.vcam.LookAt = CinematicCameraManager.Instance.GetRandomProducts().transform;


        shotProp.fadeHandler.StartAlphaOne();

        //create script to handle camera rotation
        shotProp.virtualCamera.AddComponent<Rotate>();
        // Rotate takes its speed from the parent CinematicShot. RotateCam only sets a flag, and
        // the turning happens in later Update calls.
        shotProp.virtualCamera.GetComponent<Rotate>().RotateCam();
        shotProp.parentObject.SetActive(false);
        shotProp.vcam.LookAt = null;
    }

    /// <summary>
    /// Copies the main camera's field of view and pose so the rig matches the current view, then
    /// calls StartAlphaZero. Setting fadeOutOnAwake makes the next OnEnable call
    /// FadeOutCamera(true).
    /// </summary>
    void MainCameraFade()
    {
        name = "Main Camera Fade";

        shotProp.virtualCamera = CreateVirtualCamera();
        LinkCinemachineObject();

        var cam = Camera.main;
        shotProp.vcam.m_Lens.FieldOfView = cam.fieldOfView;
        shotProp.parentObject.transform.position = cam.transform.position;
        shotProp.parentObject.transform.rotation = cam.transform.rotation;

        shotProp.fadeHandler.StartAlphaZero();

        shotProp.fadeOutOnAwake = true;
        shotProp.destroyWhenDone = true;
        shotProp.parentObject.SetActive(false);
    }

    public Vector3 FindCenterOfRoom()
    {
        //Create a point on the plane 
        var centerOfRoom = Vector3.zero;

        if (DORRATEC.MeshCreator.instance != null)
        {
            centerOfRoom = DORRATEC.MeshCreator.instance.GetCenterOfFloor();
        }

        return centerOfRoom;
    }


    /// <summary>
    /// Probes 2 units out from the room centre along the six axes of a new unrotated GameObject,
    /// which are the world axes. Hits are only logged, and the holder object stays in the scene.
    /// </summary>
    public void FindEmptySpaces()
    {
        var _parentHolder = new GameObject();

        _parentHolder.name = "Center of room";
        var _centerOfRoom = FindCenterOfRoom();

        FireRayCast(_centerOfRoom, _parentHolder.transform.forward);
        FireRayCast(_centerOfRoom, _parentHolder.transform.right);
        FireRayCast(_centerOfRoom, _parentHolder.transform.up);

        FireRayCast(_centerOfRoom, -_parentHolder.transform.forward);
        FireRayCast(_centerOfRoom, -_parentHolder.transform.right);
        FireRayCast(_centerOfRoom, -_parentHolder.transform.up);
    }


    /// <summary>
    /// Prints the name of the first collider within 2 units, or a message when nothing is hit; it
    /// returns nothing.
    /// </summary>
    public void FireRayCast(Vector3 raycastStart, Vector3 direction)
    {
        RaycastHit hit;

        if (Physics.Raycast(raycastStart, direction, out hit, 2f))
        {
            if (hit.collider.gameObject != null)
            {
                print(hit.collider.name);
                return;
            }
        }
        else
        {
            print("Raycast returned Nothing");
        }
    }

    public void AddDollyAndCart()
    {
        shotProp.cinemachineSmoothPath = CreateCinemachineSmoothPathForVCamera();
        shotProp.cinemachineDollyCart = CreateCinemachineDollyCartForVCamera();
    }

    /// <summary>
    /// Fetches the components that CreateVirtualCamera added, parents the camera under parentObject
    /// and applies the black texture with blur fill. With dolly set, it also adds a tracked-dolly
    /// body and a composer aim stage, points both the dolly and the cart at the same smooth path,
    /// and resets that path to two default waypoints.
    /// </summary>
    void LinkCinemachineObject(bool dolly = false)
    {
        //Link our Cinemachine related variables

        shotProp.vcam = shotProp.virtualCamera.GetComponent<CinemachineVirtualCamera>();
        shotProp.storyboard = shotProp.virtualCamera.GetComponent<CinemachineStoryboard>();
        shotProp.fadeHandler = shotProp.virtualCamera.GetComponent<CinemachineFadeHandler>();

        shotProp.storyboard.m_Aspect = CinemachineStoryboard.FillStrategy.Blur;
        shotProp.virtualCamera.transform.SetParent(shotProp.parentObject.transform);

        shotProp.storyboard.m_Image = shotProp.blackTexture;

        if (dolly)
        {
            shotProp.vcam.AddCinemachineComponent<CinemachineTrackedDolly>();
            shotProp.vcam.AddCinemachineComponent<CinemachineComposer>();

            shotProp.trackedDolly = shotProp.vcam.GetCinemachineComponent<CinemachineTrackedDolly>();
            shotProp.composer = shotProp.vcam.GetCinemachineComponent<CinemachineComposer>();

            // Needs AddDollyAndCart to have run first, because both created objects are read here.
            shotProp.dollyCart = shotProp.cinemachineDollyCart.GetComponent<CinemachineDollyCart>();
            shotProp.smoothPath = shotProp.cinemachineSmoothPath.GetComponent<CinemachineSmoothPath>();

            shotProp.cinemachineDollyCart.transform.SetParent(shotProp.parentObject.transform);
            shotProp.cinemachineSmoothPath.transform.SetParent(shotProp.parentObject.transform);

            shotProp.trackedDolly.m_Path = shotProp.smoothPath;
            shotProp.dollyCart.m_Path = shotProp.smoothPath;


            shotProp.smoothPath.m_Waypoints = new CinemachineSmoothPath.Waypoint[2];
        }
    }

    /// <summary>
    /// Works only after a dolly build, since dollyCart and composer are set only by
    /// LinkCinemachineObject(true). It sets a cart speed of 0.05, full storyboard alpha, and a dead
    /// zone of half the screen in each axis.
    /// </summary>
    public void DefaultProductZoom()
    {
        shotProp.dollyCart.m_Speed = 0.05f;
        shotProp.storyboard.m_Alpha = 1;
        shotProp.composer.m_DeadZoneHeight = 0.5f;
        shotProp.composer.m_DeadZoneWidth = 0.5f;
    }

    /// <summary>
    /// The camera is created unparented; LinkCinemachineObject later parents it and fetches these
    /// three components.
    /// </summary>
    GameObject CreateVirtualCamera()
    {
        var vcamObject = new GameObject()
        {
            name = "Virtual Cinematic Camera"
        };

        vcamObject.AddComponent<CinemachineVirtualCamera>();

        //Add the fade handler component 

        vcamObject.AddComponent<CinemachineFadeHandler>();
        vcamObject.AddComponent<CinemachineStoryboard>();



        return vcamObject;
    }

    GameObject CreateCinemachineSmoothPathForVCamera()
    {
        var cinemachineSmoothPath = new GameObject()
        {
            name = "Camera Follow Path"
        };

        cinemachineSmoothPath.AddComponent<CinemachineSmoothPath>();
        return cinemachineSmoothPath;
    }

    GameObject CreateCinemachineDollyCartForVCamera()
    {
        var cinemachineDollyCart = new GameObject()
        {
            name = "Virtual Camera Dolly Cart"
        };

        cinemachineDollyCart.AddComponent<CinemachineDollyCart>();

        return cinemachineDollyCart;
    }
}
