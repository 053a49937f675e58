// Stand-in for the XR Interaction Toolkit: interactors, interactables, controllers, locomotion and the XR UI input module hold their values; with no XR device nothing is pressed, hit or teleported.
using System;
using System.Collections.Generic;
using UnityEngine.XR;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRInteractionManager : MonoBehaviour
    {
    }

    public abstract class XRBaseInteractor : MonoBehaviour
    {
    }

    public abstract class XRBaseControllerInteractor : XRBaseInteractor
    {
        // No controller to vibrate.
        public bool SendHapticImpulse(float amplitude, float duration)
        {
            return false;
        }
    }

    public class XRRayInteractor : XRBaseControllerInteractor
    {
        public enum LineType
        {
            StraightLine,
            ProjectileCurve,
        }

        public LayerMask InteractionLayerMask = -1;
        public LayerMask raycastMask = -1;
        public LineType lineType = LineType.StraightLine;

        public XRBaseInteractable selectTarget { get; private set; }

        // The ray hits nothing: it is cast only from a tracked controller.
        public bool GetCurrentRaycastHit(out RaycastHit raycastHit)
        {
            raycastHit = default(RaycastHit);
            return false;
        }
    }

    public abstract class XRBaseInteractable : MonoBehaviour
    {
        readonly List<Collider> m_Colliders = new List<Collider>();

        public List<Collider> colliders => m_Colliders;

        public XRInteractionManager interactionManager { get; set; }

        public virtual void AttachCustomReticle(XRBaseInteractor interactor) { }

        public virtual void RemoveCustomReticle(XRBaseInteractor interactor) { }
    }

    public struct TeleportRequest
    {
        public Vector3 destinationPosition;
    }

    public abstract class BaseTeleportationInteractable : XRBaseInteractable
    {
        protected virtual bool GenerateTeleportRequest(XRBaseInteractor interactor, RaycastHit raycastHit, ref TeleportRequest teleportRequest)
        {
            return false;
        }
    }

    public class XRController : MonoBehaviour
    {
        public XRNode controllerNode = XRNode.RightHand;
        public InputHelpers.Button activateUsage = InputHelpers.Button.Trigger;
        public float axisToPressThreshold = 0.1f;

        public InputDevice inputDevice => InputDevices.GetDeviceAtXRNode(controllerNode);
    }

    public class XRInteractorLineVisual : MonoBehaviour
    {
        public Gradient validColorGradient = new Gradient();
    }

    public static class InputHelpers
    {
        public enum Button
        {
            PrimaryButton,
            Trigger,
        }

        // No device, so no button is ever pressed.
        public static bool IsPressed(InputDevice device, Button button, out bool isPressed, float pressThreshold = -1f)
        {
            isPressed = false;
            return false;
        }
    }

    public class LocomotionSystem : MonoBehaviour
    {
    }

    public abstract class LocomotionProvider : MonoBehaviour
    {
        public event Action<LocomotionSystem> startLocomotion;
        public event Action<LocomotionSystem> endLocomotion;
    }

    // The provider a scene puts on its rig; with no controller it never moves anyone.
    public class TeleportationProvider : LocomotionProvider
    {
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    public class XRUIInputModule : UnityEngine.EventSystems.BaseInputModule
    {
    }
}
