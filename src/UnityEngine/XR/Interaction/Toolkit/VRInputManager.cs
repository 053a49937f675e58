/*
 * Keeps each controller object active only while a device is present on its hand node, rechecking
 * both on any device connect or disconnect. It also exposes headset presence and forwards the
 * disable-VR button to the camera manager.
 */
using UnityEngine;
using UnityEngine.XR;

namespace UnityEngine.XR.Interaction.Toolkit {
    public class VRInputManager : MonoBehaviour {
        public GameObject leftControllerObj;
        public GameObject rightControllerObj;
        public DORRATEC.CameraManager cameraManager;

        private void Start() {
            leftControllerObj.SetActive(true);
            rightControllerObj.SetActive(true);
        }

        /// <summary>
        /// Returns whether a headset is connected
        /// </summary>
        /// <returns></returns>
        public bool CheckHeadsetStatus() {
            return !string.IsNullOrEmpty(InputDevices.GetDeviceAtXRNode(XRNode.Head).name);
        }

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable stops a disabled or destroyed
        /// manager from receiving the static device events.
        /// </summary>
        private void OnEnable() {
            InputDevices.deviceConnected += ToggleModel;
            InputDevices.deviceDisconnected += ToggleModel;
        }

        private void OnDisable() {
            InputDevices.deviceConnected -= ToggleModel;
            InputDevices.deviceDisconnected -= ToggleModel;
        }

        /// <summary>
        /// The passed device is ignored, and both hands are rechecked; an empty device name counts
        /// as no device.
        /// </summary>
        private void ToggleModel(InputDevice inputDevice) {
            leftControllerObj.SetActive(!string.IsNullOrEmpty(InputDevices.GetDeviceAtXRNode(XRNode.LeftHand).name));
            rightControllerObj.SetActive(!string.IsNullOrEmpty(InputDevices.GetDeviceAtXRNode(XRNode.RightHand).name));
        }

        public void OnDisableVRButtonPressed() {
            cameraManager.ToggleVRMode();
        }
    }
}
