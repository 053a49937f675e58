using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

/// <summary>
/// Keeps the room reflection probe placed at the floor centre and re-rendered on demand; one
/// instance per scene.
/// </summary>
public class ReflectionsRendering : MonoBehaviour
{
    private static ReflectionsRendering _instance;

    [Tooltip("Camera Anchor Gameobject")]
    public GameObject reflectionPoint;

    //ReflectionProbes
    public ReflectionProbe cameraFollowReflectionProbe;
    public ReflectionProbe roomCenterReflectionProbe;

    public int floorReflectionsUpdateInterval = 1;
    public int productsReflectionsUpdateInterval = 3;

    //Size that we increase the room size for to get all the room elements
    //Reflected without the reflections falling off
    private float boxSizeOverflow = 0.1f;

    //Distance the probe is away from camera in the (forward dir of camera)
    public float probeDistanceFromCamera = 0.25f;

    public static ReflectionsRendering Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        //Set the scale size of the camera reflection probe
        //Need to keep 2x to fill all the space
        cameraFollowReflectionProbe.center = new Vector3(0, 0, 0);
        // A 50 unit box is set here, before the duplicate check, so even a duplicate about to be
        // destroyed gets it.
        cameraFollowReflectionProbe.size = Vector3.one * 50;

        //Always keep only 1 instance of the script
        //(if there are 2 instances, destroy all exept 1st)
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Moves the room probe to the floor centre at a fixed height of 0.9 and asks for one realtime
    /// render.
    /// </summary>
    public void UpdateRenderProbe()
    {
        Vector3 center = DORRATEC.MeshCreator.instance.GetCenterOfFloor();

        //Update the Room Probe
        roomCenterReflectionProbe.transform.position = new Vector3(center.x, 0.9f, center.z);

        //Start Render (RealtimeBake)
        roomCenterReflectionProbe.RequestRenderNextUpdate();
    }

    public void UpdateBoxSize(float width, float length, float height)
    {

    }
}
