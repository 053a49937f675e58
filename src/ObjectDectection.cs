/*
 * Swaps a RoomSurface touching this trigger to its cutout-ready material on enter and back to
 * normal on exit. Each exit restores the surface at once, because nothing counts how many
 * colliders still overlap it.
 */
using System.Collections.Generic;
using DORRATEC;
using UnityEngine;

public class ObjectDectection : MonoBehaviour
{
    private List<Renderer> transparentObjects = new List<Renderer>();

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<RoomSurface>() != null)
        {
            print("i have entered collied of " + other.gameObject.name);
            other.gameObject.GetComponent<RoomSurface>().SwapToCutoutReadyMaterial();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<RoomSurface>() != null)
        {
            print("i have exited the collider of  " + other.gameObject.name);
            other.gameObject.GetComponent<RoomSurface>().SwapToNormalMaterial();
        }
    }
}
