/*
 * Marks the room centre and starts a sweeper circling it. FindEmptySpaces takes the floor centre
 * from MeshCreator, or (0.1, 0.1, 0.1) when there is none, and creates a half-scale cube and a
 * holder placed at that X and Z at height 1. It stores the holder and its axes, then spawns a
 * RoomSweepObject around the centre. FireRayCast returns the first object hit within 100 units, or
 * null.
 */
using System;
using UnityEngine;

public class RoomDetectionRaycast : MonoBehaviour
{
    private Vector3 _centerOfRoom;
    private GameObject _parentHolder;

    private Vector3 _forward, _right, _up;
    bool raycastObjcetReady = false;

    GameObject roomSweepObject;

    void CreateRoomSweeper()
    {
        FindEmptySpaces();
    }

    public void CreateRoomSweepObject()
    {
     var sweeperObj =    new GameObject().AddComponent<RoomSweepObject>();

     sweeperObj.SetCenter(_centerOfRoom);
    }

    public Vector3 FindCenterOfRoom()
    {
        //Create a point on the plane 
        var centerOfRoom = Vector3.zero;

        if (DORRATEC.MeshCreator.instance != null )
        {
             centerOfRoom = DORRATEC.MeshCreator.instance.GetCenterOfFloor();
        }
        else
        {
            centerOfRoom = new Vector3(0.1f, 0.1f, 0.1f);
        }
        
          
        return centerOfRoom;
    }


    public void FindEmptySpaces()
    {
        // The local variable shadows the field; the field is set from it once the holder is
        // positioned.
        var _parentHolder = new GameObject();
        var centerOfRoomCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
       
        _parentHolder.name = "Center of room";
        centerOfRoomCube.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
      

        _centerOfRoom = FindCenterOfRoom();

        _parentHolder.transform.position = new Vector3(_centerOfRoom.x, 1, _centerOfRoom.z);
        this._parentHolder = _parentHolder;
       
        var transform = _parentHolder.transform;
        _forward = transform.forward;
        _right = transform.right;
        _up = transform.up;

        // SetCenter receives _centerOfRoom at its original height, not at the holder's height of
        // 1.
        CreateRoomSweepObject();
    }


    public GameObject FireRayCast(Vector3 raycastStart, Vector3 direction)
    {
        RaycastHit hit;

        if (Physics.Raycast(raycastStart, direction, out hit, 100))
        {
            if (hit.collider.gameObject != null)
            {
                 // The drawn ray's length is that of the direction vector, not the hit distance.
                 Debug.DrawRay(raycastStart,direction,Color.red);
                print(hit.collider.name);
                return hit.collider.gameObject;

            }
        }
        else
        {
            print("Raycast returned Nothing");
        }

        return null;
    }

}

/// <summary>
/// One slot per probed direction, for the object that a ray in that direction found.
/// </summary>
[Serializable]
public class RaycastHitMeta
{
    public GameObject forwardObject;
    public GameObject backwardsObject;

    public GameObject leftObject;
    public GameObject rightObject;

    public GameObject aboveObject;
    public GameObject belowObject;

}
