/*
 * Fades the view out while this trigger overlaps a collider and back in on exit.
 */
using UnityEngine;

public class VRCameraCollision : MonoBehaviour
{
    public Animator fadeAnimator;

    void OnTriggerEnter(Collider other)
    {
        fadeAnimator.SetBool("FadingOut", true);
    }

    void OnTriggerExit(Collider other)
    {
        fadeAnimator.SetBool("FadingOut", false);
    }
}
