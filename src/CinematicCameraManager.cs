using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using DORRATEC;
using Random = UnityEngine.Random;

public class CinematicCameraManager : MonoBehaviour
{
    private static CinematicCameraManager instance;
    public CinematicShot currentCinematicShot;
    public CinematicShot lastCinematicShot;
    private int index;
    public List<GameObject> objectsToTrack = new List<GameObject>();
    public LinkedList<CinematicShot> cinematicShots = new LinkedList<CinematicShot>();
    public List<GameObject> drawings = new List<GameObject>();
    public Texture blackTexture;
    /// <summary>
    /// SmartUpdate is set in SetUpCinemachineBrain because LateUpdate caused camera glitches.
    /// </summary>
    public CinemachineBrain cinemachineBrain; // setting cinemachine brain update method to late update was glitching the camera
    public Transform cameraStartPosition;
    public GameObject mainUI;

    public static CinematicCameraManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        //Make sure there is only one spawner manager
        if (instance != null && instance != this)
        {
            // A duplicate destroys its whole GameObject but still runs SetUpCinemachineBrain below
            // in the same Awake.
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
        
        SetUpCinemachineBrain();
    }

    public void NextProductShot()
    {
        GoToNextCamera();
    }

    /// <summary>
    /// Outdated, when tracking an item we are looking for the bound center of drawing rather then tracking it
    /// </summary>
    public void CreatedTrackedDolly()
    {
        GameObject m_cinematicShot = new GameObject();
        var myCinematicShot = m_cinematicShot.AddComponent<CinematicShot>();
        myCinematicShot.CreateCineMahineObjects(ShotTypes.TrackedDollyCart, blackTexture);
    }

    /// <summary>
    /// Creates product zoom shot for all the product in the objectsToTrack list 
    /// </summary>
    public void ProcessZoomShotsForProducts()
    {
        if (objectsToTrack != null)
        {
            foreach (var product in objectsToTrack)
            {
                print("Creating product zoom shot");
                
                GameObject m_cinematicShot = new GameObject();
                var myCinematicShot = m_cinematicShot.AddComponent<CinematicShot>();
                myCinematicShot.CreateCineMahineObjects(ShotTypes.ProductZoom, blackTexture);
                myCinematicShot.shotProp.vcam.m_Follow = myCinematicShot.shotProp.cinemachineDollyCart.transform;
                myCinematicShot.shotProp.vcam.LookAt = product.transform;
                // The dolly starts 1.8 units up, offset along the product's facing direction with
                // z halved, and ends at the collider center.
                myCinematicShot.shotProp.smoothPath.m_Waypoints[0].position =
                    new Vector3(product.transform.forward.x, 1.8f, product.transform.forward.z / 2);
                // If no box collider is found, this returns Vector3.zero and the shot aims at the
                // world origin.
                myCinematicShot.shotProp.smoothPath.m_Waypoints[1].position = CheckGameObjectForBoxCollider(product);
                myCinematicShot.shotProp.composer.m_TrackedObjectOffset =
                    myCinematicShot.shotProp.smoothPath.m_Waypoints[1].position;
                myCinematicShot.DefaultProductZoom();
                // Shots stay inactive until GoToNextCamera turns them on.
                myCinematicShot.shotProp.parentObject.SetActive(false);
                cinematicShots.AddLast(myCinematicShot);
            }

            // Throws on an empty shot list, for example when objectsToTrack is empty and nothing
            // has been added yet.
            currentCinematicShot = cinematicShots.First.Value;
        }
    }
    
    /// <summary>
    /// Creates a shot that rotates around the center of the gallery 
    /// </summary>
    public void CreateCenterRotationalShot()
    {
        GameObject m_cinematicShot = new GameObject();
        var myCinematicShot = m_cinematicShot.AddComponent<CinematicShot>();
        myCinematicShot.CreateCineMahineObjects(ShotTypes.CenterRoomRotation, blackTexture);
        cinematicShots.AddLast(myCinematicShot);
    }

    /// <summary>
    /// Generates the fade in to start the presentation
    /// </summary>
    public void FadeOutMainCamera()
    {
        GameObject m_cinematicShot = new GameObject();
        var myCinematicShot = m_cinematicShot.AddComponent<CinematicShot>();
        myCinematicShot.CreateCineMahineObjects(ShotTypes.MainCameraFade, blackTexture);
        cinematicShots.AddLast(myCinematicShot);
    }

    /// <summary>
    /// Generate all the cameras and start the presentation
    /// </summary>
    public void EnterPresentationView()
    {
        DorratecApplication.Instance.EnableUserInteraction(false);
        GetAllDrawingsInProject();
        // This keeps a reference to the live transform, not a copy of its position.
        cameraStartPosition = Camera.main.transform;
        FadeOutMainCamera();
        CreateCenterRotationalShot();
        // The order matters: fade, then center rotation, then product zooms. GoToNextCamera walks
        // the list in this order.
        ProcessZoomShotsForProducts(); // <- after center rotation to fake the transition
        currentCinematicShot = cinematicShots.First.Value;
        currentCinematicShot.shotProp.parentObject.SetActive(true);
        mainUI.SetActive(false);
    }

