/*
 * Swaps the ICutoutObject on this object to its cutout-ready material whenever a collider enters
 * its trigger. It swaps back to normal only once every collider that entered has left. The set
 * ignores repeats, so an object that enters twice needs just one exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutoutObjectDetection : MonoBehaviour
{
    private ICutoutObject _cutoutObject;

    private HashSet<GameObject> insertedObjects = new HashSet<GameObject>();

    private void Start()
    {
        insertedObjects.Clear();
        _cutoutObject = gameObject?.GetComponent<ICutoutObject>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_cutoutObject != null)
        {
            Debug.Log("i have entered the collider of  " + other.gameObject.name);
            _cutoutObject.SwapToCutoutReadyMaterial();
            insertedObjects.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (insertedObjects.Contains(other.gameObject))
        {
            insertedObjects.Remove(other.gameObject);
        }

        if (_cutoutObject != null && insertedObjects.Count == 0)
        {
            Debug.Log("i have exited the collider of  " + other.gameObject.name);
            _cutoutObject.SwapToNormalMaterial();
        }
    }
}
