/*
 * Drives one XR controller's ray and glow. Awake caches sibling components and colors, and the
 * first Update finishes setup from the child model. Each Update then polls the primary buttons
 * and, unless the dialog is open, updates the ray line and glow. A primary press on either hand
 * toggles vrDisableDialog and switches the ray between a straight, UI-only line and a projectile
 * curve on the original layers. OnEnable reapplies that mode after setup.
 */
using UnityEngine.XR;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class ControllerLineActivator : MonoBehaviour
    {
        private XRController controller;
        private XRInteractorLineVisual xrInteractorLineVisual;
        private LineRenderer lineRenderer;
        private XRRayInteractor xrRayInteractor;
        private XRBaseInteractable currentInteractable;
        private Material controllerGlowMaterial;
        private GameObject modelObj;
        /// <summary>
        /// Stays true until the first Update, and OnEnable skips its work while it is true.
        /// </summary>
        private bool setup = true;
        private Color idleColor;
        private Color invalidColor;
        private Color validColor;
        public GameObject vrDisableDialog;
        public Material frMaterial;
        private Material originalMaterial;
        private bool isDialogActive;
        private bool isPressedRight;
        private bool isHoldingRight;
        private bool isPressedLeft;
        private bool isHoldingLeft;
        private LayerMask originalLayerMask;

        private void Awake()
        {
            controller = gameObject.GetComponent<XRController>();
            xrInteractorLineVisual = gameObject.GetComponent<XRInteractorLineVisual>();
            lineRenderer = gameObject.GetComponent<LineRenderer>();
            xrRayInteractor = gameObject.GetComponent<XRRayInteractor>();
            // Kept so that closing the dialog can restore the ray's usual interaction and raycast
            // layers.
            originalLayerMask = xrRayInteractor.InteractionLayerMask;
            originalMaterial = lineRenderer.material;

            //Setup Colors
            idleColor = new Color(1, 1, 1, .5f);

            // The valid color is the first key of the line visual's valid gradient, with alpha
            // forced to 0.5 to match the idle and invalid colors.
            validColor = xrInteractorLineVisual.validColorGradient.colorKeys[0].color;
            validColor.a = .5f;

            invalidColor = new Color(1, 0.1f, 0.1f, .5f);

            xrInteractorLineVisual.enabled = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (setup)
            {
                // Needs at least two children. The first MeshRenderer on the second child or its
                // descendants needs at least two materials, and material 1 is tinted as the glow.
                modelObj = transform.GetChild(1).gameObject;
                controllerGlowMaterial = modelObj.GetComponentInChildren<MeshRenderer>().materials[1];
                xrInteractorLineVisual.enabled = false;
                // An empty device name means no controller on this node, so the object deactivates
                // itself; setup still ends below.
                gameObject.SetActive(!string.IsNullOrEmpty(InputDevices.GetDeviceAtXRNode(controller.controllerNode).name));

                setup = false;
            }

            CheckPrimaryButton();

            if (!isDialogActive && !setup)
            {
                ToggleRayVisuals();
            }
        }

        private void ToggleRayVisuals()
        {
            var prevInteractor = currentInteractable;
            xrRayInteractor.GetCurrentRaycastHit(out RaycastHit raycastInfo);

            // Only a hit on an object tagged Floor counts, and then selectTarget is used if it is
            // an XRBaseInteractable. Any other hit, or no hit, gives null.
            currentInteractable = raycastInfo.transform != null ?
                raycastInfo.transform.gameObject.CompareTag("Floor") ?
                    xrRayInteractor.selectTarget as XRBaseInteractable : null
                : null;

            // The ray line shows only while activate is held past the controller's threshold.
            InputHelpers.IsPressed(controller.inputDevice, controller.activateUsage, out bool isActivated, controller.axisToPressThreshold);
            xrInteractorLineVisual.enabled = isActivated;

            // The reticle changes only when the target changes: a new target attaches it, and a
            // change to no target removes it from the previous one.
            if (currentInteractable != prevInteractor)
            {
                if (currentInteractable != null)
                {
                    currentInteractable.AttachCustomReticle(xrRayInteractor);
                }
                else if (prevInteractor != null)
                {
                    prevInteractor.RemoveCustomReticle(xrRayInteractor);
                }
            }

            // The glow is valid with a target, invalid while activating without one, and idle
            // otherwise.
            if (currentInteractable != null)
            {
                controllerGlowMaterial.color = validColor;
            }
            else
            {
                if (isActivated)
                {
                    controllerGlowMaterial.color = invalidColor;
                }
                else
                {
                    controllerGlowMaterial.color = idleColor;
                }
            }
        }

        /// <summary>
        /// Edge detection: a press counts only on the frame it begins, and releasing clears the
        /// hold, so holding a button toggles the dialog once. Only one branch runs per frame, with
        /// the right hand checked first.
        /// </summary>
        private void CheckPrimaryButton()
        {
            InputHelpers.IsPressed(InputDevices.GetDeviceAtXRNode(XRNode.RightHand), InputHelpers.Button.PrimaryButton, out isPressedRight);
            InputHelpers.IsPressed(InputDevices.GetDeviceAtXRNode(XRNode.LeftHand), InputHelpers.Button.PrimaryButton, out isPressedLeft);

            if (isPressedRight && !isHoldingRight)
            {
                isHoldingRight = true;
                ToggleVRDisableMenu();
            }
            else if (isPressedLeft && !isHoldingLeft)
            {
                isHoldingLeft = true;
                ToggleVRDisableMenu();
            }
            else if (!isPressedRight && isHoldingRight)
            {
                isHoldingRight = false;
            }
            else if (!isPressedLeft && isHoldingLeft)
            {
                isHoldingLeft = false;
            }
        }

        private void ToggleVRDisableMenu()
        {
            isDialogActive = !isDialogActive;

            vrDisableDialog.SetActive(isDialogActive);
            xrRayInteractor.lineType = isDialogActive ? XRRayInteractor.LineType.StraightLine : XRRayInteractor.LineType.ProjectileCurve;
            // Shifting 1 by the layer index builds a one-layer mask; for example, layer 5 gives
            // 32, so the ray hits only UI while the dialog is open.
            xrRayInteractor.InteractionLayerMask = isDialogActive ? 1 << LayerMask.NameToLayer("UI") : originalLayerMask;
            xrRayInteractor.raycastMask = isDialogActive ? 1 << LayerMask.NameToLayer("UI") : originalLayerMask;
            lineRenderer.material = isDialogActive ? frMaterial : originalMaterial;
            xrInteractorLineVisual.enabled = isDialogActive;
        }

        void OnEnable()
        {
            if (setup)
            {
                return;
            }

            // The mode is read from the dialog itself rather than the flag, so a dialog that
            // changed while this object was inactive is followed.
            isDialogActive = vrDisableDialog.activeInHierarchy;
            xrRayInteractor.lineType = isDialogActive ? XRRayInteractor.LineType.StraightLine : XRRayInteractor.LineType.ProjectileCurve;
            xrRayInteractor.InteractionLayerMask = isDialogActive ? 1 << LayerMask.NameToLayer("UI") : originalLayerMask;
            xrRayInteractor.raycastMask = isDialogActive ? 1 << LayerMask.NameToLayer("UI") : originalLayerMask;
            lineRenderer.material = isDialogActive ? frMaterial : originalMaterial;
            xrInteractorLineVisual.enabled = isDialogActive;
        }
    }
}