    /// <summary>
    /// Cleans up and resets back to first camera state
    /// </summary>
    public void ExitPresentationView()
    {
        DorratecApplication.Instance.EnableUserInteraction(true);
        // Fading out the current shot with next set to true also calls GoToNextCamera on this
        // manager once it goes black.
        currentCinematicShot.shotProp.fadeHandler.FadeOutCamera(true);
        // Clearing drops the shot references, but their GameObjects are not destroyed here.
        cinematicShots.Clear();
        GameObject m_cinematicShot = new GameObject();
        var myCinematicShot = m_cinematicShot.AddComponent<CinematicShot>();
        myCinematicShot.CreateCineMahineObjects(ShotTypes.ExitPresentationView, blackTexture);
        cinematicShots.AddLast(myCinematicShot);
        currentCinematicShot = cinematicShots.First.Value;
        currentCinematicShot.shotProp.parentObject.SetActive(true);
        currentCinematicShot.shotProp.fadeHandler.FadeInCamera();
    }

    /// <summary>
    /// Returns a random product in the list 
    /// </summary>
    public GameObject GetRandomProducts()
    {
        // The upper bound of the int overload is exclusive; an empty drawings list makes the index
        // out of range.
        int ranIndex = Random.Range(0, drawings.Count);
        return drawings[ranIndex];
    }

    /// <summary>
    /// Finds all the objects with the drawing tag
    /// </summary>
    public void GetAllDrawingsInProject()
    {
        drawings = GameObject.FindGameObjectsWithTag("Drawing").ToList();
    }
    
    /// <summary>
    /// Loop through the given game object to find the box collider to track
    /// If it finds a box collider it will return the bounds.center
    /// If nothing was found it will return Vector3.zero
    /// </summary>
    public Vector3 CheckGameObjectForBoxCollider(GameObject product)
    {
        print("Finding box collider on object");
        Vector3 colliderPos = Vector3.zero;
        
        // Children are checked first, and GetComponentInChildren includes the object itself, so
        // the next two branches only run when neither has one.
        if (product.GetComponentInChildren<BoxCollider>() != null)
        {
            print("On Child");
            colliderPos = product.GetComponentInChildren<BoxCollider>().bounds.center;
        }
        else if (product.GetComponent<BoxCollider>() !=null)
        {
            colliderPos = product.GetComponent<BoxCollider>().bounds.center;
        }
        else if (product.GetComponentInParent<BoxCollider>() != null)
        {
            print("On Parent");
            colliderPos = product.GetComponentInParent<BoxCollider>().bounds.center;
        }
        
        return colliderPos;
    }

    public void GoToNextCamera()
    {
        print("going to next Camera on main manager");
        // When the current node is the last one, Next is null and the exception handler wraps
        // around to the first shot. A null node also lands there.
        var currentNode = cinematicShots.Find(currentCinematicShot);
        
        try
        {
            print("Found another shot");
            lastCinematicShot = currentNode.Value;
            currentCinematicShot = currentNode.Next.Value;
        }
        catch (System.Exception)
        {
            print("Resetting List");
            if (cinematicShots.Count != 0)
            {
                currentCinematicShot = cinematicShots.First.Value;
            }
        }

        // Throws if the list was empty and currentCinematicShot is null.
        currentCinematicShot.shotProp.parentObject.SetActive(true);
        if (currentCinematicShot.shotProp.isMoving)
        {
            currentCinematicShot.shotProp.trackedDolly.m_AutoDolly.m_Enabled = true;
        }

        currentCinematicShot.shotProp.fadeHandler.FadeInCamera();

        
        //Clean up old camera if needed
        if (lastCinematicShot != null && lastCinematicShot.shotProp.destroyWhenDone)
        {
            Destroy(lastCinematicShot.shotProp.parentObject);
            cinematicShots.Remove(lastCinematicShot);
            lastCinematicShot = null;
        }
    }
    
    /// <summary>
    /// Set up the cinemachine method so the update time is at a set time 
    /// </summary>
    public void SetUpCinemachineBrain()
    {
        if (cinemachineBrain == null)
        {
            cinemachineBrain = GetComponent<CinemachineBrain>();
        }
        
        cinemachineBrain.m_UpdateMethod = CinemachineBrain.UpdateMethod.SmartUpdate;
        // The near-zero HardIn blend turns shot changes into cuts, leaving the transitions to the
        // storyboard fades.
        cinemachineBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.HardIn, 0.01f);

    }

}
