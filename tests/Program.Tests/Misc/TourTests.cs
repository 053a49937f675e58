using System.Linq;
using Cinemachine;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The presentation tour: the toolbar's button builds the Cinemachine shots (a fade from the main
/// camera, then a spin at the room's centre), hides the toolbar and holds the room's input until
/// the tour's exit button. Its button is counted in analytics.
/// </summary>
public class TourTests
{
    [Fact]
    public void TheTourFadesToASpinAtTheRoomsCentreAndExitGivesTheRoomBack()
    {
        Misc.OpenRoom();
        var tour = CinematicCameraManager.Instance;
        int events = TestHost.Server.AnalyticsEvents.Count;

        TestHost.Run("press EnterPresentationView");
        Assert.False(tour.mainUI.activeSelf);
        Assert.False(TestHost.Find<CameraManager>().enabled);
        var fade = tour.currentCinematicShot;
        Assert.Equal(("Main Camera Fade", true), (fade.name, fade.gameObject.activeSelf));
        Assert.Equal(Camera.main.transform.position, fade.transform.position);

        // The fade to black ends its shot and moves on.
        TestHost.Run("wait 3");
        Assert.False(fade);
        var spin = tour.currentCinematicShot;
        Assert.Equal(("Center of Room Rotation", true), (spin.name, spin.gameObject.activeSelf));
        Assert.Equal(MeshCreator.instance.GetCenterOfFloor(), spin.shotProp.vcam.transform.position);
        Assert.Equal(100f, spin.shotProp.vcam.m_Lens.FieldOfView);
        float yaw = spin.shotProp.vcam.transform.eulerAngles.y;
        TestHost.Run("wait 1");
        Assert.NotEqual(yaw, spin.shotProp.vcam.transform.eulerAngles.y);

        TestHost.Run("press ExitPresentationView", "wait 3");
        Assert.True(tour.mainUI.activeSelf);
        Assert.True(TestHost.Find<CameraManager>().enabled);
        // The tour's button is counted in analytics.
        Assert.Single(Misc.Events(events, "Presentation_View"));
    }
}
