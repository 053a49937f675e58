/*
 * Orbits a trigger volume around a centre point at a fixed height and records each distinct
 * transform it overlaps. SetCenter snaps the object onto a circle of radius 0.75 at height 0.6,
 * then adds a trigger BoxCollider and a kinematic Rigidbody and sets objectReady. LateUpdate moves
 * the object only once objectReady is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoomSweepObject : MonoBehaviour
{
    public Vector3 axis = Vector3.up;
   public float radius = 0.75f;
   public float radiusSpeed = 0.5f;
   public float rotationSpeed = 80f;

   public Vector3 center;
   public Vector3 desiredPosition;


    [SerializeField]
   List<Transform> occupiedSpace = new List<Transform>();


   public bool objectReady = false;

    public void OnTriggerEnter(Collider other)
    {
        // Contains keeps each overlapping transform in the list once, however often it re-enters.
        if (!occupiedSpace.Contains(other.gameObject.transform) )
        {
            occupiedSpace.Add(other.gameObject.transform);
        }
    }

    public void SetCenter(Vector3 center)
   {
       this.center = center;
       // Projects the position onto the circle. At (0,0,0) with centre (1,0,0), the offset
       // (-1,0,0) normalised and scaled by 0.75 gives (0.25,0,0). An object placed exactly at the
       // centre has a zero offset and stays at the centre.
       transform.position = (transform.position - center).normalized * radius + center;

     // This keeps X and Z on the circle and sets the height to 0.6, for example (-0.75, y, 0)
     // becomes (-0.75, 0.6, 0).
     transform.position = new Vector3(transform.position.x ,0.6f, transform.position.z);
        AddRequiredObjects();
   }

   public void AddRequiredObjects()
   {
       var col = gameObject.AddComponent<BoxCollider>();
       var rigidbody = gameObject.AddComponent<Rigidbody>();

        col.isTrigger = true;
        rigidbody.useGravity = true;
        rigidbody.isKinematic = true;

        radius = 0.75f;

        objectReady = true;

   }

    void LateUpdate()
   {


       if (objectReady)
       {
           transform.RotateAround(center , axis, rotationSpeed * Time.deltaTime);
           desiredPosition = (transform.position - center).normalized * radius + center;
           // Rotation happens in 3D, then Y is pinned at 0.6 while X and Z ease towards the radius
           // at radiusSpeed units per second.
           transform.position = Vector3.MoveTowards(new Vector3(transform.position.x , 0.6f, transform.position.z) , new Vector3(desiredPosition.x , 0.6f, desiredPosition.z), Time.deltaTime * radiusSpeed);
       }
   }
}
