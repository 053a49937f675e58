/*
 * A teleport area that removes the custom reticle and sends a full-amplitude, one-second haptic
 * pulse on each request. It sets only the destination position to the hit point, leaving rotation
 * untouched, and accepts every request.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class TeleportationArea_NoRotation : BaseTeleportationInteractable
    {
        protected override bool GenerateTeleportRequest(XRBaseInteractor interactor, RaycastHit raycastHit, ref TeleportRequest teleportRequest)
        {
            RemoveCustomReticle(interactor);

            interactor.gameObject.GetComponent<XRBaseControllerInteractor>().SendHapticImpulse(1, 1);

            teleportRequest.destinationPosition = raycastHit.point;
            return true;
        }
    }
}
