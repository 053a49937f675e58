using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

/// <summary>
/// VR without a headset (no XR device is ever present here): the toolbar's VR button offers the
/// first-person view, and pressing it walks the room with the desktop camera, the headset's rig
/// left off. The headset-only parts (teleport fade, head-in-wall fade, the menu following the head,
/// controller lines) never start without one.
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
}
