// Stand-in for UnityEngine.XR (the XR input module): no headset or controller is ever present, so every node's device is the invalid, nameless one and no device connects.
using System;

namespace UnityEngine.XR
{
    public enum XRNode
    {
        Head = 3,
        LeftHand = 4,
        RightHand = 5,
    }

    public struct InputDevice
    {
        public string name => null;
    }

    public static class InputDevices
    {
        public static event Action<InputDevice> deviceConnected;
        public static event Action<InputDevice> deviceDisconnected;

        public static InputDevice GetDeviceAtXRNode(XRNode node)
        {
            return default(InputDevice);
        }
    }
}
