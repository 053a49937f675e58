using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// Captures of the room beside the toolbar's screenshot: the 360° capture and the debug panel's
/// HD image. Each is written to the Screenshots folder and added to the spec's gallery on the server.
/// The toolbar's capture list holds the captures; the 2D view's screenshot is taken without the
/// toolbar and the left menu.
/// </summary>
public class CaptureTests
{
    static JsonArray Screenshots(string specId) => TestHost.Server.Specs[long.Parse(specId)].Config["config"]["screenShots"].AsArray();

    [Fact]
    public void The360CaptureIsSavedAndAddedToTheSpecsGallery()
    {
        string spec = Misc.OpenRoom();
        string file = Path.Combine(Application.persistentDataPath, "Screenshots", "360render 0.jpeg");
        File.Delete(file);
        int events = TestHost.Server.AnalyticsEvents.Count;

        TestHost.Run("press ShowCaptureDropdown", "press FullRoomCapture", "wait");

        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));
        Assert.Contains(Screenshots(spec), s => (int)s["imageType"] == (int)DORRATECImageType.pano);
        Assert.Single(Misc.Events(events, "360_screenshot"));
    }

    [Fact]
    public void TheDebugPanelsHdImageIsA4kScreenshot()
    {
        string spec = Misc.OpenRoom();

        TestHost.Run("call SROptions.Current.TakeHDImage", "wait");

        var shot = Assert.Single(Screenshots(spec));
        Assert.Equal((int)DORRATECImageType.UHD, (int)shot["imageType"]);
        string file = Path.Combine(Application.persistentDataPath, "Screenshots", (string)shot["screenShotName"] + ".png");
        Assert.True(File.Exists(file), file);
    }

    [Fact]
    public void TheCaptureListClosesAsA2DScreenshotIsTakenWithoutTheToolbarAndLeftMenu()
    {
        string spec = Misc.OpenRoom();
        TestHost.Run("press SetOrthoView", "wait");
        var capture = TestHost.Find<UIScreenCaptureController>();
        var toolbar = UIManager.Instance.mainUIInterface.GetComponent<CanvasGroup>();
        var leftMenu = MainScreenController.Instance.leftMenu.GetComponent<CanvasGroup>();
        Assert.False(capture.captureDropdown.activeSelf);

        TestHost.Run("press ShowCaptureDropdown");
        Assert.True(capture.captureDropdown.activeSelf);
        TestHost.Run("press OnTakeScreenshotButtonPressed");
        Assert.False(capture.captureDropdown.activeSelf);
        Assert.Equal((0f, 0f), (toolbar.alpha, leftMenu.alpha));

        TestHost.Run("wait");
        Assert.Equal((1f, 1f), (toolbar.alpha, leftMenu.alpha));
        Assert.Single(Screenshots(spec));
    }
}
