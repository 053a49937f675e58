// Stand-in for UnityEngine (Input module): key, mouse and axis state set by the host through InputSimulation, with one-frame GetKeyDown/GetKeyUp.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        C = 99,
        D = 100,
        E = 101,
        H = 104,
        M = 109,
        S = 115,
        V = 118,
        W = 119,
        Y = 121,
        Z = 122,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        // Mouse buttons 0, 1, 2 (GetMouseButton's numbers).
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 position;
        internal static Vector3 lastFramePosition;
        internal static Vector2 scroll;

        public static Vector3 mousePosition => position;

        public static Vector2 mouseScrollDelta => scroll;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        /// <summary>
        /// "Horizontal"/"Vertical" from the arrow and WASD keys held, "Mouse X"/"Mouse Y" from the
        /// mouse's move over the last frame (a tenth of a pixel each), "Mouse ScrollWheel" from
        /// the scroll; InputSimulation.SetAxis overrides any axis.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float value)) return value;
            switch (axisName)
            {
                case "Horizontal":
                    return KeyAxis(KeyCode.RightArrow, KeyCode.D) - KeyAxis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return KeyAxis(KeyCode.UpArrow, KeyCode.W) - KeyAxis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X":
                    return (position.x - lastFramePosition.x) * 0.1f;
                case "Mouse Y":
                    return (position.y - lastFramePosition.y) * 0.1f;
                case "Mouse ScrollWheel":
                    return scroll.y * 0.1f;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float KeyAxis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
    }

    /// <summary>
    /// The host's input: what it sets between frames is what the next frame reads. GetKeyDown and
    /// GetKeyUp, the scroll and the mouse move last one frame.
    /// </summary>
    public static class InputSimulation
    {
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static bool registered;

        /// <summary>Key pressed for one frame: down and held in the next frame, up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            releaseAfterFrame.Add(key);
        }

        /// <summary>Presses (true) or releases (false) a key until changed again.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Register();
            releaseAfterFrame.Remove(key);
            if (pressed)
            {
                if (Input.held.Add(key)) Input.down.Add(key);
            }
            else if (Input.held.Remove(key))
            {
                Input.up.Add(key);
            }
        }

        /// <summary>Presses (true) or releases (false) mouse button 0, 1 or 2.</summary>
        public static void MouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        /// <summary>Mouse button pressed for one frame.</summary>
        public static void Click(int button)
        {
            PressKey(KeyCode.Mouse0 + button);
        }

        /// <summary>Moves the mouse (screen pixels, origin bottom left).</summary>
        public static void SetMousePosition(Vector3 position)
        {
            Register();
            Input.position = position;
        }

        /// <summary>Scroll wheel for one frame.</summary>
        public static void Scroll(float delta)
        {
            Register();
            Input.scroll = new Vector2(0f, delta);
        }

        /// <summary>Holds a value for a named axis until cleared with ClearAxis.</summary>
        public static void SetAxis(string axisName, float value)
        {
            Input.axes[axisName] = value;
        }

        public static void ClearAxis(string axisName)
        {
            Input.axes.Remove(axisName);
        }

        /// <summary>Releases everything.</summary>
        public static void Reset()
        {
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.axes.Clear();
            Input.scroll = Vector2.zero;
            Input.position = Input.lastFramePosition = Vector3.zero;
            releaseAfterFrame.Clear();
        }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineHost.RegisterEndOfFrameCallback(EndOfFrame);
        }

        static void EndOfFrame()
        {
            Input.down.Clear();
            Input.up.Clear();
            Input.scroll = Vector2.zero;
            Input.lastFramePosition = Input.position;
            foreach (var key in releaseAfterFrame)
                if (Input.held.Remove(key)) Input.up.Add(key);
            releaseAfterFrame.Clear();
        }
    }
}
