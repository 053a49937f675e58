using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

/// <summary>
/// VR without a headset: the toolbar's VR button offers the first-person view, and pressing it
/// walks the room with the desktop camera, the headset's rig left off. With one (the XR stand-in's
/// setting): the headset's view, its controllers' leave dialog and teleport.
/// </summary>
public class VrTests
{
    [Fact]
    public void WithoutAHeadsetTheVrButtonOffersAndEntersTheFirstPersonView()
    {
        Misc.OpenRoom();
        var button = TestHost.Find<UIVRButtonImageController>();
        Assert.Same(button.fpvButtonSprite, button.GetComponent<Image>().sprite);
        Assert.Equal("First Person View", (string)button.tooltipController.localizedString);

        TestHost.Run("press OnVRModeButtonPressed", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState FirstPersonView"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Camera.main.gameObject.activeInHierarchy);
        Assert.False(TestHost.Find<DORRATEC.CameraManager>().xrRig.activeSelf);
        Assert.True(TestHost.Find<VRInputManager>().leftControllerObj.activeSelf);
    }

    [Fact]
    public void WithAHeadsetTheVrButtonEntersVrWhereTheControllersOpenTheLeaveDialogAndTeleportOntoTheFloor()
    {
        System.Environment.SetEnvironmentVariable("STANDIN_XR_HEADSET", "1");
        try
        {
            Misc.OpenRoom();
            var button = TestHost.Find<UIVRButtonImageController>();
            Assert.Same(button.vrButtonSprite, button.GetComponent<Image>().sprite);
            Assert.Equal("VR Mode", (string)button.tooltipController.localizedString);

            TestHost.Run("press OnVRModeButtonPressed", "wait");
            Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState FirstPersonView"));
            var cameras = TestHost.Find<DORRATEC.CameraManager>();
            var rig = cameras.xrRig.transform;
            // The headset's camera is the main one, the desktop's is off.
            Assert.Same(cameras.vrCameraTransform, Camera.main.transform);
            Assert.Equal((true, false), (cameras.xrInputModule.enabled, cameras.standaloneInputModule.enabled));
            Assert.True(cameras.vrEnabledPanel.activeSelf);

            // Either controller's primary button opens the leave dialog, its ray straight and for
            // the UI only; a second press closes it.
            var ray = TestHost.Find<VRInputManager>().rightControllerObj.GetComponent<XRRayInteractor>();
            TestHost.Run("set InputDevices.rightHand.primaryButton true", "wait 0.1", "set InputDevices.rightHand.primaryButton false", "wait 0.1");
            Assert.True(cameras.vrDisableMenuCanvas.activeInHierarchy);
            Assert.Equal((XRRayInteractor.LineType.StraightLine, 1 << LayerMask.NameToLayer("UI")), (ray.lineType, (int)ray.raycastMask));
            TestHost.Run("set InputDevices.leftHand.primaryButton true", "wait 0.1", "set InputDevices.leftHand.primaryButton false", "wait 0.1");
            Assert.False(cameras.vrDisableMenuCanvas.activeInHierarchy);

            // The right controller pointed down at the floor: the trigger's release teleports the
            // rig there, fading out and in. Pointed at a wall, nothing moves.
            TestHost.Run("set InputDevices.rightHand.pitch 60", "set InputDevices.rightHand.trigger 1", "wait 0.1", "set InputDevices.rightHand.trigger 0", "wait 0.1");
            Assert.True(new Vector3(0.2f, 0, 0.99f) == new Vector3(rig.position.x, 0, (float)System.Math.Round(rig.position.z, 2)), rig.position.ToString());
            Assert.True(TestHost.Find<TeleportingFade>().fadeAnimator.GetCurrentAnimatorStateInfo(0).IsName("FadeIn"));
            var teleported = rig.position;
            TestHost.Run("set InputDevices.rightHand.pitch 0", "set InputDevices.rightHand.yaw 90", "set InputDevices.rightHand.trigger 1", "wait 0.1",
                "set InputDevices.rightHand.trigger 0", "wait 0.1");
            Assert.True(teleported == rig.position, rig.position.ToString());

            // The dialog's button leaves VR.
            TestHost.Run("set InputDevices.leftHand.primaryButton true", "wait 0.1", "press OnDisableVRButtonPressed", "wait");
            Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));
            Assert.False(rig.gameObject.activeSelf);
            Assert.Equal((false, true), (cameras.xrInputModule.enabled, cameras.standaloneInputModule.enabled));
            Assert.Equal((false, true), (cameras.vrEnabledPanel.activeSelf, cameras.vrDisabledPanel.activeSelf));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("STANDIN_XR_HEADSET", null);
        }
    }
}
