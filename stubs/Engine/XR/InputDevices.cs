// Stand-in for UnityEngine.XR (the XR input module): without the setting STANDIN_XR_HEADSET no headset or controller is present, so every node's device is the invalid, nameless one and no device connects. With it, a headset and two controllers: the head and hand nodes report named devices, deviceConnected is raised once as a scene starts, and each hand's primary button, trigger and pointing are values the console sets (set InputDevices.rightHand.trigger 1).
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
        internal XRDeviceState state;

        public string name => state?.name;
    }

    /// <summary>
    /// A device's input as the console sets it: the primary button, the trigger's travel (0 to 1)
    /// and where it points (degrees down and to the right); it stands at its place in the rig.
    /// </summary>
    public class XRDeviceState
    {
        internal readonly string name;
        internal readonly Vector3 position;
        public bool primaryButton;
        public float trigger;
        public float pitch;
        public float yaw;

        internal XRDeviceState(string name, Vector3 position)
        {
            this.name = name;
            this.position = position;
        }

        internal Quaternion rotation => Quaternion.Euler(pitch, yaw, 0);
    }

    public static class InputDevices
    {
        public static event Action<InputDevice> deviceConnected;
        public static event Action<InputDevice> deviceDisconnected;

        public static XRDeviceState head, leftHand, rightHand;
        static int s_ConnectedInScene = -1;

        static bool HeadsetSet => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_XR_HEADSET"));

        static InputDevices()
        {
            Connect();
            EngineHost.RegisterFrameCallback(Announce);
        }

        // Each scene starts with the devices at rest, connecting at its first frame.
        static void Connect()
        {
            head = new XRDeviceState("Headset", new Vector3(0, 1.6f, 0));
            leftHand = new XRDeviceState("Left Controller", new Vector3(-0.2f, 1.2f, 0.3f));
            rightHand = new XRDeviceState("Right Controller", new Vector3(0.2f, 1.2f, 0.3f));
        }

        static void Announce()
        {
            if (!HeadsetSet || s_ConnectedInScene == EngineHost.s_SceneLoads) return;
            s_ConnectedInScene = EngineHost.s_SceneLoads;
            Connect();
            deviceConnected?.Invoke(GetDeviceAtXRNode(XRNode.Head));
        }

        public static InputDevice GetDeviceAtXRNode(XRNode node)
        {
            if (!HeadsetSet) return default(InputDevice);
            return new InputDevice { state = node == XRNode.Head ? head : node == XRNode.LeftHand ? leftHand : rightHand };
        }
    }
}
