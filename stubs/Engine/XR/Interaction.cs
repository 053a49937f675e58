// Stand-in for the XR Interaction Toolkit: a controller follows its device's pointing; its ray interactor casts forward with the engine's Physics raycast and, when the controller's trigger is released over a teleportation interactable, hands that interactable's request to the rig's TeleportationProvider, which moves the rig there; the XR UI input module holds its values. With no XR device nothing is pressed, hit or teleported.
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
        // True while a controller is there to vibrate.
        public bool SendHapticImpulse(float amplitude, float duration)
        {
            var controller = GetComponent<XRController>();
            return controller != null && !string.IsNullOrEmpty(controller.inputDevice.name);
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
        const float MaxRaycastDistance = 30f;
        bool m_Activated;

        /// <summary>The interactable whose colliders hold the collider the ray hits.</summary>
        public XRBaseInteractable selectTarget => GetCurrentRaycastHit(out RaycastHit hit) ? XRBaseInteractable.Holding(hit.collider) : null;

        // Cast from the controller, forward, against the layers of raycastMask.
        public bool GetCurrentRaycastHit(out RaycastHit raycastHit)
        {
            return Physics.Raycast(new Ray(transform.position, transform.forward), out raycastHit, MaxRaycastDistance, raycastMask);
        }

        // The controller's trigger released over a teleportation interactable asks it to teleport.
        void Update()
        {
            var controller = GetComponent<XRController>();
            if (controller == null) return;
            InputHelpers.IsPressed(controller.inputDevice, controller.activateUsage, out bool pressed, controller.axisToPressThreshold);
            bool released = m_Activated && !pressed;
            m_Activated = pressed;
            if (released && GetCurrentRaycastHit(out RaycastHit hit) && XRBaseInteractable.Holding(hit.collider) is BaseTeleportationInteractable area)
                area.Teleport(this, hit);
        }
    }

    public abstract class XRBaseInteractable : MonoBehaviour
    {
        readonly List<Collider> m_Colliders = new List<Collider>();

        public List<Collider> colliders => m_Colliders;

        public XRInteractionManager interactionManager { get; set; }

        public virtual void AttachCustomReticle(XRBaseInteractor interactor) { }

        public virtual void RemoveCustomReticle(XRBaseInteractor interactor) { }

        internal static XRBaseInteractable Holding(Collider collider)
        {
            foreach (var interactable in FindObjectsOfType<XRBaseInteractable>())
                if (interactable.colliders.Contains(collider)) return interactable;
            return null;
        }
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

        // The request this area makes for the hit goes to the rig's provider.
        internal void Teleport(XRBaseInteractor interactor, RaycastHit hit)
        {
            var request = new TeleportRequest();
            var provider = FindObjectOfType<TeleportationProvider>();
            if (GenerateTeleportRequest(interactor, hit, ref request) && provider != null) provider.QueueTeleportRequest(request);
        }
    }

    public class XRController : MonoBehaviour
    {
        public XRNode controllerNode = XRNode.RightHand;
        public InputHelpers.Button activateUsage = InputHelpers.Button.Trigger;
        public float axisToPressThreshold = 0.1f;

        public InputDevice inputDevice => InputDevices.GetDeviceAtXRNode(controllerNode);

        // Tracking: the controller stands where its device is in the rig, pointing as it points.
        void Update()
        {
            var device = inputDevice.state;
            if (device == null) return;
            transform.localPosition = device.position;
            transform.localRotation = device.rotation;
        }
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

        // A device's primary button, or its trigger pulled past the threshold; false without a device.
        public static bool IsPressed(InputDevice device, Button button, out bool isPressed, float pressThreshold = -1f)
        {
            var state = device.state;
            isPressed = state != null && (button == Button.PrimaryButton ? state.primaryButton : state.trigger >= (pressThreshold >= 0f ? pressThreshold : 0.1f));
            return state != null;
        }
    }

    public class LocomotionSystem : MonoBehaviour
    {
    }

    public abstract class LocomotionProvider : MonoBehaviour
    {
        public event Action<LocomotionSystem> startLocomotion;
        public event Action<LocomotionSystem> endLocomotion;

        // No locomotion system arbitrates here: the events name none.
        protected void BeginLocomotion() => startLocomotion?.Invoke(null);

        protected void EndLocomotion() => endLocomotion?.Invoke(null);
    }

    // The provider on the rig: a request moves the rig so that its camera stands over the destination.
    public class TeleportationProvider : LocomotionProvider
    {
        public bool QueueTeleportRequest(TeleportRequest teleportRequest)
        {
            BeginLocomotion();
            var head = GetComponentInChildren<Camera>().transform.position - transform.position;
            head.y = 0;
            transform.position = teleportRequest.destinationPosition - head;
            EndLocomotion();
            return true;
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    public class XRUIInputModule : UnityEngine.EventSystems.BaseInputModule
    {
    }
}
