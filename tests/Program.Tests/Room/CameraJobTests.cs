using System;
using DORRATEC;
using UnityEngine;
using Xunit;

namespace RoomJobs
{
    /// <summary>
    /// The room's editor camera (CameraManager on the orbit rig): mouse drags and the scroll wheel
    /// through the console, the on-screen remote control, and first-person view without a headset;
    /// the 2D editor's camera, on only there.
    /// </summary>
    public class CameraJobTests
    {
        static Transform Anchor => Camera.main.transform.parent;

        // Holds the mouse button down from (x0, y0) while the mouse moves to (x1, y1), then lets go.
        static void Drag(int button, int x0, int y0, int x1, int y1)
        {
            InputSimulation.MouseButton(button, true);
            TestHost.Run($"mouse {x0} {y0}", $"mouse {x1} {y1}");
            InputSimulation.MouseButton(button, false);
            TestHost.Run("wait 0.05");
        }

        [Fact]
        public void MouseDragsAndScrollOrbitPanAndZoomTheRoomCamera()
        {
            TestHost.Open(TestHost.NewSpec("Orbit"));
            Assert.Equal(new Vector3(0, 0.9f, 0), Anchor.position);

            TestHost.Run("scroll -2");
            Assert.Equal(-7f, Camera.main.transform.localPosition.z, 3);

            Drag(1, 400, 300, 450, 300);   // right drag: 50 px is 5 on "Mouse X", twice that in degrees
            Rooms.Near(new Vector3(30, 10, 0), Anchor.eulerAngles);
            Rooms.Near(Anchor.position - Camera.main.transform.position, 7f * Camera.main.transform.forward);

            Drag(0, 400, 300, 400, 340);   // left drag pans the anchor at its height
            Assert.NotEqual(0f, Anchor.position.z);
            Assert.Equal(0.9f, Anchor.position.y, 4);
        }

        [Fact]
        public void ZoomAndPanStopAtTheirLimits()
        {
            TestHost.Open(TestHost.NewSpec("Limits"));

            for (int i = 0; i < 12; i++) TestHost.Run("scroll -1");
            Assert.Equal(-10f, Camera.main.transform.localPosition.z, 3);
            for (int i = 0; i < 30; i++) TestHost.Run("scroll 1");
            Assert.Equal(-1f, Camera.main.transform.localPosition.z, 3);

            Drag(0, 400, 300, 400, 1300);   // 100 on "Mouse Y": 5 m, pulled back onto the 4 m circle
            Assert.Equal(4f, Vector3.Distance(Anchor.position, new Vector3(0, 0.9f, 0)), 3);

            // Outside the 3D room (here the 2D room editor) the wheel does nothing.
            TestHost.Run("press SetOrthoView", "wait 0.1", "scroll -1");
            Assert.Equal(-1f, Camera.main.transform.localPosition.z, 3);
        }

        [Fact]
        public void RightDoubleClickRecentresOnTheFloorAndRecenterGoesBackToTheDefaultView()
        {
            TestHost.Open(TestHost.NewSpec("Recentre"));
            var ray = Camera.main.ScreenPointToRay(new Vector3(500, 200, 0));
            Assert.True(new Plane(Vector3.up, Vector3.zero).Raycast(ray, out float enter));
            var floorPoint = ray.GetPoint(enter);

            TestHost.Run("mouse 500 200 1", "wait 0.05", "mouse 500 200 1", "wait 1");
            Rooms.Near(new Vector3(floorPoint.x, 0.9f, floorPoint.z), Anchor.position);

            Drag(1, 400, 300, 500, 300);
            TestHost.Run("scroll -3", "press RecenterCamera", "wait");
            Rooms.Near(new Vector3(0, 0.9f, 0), Anchor.position);
            Rooms.Near(new Vector3(30, 0, 0), Anchor.eulerAngles);
            Assert.Equal(-6f, Camera.main.transform.localPosition.z, 3);
        }

        [Fact]
        public void TheRemoteControlZoomsTurnsAndPansTheRoomAndTheWheelThereLeavesThe2DCamera()
        {
            TestHost.Open(TestHost.NewSpec("Remote"));
            TestHost.Run("press ZoomOut", "press RotateRight", "press MoveRight");
            Assert.Equal(-6.5f, Camera.main.transform.localPosition.z, 3);
            Rooms.Near(new Vector3(30, 45, 0), Anchor.eulerAngles);
            Assert.Equal(0.5f, Vector3.Distance(Anchor.position, new Vector3(0, 0.9f, 0)), 3);

            // A wheel step in the 3D room is the room's alone: the 2D editor opens at its own size.
            TestHost.Run("scroll 1", "wait");
            Assert.Empty(UIRoomEditor.instance.followPoints);
            TestHost.Run("press SetOrthoView", "wait");
            Assert.Equal(5f, UIRoomEditor.instance.roomEditorCamera.orthographicSize);
            Assert.Equal(4, UIRoomEditor.instance.followPoints.Count);
        }

        [Fact]
        public void FirstPersonViewWalksWithTheKeysAndEscapeReturnsToTheOrbitView()
        {
            TestHost.Open(TestHost.NewSpec("Walk"));
            var orbit = (Camera.main.transform.position, Anchor.position);

            TestHost.Run("press OnVRModeButtonPressed", "wait");
            Assert.True(TestHost.WaitFor("FirstPersonView"));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Rooms.Near(Anchor.position, Camera.main.transform.position);
            var start = Anchor.position;

            InputSimulation.SetKey(KeyCode.W, true);
            TestHost.Run("wait 0.5");
            InputSimulation.SetKey(KeyCode.W, false);
            Assert.True(Anchor.position.z > start.z + 1, "no walk forward: " + Anchor.position);
            Assert.Equal(start.y, Anchor.position.y, 4);

            TestHost.Run("key Escape", "wait");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Rooms.Near(orbit.Item1, Camera.main.transform.position);
            Rooms.Near(orbit.Item2, Anchor.position);
        }
    }
}
